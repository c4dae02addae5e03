/*
 * Key-value list entry that adds one settable boolean flag to the inherited item.
 */
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadUnitPriceDistrict.ViewModels.Controls
{
    public class RevisionsListViewModel : KeyValueListViewModel
    {
        public bool IsExistProduction { get; set; }

        /// <summary>
        /// Passes key and value unchanged to the base; the flag starts false until set.
        /// </summary>
        public RevisionsListViewModel(string key, string value) : base(key, value)
        {
        }
    }
}
