/*
 * Marks summary categories on a stack as selected, based on information read from attached
 * documents. Apply first checks its arguments and returns early when the stack has no aggregates.
 * It then gathers one code for each existing source entry by testing that entry against the master
 * regex patterns, removes duplicate codes, and sets IsSelected on the aggregates whose code
 * matches. Selections are only ever set to true here and never cleared.
 */
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Managers;
using Privizo.SQLite.DBLibraries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using XMLParserLibrary.Entities;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    public static class ExpenseKindAggregateApplier {
        /// <summary>
        /// A null stack or manager throws ArgumentNullException. A null or empty source collection
        /// leaves every aggregate unchanged.
        /// </summary>
        public static void Apply(IStack stack, IEnumerable<AttachKanrikuInformationEntity> sourceAggregates, StackManager stackManager) {
            if (stack == null) throw new ArgumentNullException();
            if (stackManager == null) throw new ArgumentNullException();

            if (stack.ExpenseKindAggregates == null) return;
            if (!stack.ExpenseKindAggregates.Any()) return;

            // GetTargetExpenseAggregateCode is a lazy iterator, so ToArray is what runs it; a
            // missing master table throws here, and only when there is at least one source entry.
            var targetExpenseAggregateCode = GetTargetExpenseAggregateCode(sourceAggregates, stackManager).Distinct().ToArray();

            foreach(var code in targetExpenseAggregateCode) {
                // Codes with no matching aggregate are skipped, and only the first aggregate that
                // carries a given code is selected.
                var current = stack.ExpenseKindAggregates.FirstOrDefault(x => x.ExpenseKindAggregateCode.Value == code);
                if (current == null) continue;

                current.IsSelected.Value = true;
            }
        }

        /// <summary>
        /// A null entry returns before the stack or manager is checked, so no exception is thrown
        /// in that case.
        /// </summary>
        public static void Apply(IStack stack, AttachKanrikuInformationEntity sourceAggregate, StackManager stackManager) {
            if (sourceAggregate == null) return;

            Apply(stack, new[] { sourceAggregate }, stackManager);
        }

        /// <summary>
        /// Entries whose IsExist is false are skipped. The first master whose pattern matches wins,
        /// so master order decides the result when several patterns match, and an entry that
        /// matches none yields nothing.
        /// </summary>
        private static IEnumerable<string> GetTargetExpenseAggregateCode(IEnumerable<AttachKanrikuInformationEntity> sourceAggregates, StackManager stackManager) {
            if (sourceAggregates == null) yield break;
            if (!sourceAggregates.Any()) yield break;

            var masters = stackManager.Construction.DynamicMasterData.ExpenseKindAggregateMasterData.ExpenseKindAggregatePDFMatchingRegularExpressions;
            if (masters == null) throw new Exception("経費区分集計PDF照合マスタが存在しない");

            foreach (var sourceAggregate in sourceAggregates) {
                if (!sourceAggregate.IsExist) continue;

                var matched = masters.FirstOrDefault(x => Regex.IsMatch(sourceAggregate.Information, x.ExpenseKindAggregateRegex.Value));
                if (matched == null) continue;

                yield return matched.ExpenseKindAggregateCode.Value;
            }
        }
    }
}
