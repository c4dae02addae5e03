namespace Privizo.MasterMaintenance.Pages.LoadSiteClosingCorrectionAccomplishCode.ViewModels
{
    using Prism.Mvvm;
    using Privizo.MariaDB.DBEntities;

    /// <summary>
    /// Row of the accomplish code list.
    /// </summary>
    /// <seealso cref="Prism.Mvvm.BindableBase" />
    public class AccomplishCodeRowViewModel : BindableBase
    {
        /// <summary>
        /// Gets the accomplish code.
        /// </summary>
        /// <value>
        /// The accomplish code.
        /// </value>
        public string AccomplishCode { get; }

         
        /// <summary>
        /// Gets the accomplish name.
        /// </summary>
        /// <value>
        /// The accomplish name.
        /// </value>
        public string AccomplishName { get; }

        /// <summary>
        /// Gets the remarks.
        /// </summary>
        /// <value>
        /// The remarks.
        /// </value>
        public string Remarks { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccomplishCodeRowViewModel"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public AccomplishCodeRowViewModel(SiteClosingCorrectionAccomplishCodeDBEntity entity)
        {
            this.AccomplishCode = entity.AccomplishCode;
            this.AccomplishName = entity.AccomplishName;
            this.Remarks = entity.Remarks;
        }
    }
}
