/*
 * Rebuilds every estimated area of the current construction after its unit-price standard changes,
 * then replaces the whole area list in one call. For each area whose previous cost category was
 * Valid or PartValid, Change finds the category with the same code in the selected standard's
 * SQLite database. ConditionsSettings then replays the earlier choices onto that category's fresh
 * condition tree. It matches root conditions by normalized title or alias, and deeper levels by
 * title, title pattern or input field. Each level is applied before descending, so the disable
 * rules are re-resolved against the choices made so far. The year, month, revision and category
 * code used for every query are read live from the construction's selected standard.
 */
using Privizo.Common.Format;
using Privizo.Core.Entities.Expenses;
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Managers;
using Privizo.Panels.ExpenseKindSettingPanel.Types;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Privizo.Function.UnitPriceKindSetting.Model
{
    /// <summary>
    /// Holds no state of its own; every run reads the standard and areas from the application's
    /// construction manager.
    /// </summary>
    public class UnitPriceKindChangeToExpenseKindChanger
    {
        /// <summary>
        /// These four properties are re-read on every access, so all queries in one Change use
        /// whichever standard is selected at that moment.
        /// </summary>
        private string ExpenseKindYear { get { return App.RpConstructionManager.Value.Construction.UnitPriceKind.SelectedExpenseKind.ExpenseKindYear.Value; } }
        private string ExpenseKindMonth { get { return App.RpConstructionManager.Value.Construction.UnitPriceKind.SelectedExpenseKind.ExpenseKindMonth.Value; } }
        private short ExpenseKindRevision { get { return App.RpConstructionManager.Value.Construction.UnitPriceKind.SelectedExpenseKind.ExpenseKindRevision.Value; } }
        private string ExpenseKindCategoryCode { get { return App.RpConstructionManager.Value.Construction.UnitPriceKind.SelectedExpenseKind.ExpenseKindCategoryCode.Value; } }

        public UnitPriceKindChangeToExpenseKindChanger()
        {

        }

        /// <summary>
        /// Areas are rebuilt in their existing order. The old area objects are only read, and the
        /// new list is installed at the end.
        /// </summary>
        public void Change()
        {
            List<ExpenseTargetAreaEntity> createdExpenseTargetAreas = new List<ExpenseTargetAreaEntity>();

            foreach (var item in App.RpConstructionManager.Value.Construction.Expense.ExpenseTargetAreas)
            {
                var expenceTargetArea = item;
                // The new area keeps the old id, combined flag, names and PDF source. It takes the
                // stack areas, unit-price kind and site-closing state from the expense as it is
                // now. Its cost category is whatever the constructor gives it unless a match is
                // found below.
                var newExpenceTargetArea = new ExpenseTargetAreaEntity(expenceTargetArea.ExpenseTargetAreaId, expenceTargetArea.IsCombinedArea, item.ExpenseTargetAreaName, item.ExpenseTargetAreaNameAlias, App.RpConstructionManager.Value.Construction.Expense.StackAreas, App.RpConstructionManager.Value.Construction.Expense.UnitPriceKind, App.RpConstructionManager.Value.Construction.Expense.SiteClosingCorrectionState);
                newExpenceTargetArea.PDFSource = expenceTargetArea.PDFSource;

                // Areas whose previous category was in any other state are not remapped. The old
                // category is not copied to the new area.
                if (expenceTargetArea.ExpenseKind.ConditionState == ExpenseKindConditionStateType.Valid || expenceTargetArea.ExpenseKind.ConditionState == ExpenseKindConditionStateType.PartValid)
                {
                    // The category database is opened again for every qualifying area.
                    using (var kindDBLibrary = new ExpenseKindDBLibrary(ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode))
                    {
                        var currentExpenseKinds = new List<Privizo.SQLite.DBEntities.ExpenseKindDBEntity>();
                        // Gathers the categories under every hierarchy node into one flat list, so
                        // a match can come from any node.
                        foreach (var node in kindDBLibrary.SelectHierarchy())
                        {
                            currentExpenseKinds.AddRange(ExpenseKindDBLibrary.SelectExpenseKindNodes(ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, node.Node));
                        }
                        var predictExpenseKinds = currentExpenseKinds.Where(x => x.ExpenseKindCode == expenceTargetArea.ExpenseKind.ExpenseKindCode);
                        // A category is carried over only when exactly one entry has the old code.
                        // If none match, or the code appears under two nodes, the area is left
                        // with the constructor's category.
                        if (predictExpenseKinds.Any() && predictExpenseKinds.Count() == 1)
                        {
                            var ek = predictExpenseKinds.First();
                            // conditionsSetting holds only the replayed selections and the
                            // resulting state. newConditions is the category's full condition list
                            // with empty values, and both are passed to the new entity.
                            var conditionsSetting = ConditionsSettings(expenceTargetArea.ExpenseKind, ek);
                            var newConditions = GetExpenseKindConditions(ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ek.ExpenseKindCode);
                            var newExpenceKind = new ExpenseKindEntity(ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ek.ExpenseKindCode, ek.HierarchyNode, newConditions, conditionsSetting.conditions, conditionsSetting.state);
                            newExpenceTargetArea.ExpenseKind = newExpenceKind;
                        }
                    }
                }
                createdExpenseTargetAreas.Add(newExpenceTargetArea);
            }
            // Replaces all areas at once. It passes the current combined area, the main-area
            // selection settings and the stack manager so the expense can rebuild its area-related
            // state.
            App.RpConstructionManager.Value.Construction.Expense.SetExpenseTargetAreas(App.RpConstructionManager.Value.Construction.Expense.CombinedArea, createdExpenseTargetAreas, App.RpConstructionManager.Value.Construction.Expense.IsAutoSelectMainArea.Value, App.RpConstructionManager.Value.Construction.Expense.UserSelectMainAreaId.Value, App.RpConstructionManager.Value.StackManager, false);
        }

        /// <summary>
        /// Builds a calculation manager and an input manager over the new category's condition
        /// entities. It walks the visible root conditions and replays matching earlier selections
        /// into them. It returns the selected conditions together with the state computed from the
        /// whole tree.
        /// </summary>
        private (ExpenseKindConditionEntity[] conditions, ExpenseKindConditionStateType state) ConditionsSettings(ExpenseKindEntity beforeExpenseKind, Privizo.SQLite.DBEntities.ExpenseKindDBEntity targetExpenseKindDBEntity)
        {
            var commonTables = GetExpenseKindCommonTable(ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode);
            var disableConditions = GetExpenseKindConditionDisableConditions(ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, targetExpenseKindDBEntity.ExpenseKindCode);
            var expenseKindConditions = GetExpenseKindConditionExtensions(ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, targetExpenseKindDBEntity.ExpenseKindCode);
            var calculationManager = new ExpenseKindConditionGrossCalculationManager(commonTables, disableConditions, expenseKindConditions);
            var inputManager = new InputManager(calculationManager, expenseKindConditions);

            var rootConditions = expenseKindConditions.Where(x => x.ParentNode == 0).OrderBy(x => x.DisplayOrder);

            // An earlier root counts only if one of its children was selected. That child must
            // have the same condition code and a parent node equal to the root's node.
            var beforeRootConditions = beforeExpenseKind.Conditions.Where(x => x.ParentNode == 0 && beforeExpenseKind.SelectedConditions.Any(y => y.ParentNode == x.Node && y.ConditionCode == x.ConditionCode));

            foreach (var rootCondition in rootConditions)
            {
                // A hidden root is skipped, so nothing under it is selected.
                if (rootCondition.IsVisible.Value == false) { continue; }
                var beforeRootConditionList = new List<ExpenseKindConditionEntity>();
                // An earlier root matches when its normalized title equals the new root's
                // normalized title or its normalized alias. This lets renamed roots carry over
                // through their alias.
                beforeRootConditionList.AddRange(beforeRootConditions.Where(x => x.ConditionTitle.ReplacePrivizoFormatStringEx() == rootCondition.ConditionTitle.ReplacePrivizoFormatStringEx() || x.ConditionTitle.ReplacePrivizoFormatStringEx() == rootCondition.ConditionTitleAlias.ReplacePrivizoFormatStringEx()));

                // Exactly one earlier root must match. If two earlier roots normalize to the same
                // text, this root gets no selections.
                if (beforeRootConditionList.Count == 1)
                {
                    RecursionSelectConditionItemNameMatching(rootCondition, rootCondition, expenseKindConditions, beforeRootConditionList.First(), beforeExpenseKind.Conditions, beforeExpenseKind.SelectedConditions, calculationManager, inputManager, rootConditions);
                }
            }

            // Only entities whose IsSelected is true are returned, each carrying its current value
            // and selection factor. The state comes from every condition, not just the selected
            // ones.
            return (expenseKindConditions.Where(x => x.IsSelected.Value).Select(x => new ExpenseKindConditionEntity(x.ConditionCode, x.ParentNode, x.Node, x.ConditionItemCode, (ConditionInputType)x.InputType.Type, x.ConditionTitle, x.ConditionItemValue.Value, x.ConditionSelectionFactor.Value)).ToArray(), expenseKindConditions.GetConditionState());
        }

        /// <summary>
        /// Goes down one level per call. level0Item fixes the condition code, currentItem is the
        /// new node whose children are tried, and targetBeforeCurrentItem is the matching earlier
        /// node.
        /// </summary>
        private void RecursionSelectConditionItemNameMatching(ExpenseKindConditionExtensionEntity level0Item, ExpenseKindConditionExtensionEntity currentItem, IEnumerable<ExpenseKindConditionExtensionEntity> expenseKindConditions, ExpenseKindConditionEntity targetBeforeCurrentItem, IEnumerable<ExpenseKindConditionEntity> beforeConditions, IEnumerable<ExpenseKindConditionEntity> beforeSelectedConditions,
            ExpenseKindConditionGrossCalculationManager calculationManager, InputManager inputManager, IEnumerable<ExpenseKindConditionExtensionEntity> rootExpenseKindConditions)
        {
            // Only visible and enabled children are candidates. Because the disable rules are
            // resolved before each deeper call, a choice made at one level can remove options at
            // the next.
            var childrenItem = expenseKindConditions.Where(x => x.ConditionCode == level0Item.ConditionCode && x.ParentNode == currentItem.Node && x.IsVisible.Value && x.IsEnabled.Value).ToArray();
            if (childrenItem == null || childrenItem.Any() == false) { return; }

            // Takes the first earlier selection under the earlier node. With no earlier selection
            // at this level, the walk stops.
            var targetBeforeItemCondition = beforeSelectedConditions.FirstOrDefault(x => x.ParentNode == targetBeforeCurrentItem.Node && x.ConditionCode == targetBeforeCurrentItem.ConditionCode);
            if (targetBeforeItemCondition == null) { return; }

            var matching = Matching(childrenItem, targetBeforeItemCondition);
            // These calls run whether or not a child matched, so recalculation and disabling
            // reflect every selection made so far.
            calculationManager.SetUncalculated();
            inputManager.ResolveConditionsDisable(rootExpenseKindConditions);

            if (matching.Result)
            {
                RecursionSelectConditionItemNameMatching(level0Item, matching.TargetItem, expenseKindConditions, targetBeforeItemCondition, beforeConditions, beforeSelectedConditions, calculationManager, inputManager, rootExpenseKindConditions);
            }
        }

        /// <summary>
        /// On success, marks the chosen child selected and copies the earlier selection factor into
        /// it. For input fields it also copies the value.
        /// </summary>
        private (bool Result, ExpenseKindConditionExtensionEntity TargetItem) Matching(IEnumerable<ExpenseKindConditionExtensionEntity> childrenItem, ExpenseKindConditionEntity targetBeforeItemCondition)
        {
            ExpenseKindConditionExtensionEntity targetItem = null;

            switch (targetBeforeItemCondition.InputType)
            {
                case ConditionInputType.Selection:
                    // First tries a text match. The earlier title and each child's title and alias
                    // are normalized with commas removed before comparing.
                    if (childrenItem.Where(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Selection).Any(x => x.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma() == targetBeforeItemCondition.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma() || x.ConditionTitleAlias.ReplacePrivizoFormatStringExRemoveComma() == targetBeforeItemCondition.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma()))
                    {
                        var match = childrenItem.Where(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Selection && (x.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma() == targetBeforeItemCondition.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma() || x.ConditionTitleAlias.ReplacePrivizoFormatStringExRemoveComma() == targetBeforeItemCondition.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma()));
                        // Exactly one child must match the text. With two or more, nothing is
                        // selected and the pattern fallback is not tried.
                        if (match.Count() == 1)
                        {
                            targetItem = match.First();
                            targetItem.IsSelected.Value = true;
                            targetItem.ConditionSelectionFactor.Value = targetBeforeItemCondition.ConditionSelectionFactor;
                            return (true, targetItem);
                        }
                        else
                        {
                            return (false, null);
                        }
                    }
                    else if (childrenItem.Where(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Selection && string.IsNullOrEmpty(x.ConditionTitleRegex) == false && new Regex(x.ConditionTitleRegex).IsMatch(targetBeforeItemCondition.ConditionTitle)).Any())
                    {
                        var match = childrenItem.Where(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Selection && string.IsNullOrEmpty(x.ConditionTitleRegex) == false && new Regex(x.ConditionTitleRegex).IsMatch(targetBeforeItemCondition.ConditionTitle));
                        if (match.Count() == 1)
                        {
                            targetItem = match.First(x => new Regex(x.ConditionTitleRegex).IsMatch(targetBeforeItemCondition.ConditionTitle));
                            targetItem.IsSelected.Value = true;
                            targetItem.ConditionSelectionFactor.Value = targetBeforeItemCondition.ConditionSelectionFactor;
                            return (true, targetItem);
                        }
                        else
                        {
                            return (false, null);
                        }
                    }

                    return (false, null);
                case ConditionInputType.Input:
                    // An earlier input field maps to the first Input-type child without comparing
                    // titles.
                    if (childrenItem.Any(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Input))
                    {
                        targetItem = childrenItem.First(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Input);
                        targetItem.IsSelected.Value = true;
                        targetItem.ConditionItemValue.Value = targetBeforeItemCondition.ConditionItemValue;
                        targetItem.ConditionSelectionFactor.Value = targetBeforeItemCondition.ConditionSelectionFactor;

                        return (true, targetItem);
                    }

                    return (false, null);
                default:
                    // Any other earlier input type throws, which stops Change before the area list
                    // is replaced.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Gives every condition row of the category an empty value and the Default selection
        /// factor. An input type that cannot be converted falls back to Selection.
        /// </summary>
        private IEnumerable<ExpenseKindConditionEntity> GetExpenseKindConditions(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode, string expenseKindCode)
        {
            using (var dbLib = new Privizo.SQLite.DBLibraries.ExpenseKindConditionDBLibrary(expenseKindYear, expenseKindMonth, expenseKindRevision, expenseKindCategoryCode))
            {
                // ToArray runs inside the using block, so all rows are read before the database
                // library is disposed.
                return dbLib.Select(expenseKindCode).Select(x => new ExpenseKindConditionEntity(x.ConditionCode, x.ParentNode, x.Node, x.ConditionItemCode, x.InputType.ToEnum(ConditionInputType.Selection), x.ConditionTitle, string.Empty, ExpenseKindConditionSelectionFactorType.Default)).ToArray();
            }
        }

        private IEnumerable<ExpenseKindConditionExtensionEntity> GetExpenseKindConditionExtensions(string year, string month, short revision, string categoryCode, string expenseKindCode)
        {
            using (var lib = new ExpenseKindDBLibrary(year, month, revision, categoryCode))
            {
                var dbEntities = lib.SelectCondition(expenseKindCode);
                // The flag is true when some row with the same condition code has this row's node
                // as its parent. In other words, it marks nodes that have children.
                return dbEntities.Select(x => new ExpenseKindConditionExtensionEntity(x, dbEntities.Any(y => y.ConditionCode == x.ConditionCode && y.ParentNode == x.Node))).ToArray();
            }
        }

        private IEnumerable<ExpenseKindCommonTableEntity> GetExpenseKindCommonTable(string year, string month, short revision, string categoryCode)
        {
            using (var dbLib = new Privizo.SQLite.DBLibraries.ExpenseKindCommonTableCellDBLibrary(year, month, revision, categoryCode))
            {
                // Reads every cell of the standard's common tables. The calculation manager uses
                // them together with the disable conditions.
                return dbLib.Select().Select(x => new ExpenseKindCommonTableEntity(x.CommonTableCode, x.CommonTableCell, x.CommonTableCellValue)).ToArray();
            }
        }

        private IEnumerable<ExpenseKindConditionDisableConditionEntity> GetExpenseKindConditionDisableConditions(string year, string month, short revision, string categoryCode, string expenseKindCode)
        {
            using (var dbLib = new Privizo.SQLite.DBLibraries.ExpenseKindDBLibrary(year, month, revision, categoryCode))
            {
                // Each disable rule keeps its formula along with the condition code and item code
                // it applies to.
                return dbLib.SelectDisableCondition(expenseKindCode).Select(x => new ExpenseKindConditionDisableConditionEntity(x.DisableConditionFormula, x.DisableConditionCode, x.DisableConditionItemCode)).ToArray();
            }
        }
    }
}
