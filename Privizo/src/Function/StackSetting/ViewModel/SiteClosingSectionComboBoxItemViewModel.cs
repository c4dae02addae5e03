/*
 * Holds two immutable combo box items for the settings page: one wraps a section number and its
 * display name, the other an achievement order and its two names.
 */
using Prism.Mvvm;
using Privizo.Common;
using Privizo.Entities;
using Privizo.Types;

namespace Privizo.Function.StackSetting.ViewModel
{
    public class SiteClosingSectionComboBoxItemViewModel : BindableBase
    {
        public short SiteClosingSection { get; }

        public string SiteClosingSectionName { get; }

        /// <summary>
        /// Falls back to an empty string when no display name was produced.
        /// </summary>
        public string DisplayString => this.SiteClosingSectionName ?? "";

        public SiteClosingSectionComboBoxItemViewModel(short siteClosingSection)
        {
            this.SiteClosingSection = siteClosingSection;
            // Converts the short to SiteClosingSectionType, passing Normal to ToEnum, and then
            // takes that value's display name.
            this.SiteClosingSectionName = this.SiteClosingSection.ToEnum(SiteClosingSectionType.Normal).GetDisplayName();
        }
    }

    public class SiteClosingCorrectionComboBoxItemViewModel : BindableBase
    {
        public short AccomplishOrder { get; }

        public string AccomplishName { get; }

        public string LocalAccomplishName { get; }

        /// <summary>
        /// Puts the local name first, separated by a space; a null name adds nothing.
        /// </summary>
        public string DisplayString => this.LocalAccomplishName + " " + this.AccomplishName;

        public SiteClosingCorrectionComboBoxItemViewModel(
            short accomplishOrder,
            string accomplishName,
            string localAccomplishName)
        {
            this.AccomplishOrder = accomplishOrder;
            this.AccomplishName = accomplishName;
            this.LocalAccomplishName = localAccomplishName;
        }
    }
}
