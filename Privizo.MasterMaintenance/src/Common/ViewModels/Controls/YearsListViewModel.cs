/*
 * Holds a year, month and revision selection and formats it for display. DisplayYears returns an
 * empty string whenever the year or month is null or empty.
 */
using Prism.Mvvm;
using Privizo.Common.Converter;

namespace Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls
{
    /// <summary>
    /// 年号と改訂リビジョン回数用のViewModelです。
        /// </summary>
    public class YearsListViewModel : BindableBase
    {
        public string Year { get; private set; }
        public string Month { get; private set; }
        public short Revision { get; private set; }

        /// <summary>
        /// 表示確認用の年号と改訂リビジョン回数を返します。
        /// </summary>
        public string DisplayYears
        {
            get
            {
                if (string.IsNullOrEmpty(Year)) return string.Empty;
                if (string.IsNullOrEmpty(Month)) return string.Empty;

                return FormatConverter.GetDisplayYear(Year, Month, Revision);
            }
        }

        /// <summary>
        /// Gives an empty selection whose DisplayYears is an empty string.
        /// </summary>
        public YearsListViewModel()
        {
            this.Year = string.Empty;
            this.Month = string.Empty;
            this.Revision = 0;
        }

        /// <summary>
        /// CreateBasicUnitPriceDisplayCodeDuplicateChackData passes these three values unchanged to
        /// BasicUnitPriceDisplayCodeStore.Create.
        /// </summary>
        public YearsListViewModel(string year, string month, short revision)
        {
            this.Year = year;
            this.Month = month;
            this.Revision = revision;
        }
    }
}
