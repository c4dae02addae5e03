/*
 * Adds to the base year list item a flag, set only by the constructor, marking whether the year is
 * configured.
 */
using Privizo.Function.Common.ViewModel;

namespace Privizo.Function.UnitPriceKindSetting.ViewModel
{
    public class UnitPriceKindSettingYearsListItemViewModel : YearsListItemViewModel
    {
        public UnitPriceKindSettingYearsListItemViewModel(string year, bool isSettingItem) : base(year)
        {
            IsSettingItem = isSettingItem;
        }

        /// <summary>
        /// The private setter keeps the flag as constructed.
        /// </summary>
        public bool IsSettingItem { get; private set; }
    }
}
