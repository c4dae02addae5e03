/*
 * Fills in one category's condition tree from condition values extracted from documents. The
 * condition rows, common tables and disable rules are either read from SQLite for a year, month,
 * revision and category, or passed in directly. ConditionMatching looks at each root that is
 * visible, enabled and flagged for document matching, and picks the single document condition
 * whose root text matches that root's title, alias or regex. It then descends one tree level for
 * each entry in that condition's Conditions list, selecting a child by name, by regex or as a
 * numeric input. After each step it marks gross calculations stale and re-resolves which
 * conditions are disabled. Selections are written into the condition entities in place, and the
 * method returns every selected condition together with the overall state.
 */
using Reactive.Bindings;
using Privizo.Common.Format;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Managers;
using Privizo.Panels.ExpenseKindSettingPanel.Types;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using XMLParserLibrary.Entities;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    public class ExpenseKindConditionMatching {
        private IEnumerable<ExpenseKindCommonTableEntity> CommonTables {
            get;
        }
        private IEnumerable<ExpenseKindConditionDisableConditionEntity> DisableConditions {
            get;
        }
        /// <summary>
        /// These entities are mutated by matching and never reset, so calling ConditionMatching
        /// again keeps all earlier selections.
        /// </summary>
        private IEnumerable<ExpenseKindConditionExtensionEntity> ExpenseKindConditions {
            get;
        }
        /// <summary>
        /// When this is null, ConditionMatching returns an empty array with the NotValid state and
        /// changes nothing.
        /// </summary>
        private IEnumerable<ExpenseKindConditionValueEntity> PDFConditions {
            get;
        }

        /// <summary>
        /// Disable conditions and conditions are filtered by the expense kind code as well, while
        /// common tables are keyed only down to the category.
        /// </summary>
        public ExpenseKindConditionMatching(ExpenseKindUnitPriceKindEntity expenseKindUnitPriceKind, Privizo.SQLite.DBEntities.ExpenseKindDBEntity expenseKind, IEnumerable<ExpenseKindConditionValueEntity> pdfConditions) {
            this.CommonTables = GetExpenseKindCommonTable(expenseKindUnitPriceKind.ExpenseKindYear.Value
                                                        , expenseKindUnitPriceKind.ExpenseKindMonth.Value
                                                        , expenseKindUnitPriceKind.ExpenseKindRevision.Value
                                                        , expenseKind.ExpenseKindCategoryCode);
            this.DisableConditions = GetExpenseKindConditionDisableConditions(expenseKindUnitPriceKind.ExpenseKindYear.Value
                                                                            , expenseKindUnitPriceKind.ExpenseKindMonth.Value
                                                                            , expenseKindUnitPriceKind.ExpenseKindRevision.Value
                                                                            , expenseKind.ExpenseKindCategoryCode
                                                                            , expenseKind.ExpenseKindCode);
            this.ExpenseKindConditions = GetExpenseKindConditions(expenseKindUnitPriceKind.ExpenseKindYear.Value
                                                                , expenseKindUnitPriceKind.ExpenseKindMonth.Value
                                                                , expenseKindUnitPriceKind.ExpenseKindRevision.Value
                                                                , expenseKind.ExpenseKindCategoryCode
                                                                , expenseKind.ExpenseKindCode);
            this.PDFConditions = pdfConditions;
        }

        /// <summary>
        /// This overload does no database access and uses the supplied collections as they are.
        /// </summary>
        public ExpenseKindConditionMatching(IEnumerable<ExpenseKindCommonTableEntity> commonTables, IEnumerable<ExpenseKindConditionDisableConditionEntity> disableConditions, IEnumerable<ExpenseKindConditionExtensionEntity> expenseKindConditions, IEnumerable<ExpenseKindConditionValueEntity> pdfConditions) {
            this.CommonTables = commonTables;
            this.DisableConditions = disableConditions;
            this.ExpenseKindConditions = expenseKindConditions;
            this.PDFConditions = pdfConditions;
        }

        public (ExpenseKindConditionEntity[] Conditions, ExpenseKindConditionStateType ExpenseKindConditionState) ConditionMatching() {
            if (PDFConditions == null) return (new List<ExpenseKindConditionEntity>().ToArray(), ExpenseKindConditionStateType.NotValid);

            // Both managers work over the same ExpenseKindConditions collection, and the input
            // manager uses the gross manager, so these two calls must come in this order.
            var grossCalculationManager = new ExpenseKindConditionGrossCalculationManager(CommonTables, DisableConditions, ExpenseKindConditions);
            var inputManager = new InputManager(grossCalculationManager, ExpenseKindConditions);
            // This query stays lazy. OrderBy fixes the set of roots when the loop starts, but
            // every later enumeration, including the one passed to ResolveConditionsDisable,
            // filters again using the current IsEnabled and IsVisible values.
            var rootItems = ExpenseKindConditions.Where(x => x.IsEnabled.Value && x.IsVisible.Value && x.ParentNode == 0).OrderBy(x => x.DisplayOrder);
            foreach (var rootCondition in rootItems) {
                if (rootCondition.IsPDFMatching == false) continue;
                // Visibility is checked again because a selection made under an earlier root may
                // have hidden this root after the loop started.
                if (rootCondition.IsVisible.Value == false) continue;

                var matchingConditionList = new List<ExpenseKindConditionValueEntity>();

                // Both sides are normalized with ReplacePrivizoFormatStringEx, and either the title
                // or the alias may match.
                matchingConditionList.AddRange(
                    PDFConditions.Where(n =>
                        PrivizoFormating.ReplacePrivizoFormatStringEx(n.RootText) == PrivizoFormating.ReplacePrivizoFormatStringEx(rootCondition.ConditionTitle)
                        || PrivizoFormating.ReplacePrivizoFormatStringEx(n.RootText) == PrivizoFormating.ReplacePrivizoFormatStringEx(rootCondition.ConditionTitleAlias)
                ));

                // The regex fallback tests normalized root text, but it skips duplicates by
                // comparing raw RootText against the conditions already collected.
                foreach (var pdfCondition in PDFConditions) {
                    if (!string.IsNullOrEmpty(rootCondition.ConditionTitleRegex)
                        && !matchingConditionList.Any(n => n.RootText == pdfCondition.RootText)
                        && Regex.IsMatch(PrivizoFormating.ReplacePrivizoFormatStringEx(pdfCondition.RootText), rootCondition.ConditionTitleRegex)) {
                        matchingConditionList.Add(pdfCondition);
                    }
                }

                // Only a single candidate is used. For example, if the title matches one condition
                // and the regex matches another, the count is 2 and this root is left unselected.
                if (matchingConditionList.Count == 1) {
                    var pdfCondition = matchingConditionList.First();
                    RecursionSelectPDFConditionItemNameMatching(rootCondition, rootCondition, ExpenseKindConditions, pdfCondition, 0, grossCalculationManager, inputManager, rootItems);
                }
            }

            // Gathers every selected condition in all trees, not just those selected during this
            // call, and casts each input type to ConditionInputType.
            var conditions = ExpenseKindConditions.Where(x => x.IsSelected.Value)
                        .Select(x => new ExpenseKindConditionEntity(x.ConditionCode, x.ParentNode, x.Node, x.ConditionItemCode, (ConditionInputType)x.InputType.Type, x.ConditionTitle, x.ConditionItemValue.Value, x.ConditionSelectionFactor.Value)).ToArray();

            var state = ExpenseKindConditions.GetConditionState();

            return (conditions, state);
        }

        /// <summary>
        /// conditionUnderlayerCount indexes targetPDFCondition.Conditions, and each level uses up
        /// one entry. For example, with Conditions ["A","7"], the root's children are matched
        /// against "A"; if a child is selected, that child's own children are then matched against
        /// "7".
        /// </summary>
        private void RecursionSelectPDFConditionItemNameMatching(ExpenseKindConditionExtensionEntity level0Item, ExpenseKindConditionExtensionEntity currentItem, IEnumerable<ExpenseKindConditionExtensionEntity> expenseKindConditions, ExpenseKindConditionValueEntity targetPDFCondition, int conditionUnderlayerCount, ExpenseKindConditionGrossCalculationManager calculationManager, InputManager inputManager, IEnumerable<ExpenseKindConditionExtensionEntity> rootExpenseKindConditions) {
            // Children must belong to the same ConditionCode as the root, and must be visible,
            // enabled and flagged for document matching.
            var childrenItem = expenseKindConditions.Where(x =>
                                                                x.ConditionCode == level0Item.ConditionCode
                                                                && x.ParentNode == currentItem.Node
                                                                && x.IsVisible.Value
                                                                && x.IsEnabled.Value
                                                                && x.IsPDFMatching
                                                            ).ToArray();
            if (childrenItem == null) return;
            if (!childrenItem.Any()) return;

            // Descent stops once every entry is used up, or when an entry is null or empty.
            if (targetPDFCondition.Conditions.Count() > conditionUnderlayerCount) {
                var pdfConditionString = targetPDFCondition.Conditions[conditionUnderlayerCount];
                conditionUnderlayerCount++;

                if (string.IsNullOrEmpty(pdfConditionString)) return;

                var nextMatching = Matching(childrenItem, pdfConditionString);
                // Stale marking and disable resolution run after every attempt, even a failed one,
                // so the next level sees updated IsEnabled and IsVisible values.
                calculationManager.SetUncalculated();
                inputManager.ResolveConditionsDisable(rootExpenseKindConditions);
                if (nextMatching.Item1) {
                    RecursionSelectPDFConditionItemNameMatching(level0Item, nextMatching.Item2, expenseKindConditions, targetPDFCondition, conditionUnderlayerCount, calculationManager, inputManager, rootExpenseKindConditions);
                }
            }
        }

        /// <summary>
        /// Candidates are tried in priority order: a name match among selection items, otherwise a
        /// regex match, then a numeric input. The incoming string is compared as it is, while
        /// titles and aliases are normalized with commas removed.
        /// </summary>
        private (bool, ExpenseKindConditionExtensionEntity) Matching(IEnumerable<ExpenseKindConditionExtensionEntity> childrenItem, string pdfConditionString) {
            ExpenseKindConditionExtensionEntity result = null;

            if (childrenItem.Where(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Selection).Any(
                x => PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(x.ConditionTitle) == pdfConditionString
                || PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(x.ConditionTitleAlias) == pdfConditionString)) {

                var findItems = childrenItem.Where(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Selection
                                                    && (PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(x.ConditionTitle) == pdfConditionString
                                                    || PrivizoFormating.ReplacePrivizoFormatStringExRemoveComma(x.ConditionTitleAlias) == pdfConditionString));
                // When the name is found but more than one child matches, the else-if skips the
                // regex branch, and only the numeric fallback below can still select something.
                if (findItems.Count() == 1) {
                    result = findItems.First();
                    result.IsSelected.Value = true;
                    result.ConditionSelectionFactor.Value = ExpenseKindConditionSelectionFactorType.PDFName;
                    return (true, result);
                }
            }
            else if (childrenItem.Where(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Selection).Any(
                x => !string.IsNullOrEmpty(x.ConditionTitleRegex) && new Regex(x.ConditionTitleRegex).IsMatch(pdfConditionString))) {

                var selectTargetItem = childrenItem.Where(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Selection
                                                                && !string.IsNullOrEmpty(x.ConditionTitleRegex)
                                                                && new Regex(x.ConditionTitleRegex).IsMatch(pdfConditionString));
                // The regex branch also requires exactly one matching selection item.
                if (selectTargetItem.Count() == 1) {
                    result = selectTargetItem.First(x => new Regex(x.ConditionTitleRegex).IsMatch(pdfConditionString));
                    result.IsSelected.Value = true;
                    result.ConditionSelectionFactor.Value = ExpenseKindConditionSelectionFactorType.PDFRegex;
                    return (true, result);
                }
            }

            // This is reached when neither the name branch nor the regex branch selected anything.
            // The first Input child takes the parsed decimal, stored through ToString, so "007"
            // becomes "7".
            if (childrenItem.Any(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Input)
                        && decimal.TryParse(pdfConditionString, out var value)) {
                result = childrenItem.First(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Input);
                result.IsSelected.Value = true;
                result.ConditionItemValue.Value = value.ToString();
                result.ConditionSelectionFactor.Value = ExpenseKindConditionSelectionFactorType.PDFNumeric;
                return (true, result);
            }

            // The caller then stops descending at this level.
            return (false, null);
        }


        /// <summary>
        /// ToArray reads all rows before the database library is disposed.
        /// </summary>
        private IEnumerable<ExpenseKindCommonTableEntity> GetExpenseKindCommonTable(string year, string month, short revision, string categoryCode) {
            using (var db = new ExpenseKindCommonTableCellDBLibrary(year, month, revision, categoryCode)) {
                return db.Select().Select(x => new ExpenseKindCommonTableEntity(x.CommonTableCode, x.CommonTableCell, x.CommonTableCellValue)).ToArray();
            }
        }

        private IEnumerable<ExpenseKindConditionDisableConditionEntity> GetExpenseKindConditionDisableConditions(string year, string month, short revision, string categoryCode, string expenseKindCode) {
            using (var db = new ExpenseKindDBLibrary(year, month, revision, categoryCode)) {
                return db.SelectDisableCondition(expenseKindCode).Select(x => new ExpenseKindConditionDisableConditionEntity(x.DisableConditionFormula, x.DisableConditionCode, x.DisableConditionItemCode)).ToArray();
            }
        }

        /// <summary>
        /// Each entity is flagged according to whether any row with the same ConditionCode names
        /// its Node as ParentNode, which marks the rows that have children.
        /// </summary>
        private IEnumerable<ExpenseKindConditionExtensionEntity> GetExpenseKindConditions(string year, string month, short revision, string categoryCode, string expenseKindCode) {
            IEnumerable<Privizo.SQLite.DBEntities.ExpenseKindConditionExtensionDBEntity> dbEntities;
            using (var db = new ExpenseKindDBLibrary(year, month, revision, categoryCode)) {
                dbEntities = db.SelectCondition(expenseKindCode);
                return dbEntities.Select(x => new ExpenseKindConditionExtensionEntity(x, dbEntities.Any(y => y.ConditionCode == x.ConditionCode && y.ParentNode == x.Node))).ToArray();
            }
        }
    }
}
