/*
 * Groups price table condition entities by root condition code and builds a summary string from
 * them. The constructor takes the entities whose ParentNode is 0, sorted by DisplayOrder, and
 * wraps every entity sharing each root code in one PriceTableCurrentCondition. GetStandardString
 * joins the group strings.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions
{
    public class CurrentConditionManager
    {
        public IEnumerable<PriceTableCurrentCondition> CurrentConditions { get; }

        public CurrentConditionManager(IEnumerable<PriceTableConditionEntity> conditions)
        {
            if (conditions == null) { throw new ArgumentNullException(); }
            // If two root entities share a code, that code appears twice here and yields two
            // identical groups.
            var rootConditionCodes = conditions.Where(x => x.ParentNode.Value == 0).OrderBy(x => x.DisplayOrder).Select(x => x.ConditionCode.Value).ToArray();
            var conds = new List<PriceTableCurrentCondition>();
            foreach (var rootConditionCode in rootConditionCodes)
            {
                var conds2 = conditions.Where(x => x.ConditionCode.Value == rootConditionCode).ToArray();
                if (conds2.Any()) { conds.Add(new PriceTableCurrentCondition(conds2)); }
            }
            this.CurrentConditions = conds.ToArray();
        }

        public string GetStandardString()
        {
            if (!this.CurrentConditions.Any()) { return string.Empty; }
            // Empty group strings are dropped before joining, so "A", "" and "B" give "A/B" with
            // no doubled separator.
            var strs = this.CurrentConditions.Select(x => x.GetStandardString()).Where(x => !string.IsNullOrEmpty(x)).ToArray();
            return string.Join("/", strs);
        }
    }
}
