/*
 * Whether an estimate applies the site-closing corrections, for which construction section and
 * which accomplishment level, and the expense corrections that then apply.
 */
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Expenses;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.SiteClosingCorrections
{
    public class SiteClosingCorrectionStateEntity : ICloneable<SiteClosingCorrectionStateEntity>
    {
        /// <summary>
        /// SiteClosingCorrectionCommonAccesser treats corrections as applying only when both
        /// IsTarget and HasSiteClosingCorrectionData are true.
        /// </summary>
        public Element<bool> IsTarget { get; set; } = new Element<bool>(false);
        public ReadOnlyElement<bool> HasSiteClosingCorrectionData { get; set; } = new ReadOnlyElement<bool>(false);
        public ReadOnlyElement<bool> EstimateAreaEnabled { get; set; } = new ReadOnlyElement<bool>(false);
        /// <summary>
        /// Section and accomplishment order both start at 0, so until they are set,
        /// GetCurrentExpenseValues returns the entries of section 0.
        /// </summary>
        public Element<short> CurrentSiteClosingSection { get; set; } = new Element<short>(0);
        public Element<short> CurrentAccomlishOrder { get; set; } = new Element<short>(0);
        /// <summary>
        /// This may be set to null. GetCurrentExpenseValues reads null as an empty sequence, and
        /// Clone keeps it null.
        /// </summary>
        public IEnumerable<SiteClosingCorrectionExpenseEntity> ExpenseValues { get; set; } = Enumerable.Empty<SiteClosingCorrectionExpenseEntity>();

        /// <summary>The expense corrections of the current section.</summary>
        public IEnumerable<SiteClosingCorrectionExpenseEntity> GetCurrentExpenseValues()
            => (ExpenseValues ?? Enumerable.Empty<SiteClosingCorrectionExpenseEntity>()).Where(x => x.SiteClosingSection == CurrentSiteClosingSection.Value).ToArray();

        /// <summary>
        /// Builds new elements from the current values, so changing a copy does not change this
        /// object. Each expense entry is cloned into a new array, which fixes the copy's list at
        /// the time of cloning.
        /// </summary>
        public SiteClosingCorrectionStateEntity Clone() => new SiteClosingCorrectionStateEntity
        {
            IsTarget = new Element<bool>(IsTarget.Value),
            HasSiteClosingCorrectionData = new ReadOnlyElement<bool>(HasSiteClosingCorrectionData.Value),
            EstimateAreaEnabled = new ReadOnlyElement<bool>(EstimateAreaEnabled.Value),
            CurrentSiteClosingSection = new Element<short>(CurrentSiteClosingSection.Value),
            CurrentAccomlishOrder = new Element<short>(CurrentAccomlishOrder.Value),
            ExpenseValues = ExpenseValues?.Select(x => x.Clone()).ToArray(),
        };
    }
}
