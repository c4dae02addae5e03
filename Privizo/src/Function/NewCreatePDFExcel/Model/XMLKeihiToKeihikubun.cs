/*
 * Turns the parser's expense area data into expense target areas of the construction, all within
 * the constructor. When the importing option asks for condition matching, each entry becomes an
 * area ranked from 1. ResolveExpenseKind looks up its expense kind in the local database, and if
 * exactly one kind fits, condition matching and the kind's database conditions build an
 * ExpenseKindEntity. The areas are set in one call with the main area's rank. Apart from that
 * option, the parser's combine type is copied whenever it is not None.
 */
using Reactive.Bindings;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.Managers;
using Privizo.Pages.Start.ViewModel;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using XMLParserLibrary.Entities;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    public class XMLKeihiToKeihikubun
    {
        public XMLKeihiToKeihikubun(MergedXMLPurseData xmlParse, ConstructionManager constructionManager, PDFImportingOption importingOption, ReactiveProperty<ProgressViewModel> rpProgressViewModel, CancellationToken token)
        {
            if (importingOption.IsExpenseKindConditionMatching)
            {
                var construction = constructionManager.Construction;

                var expenses = new List<ExpenseTargetAreaEntity>();
                int expenseRank = 0;
                // The flag is true when zero or several entries are marked as main. For example,
                // two main entries give true, and mainExpenseIndex then stays 1.
                bool isSingleArea = xmlParse.ExpenseValueDatas.Where(x => x.IsMainExpenseArea).Count() != 1;
                // Defaults to the first rank; it changes only when exactly one entry is marked
                // main.
                int mainExpenseIndex = 1;
                foreach (var expenseValueData in xmlParse.ExpenseValueDatas)
                {
                    // Progress is counted before the cancellation check, so the entry a cancelled
                    // run stops on is already counted.
                    rpProgressViewModel.Value.RpValue.Value++;
                    token.ThrowIfCancellationRequested();

                    // The pre-increment makes ranks start at 1, so they line up with
                    // mainExpenseIndex.
                    ExpenseTargetAreaEntity expenseTargetArea = construction.Expense.CreateExpenseTargetArea(++expenseRank, expenseValueData.ExpenseAreaName, expenseValueData.ExpenseAreaNameAlias, null, null);

                    expenseTargetArea.PDFSource = expenseValueData;

                    if (!isSingleArea && expenseValueData.IsMainExpenseArea)
                    {
                        mainExpenseIndex = expenseRank;
                    }

                    (ExpenseKindUnitPriceKindEntity, ExpenseKindDBEntity) result = ResolveExpenseKind(expenseValueData, constructionManager);

                    // A null second item means no database kind, or more than one, fit the entry.
                    // The area is then still added, just without an ExpenseKind.
                    if (result.Item1 != null && result.Item2 != null)
                    {
                        // ここで条件を適用する
                        var conditionMatchResult = new ExpenseKindConditionMatching(result.Item1, result.Item2, expenseValueData.ExpenseKindRootConditions).ConditionMatching();

                        // The database conditions come from the same year, month, revision and
                        // category as the selected kind, narrowed to the resolved kind's code.
                        var dbConditions = GetExpenseKindConditions(result.Item1.ExpenseKindYear.Value, result.Item1.ExpenseKindMonth.Value, result.Item1.ExpenseKindRevision.Value, result.Item2.ExpenseKindCategoryCode, result.Item2.ExpenseKindCode);

                        var expenseKind =
                            new ExpenseKindEntity(result.Item1.ExpenseKindYear.Value, result.Item1.ExpenseKindMonth.Value, result.Item1.ExpenseKindRevision.Value, result.Item2.ExpenseKindCategoryCode, result.Item2.ExpenseKindCode, result.Item2.HierarchyNode, dbConditions, conditionMatchResult.Conditions, conditionMatchResult.ExpenseKindConditionState);

                        expenseTargetArea.ExpenseKind = expenseKind;
                    }

                    // Every entry yields an area, whether or not its kind was resolved.
                    expenses.Add(expenseTargetArea);
                }

                // With no entries, the construction's existing target areas are left as they are.
                if (expenses.Any())
                {
                    construction.Expense.SetExpenseTargetAreas(construction.Expense.CombinedArea, expenses, isSingleArea, mainExpenseIndex, constructionManager.StackManager, false);
                }
            }

            // This runs whether or not condition matching was enabled.
            if(xmlParse.CombineType != Privizo.Types.CombineType.None)
            {
                constructionManager.Construction.Expense.CombineType.Value = xmlParse.CombineType;
            }
        }

        /// <summary>
        /// Searches every hierarchy of the selected expense kind's year, month, revision and
        /// category for kinds whose name fits the entry's Hattyumoto1. It narrows them by ancillary
        /// information, applicable year version and application type, and collects the survivors
        /// across all hierarchies. The database kind is returned only if exactly one survives
        /// overall. The selected kind is always returned as the first item.
        /// </summary>
        private (Core.Entities.UnitPriceKind.ExpenseKindUnitPriceKindEntity, ExpenseKindDBEntity) ResolveExpenseKind(ExpenseValueEntity expenseValueEntity, ConstructionManager constructionManager)
        {
            // The construction's selected expense kind fixes which database version all lookups
            // below use.
            var expenseKindUnitPriceKind = constructionManager.Construction.UnitPriceKind.SelectedExpenseKind;

            (string applicableYear, string applicableMonth, short applicableRevision, string expenseKindCategoryCode) appKind = (expenseKindUnitPriceKind.ExpenseKindYear.Value, expenseKindUnitPriceKind.ExpenseKindMonth.Value, expenseKindUnitPriceKind.ExpenseKindRevision.Value, expenseKindUnitPriceKind.ExpenseKindCategoryCode.Value);

            using (var expenseKindDBLibrary = new ExpenseKindDBLibrary(appKind.applicableYear, appKind.applicableMonth, appKind.applicableRevision, appKind.expenseKindCategoryCode))
            {
                var resultExpenseKinds = new List<ExpenseKindDBEntity>();

                foreach (var expenseKindHierarchy in expenseKindDBLibrary.SelectHierarchy())
                {
                    var expenseKinds = ExpenseKindDBLibrary.SelectExpenseKindNodes(appKind.applicableYear, appKind.applicableMonth, appKind.applicableRevision, appKind.expenseKindCategoryCode, expenseKindHierarchy.Node).ToList();

                    // An exact match against the name, the kana name or the alias makes a
                    // candidate.
                    var resultExpenseKindNames = expenseKinds.Where(x => x.ExpenseKindName == expenseValueEntity.Hattyumoto1.Value || x.ExpenseKindNameKana == expenseValueEntity.Hattyumoto1.Value || x.ExpenseKindNameAlias == expenseValueEntity.Hattyumoto1.Value).ToList();

                    // パターンマッチによる名称の取得
                    foreach (var resultExpenseKind in expenseKinds)
                    {
                        // Kinds that define a name pattern are also taken when the pattern matches
                        // Hattyumoto1, added to the exact-match candidates.
                        if (string.IsNullOrEmpty(resultExpenseKind.ExpenseKindNameRegex) == false)
                        {
                            // 名称とパターンが合致していれば取得し、条件は無視する、条件加味するはこれより前にしておく。
                            if (System.Text.RegularExpressions.Regex.IsMatch(expenseValueEntity.Hattyumoto1.Value, resultExpenseKind.ExpenseKindNameRegex) && !resultExpenseKindNames.Any(y => y.ExpenseKindCode == resultExpenseKind.ExpenseKindCode))
                            {
                                resultExpenseKindNames.Add(resultExpenseKind);
                            }
                        }
                    }

                    // 付加情報で絞り込む
                    var resultFiltered = new List<ExpenseKindDBEntity>();

                    // This narrows only when some candidate has ancillary information and that
                    // text appears in the area name or in an accompanying information string. For
                    // example, if candidates carry "X" and "Y" and the area name contains "X",
                    // only the "X" candidate is kept. If neither text appears, both are kept.
                    if (resultExpenseKindNames.Any(x => string.IsNullOrEmpty(x.OrderingSourceAncillaryInformation) == false))
                    {
                        if (resultExpenseKindNames.Any(x => !string.IsNullOrEmpty(x.OrderingSourceAncillaryInformation) && (expenseValueEntity.ExpenseAreaName.Contains(x.OrderingSourceAncillaryInformation) || expenseValueEntity.HattyumotoAccompanyingInformations.Any(n => n.Contains(x.OrderingSourceAncillaryInformation)))))
                        {
                            resultFiltered = resultExpenseKindNames.Where(x => !string.IsNullOrEmpty(x.OrderingSourceAncillaryInformation) && (expenseValueEntity.ExpenseAreaName.Contains(x.OrderingSourceAncillaryInformation) || expenseValueEntity.HattyumotoAccompanyingInformations.Any(n => n.Contains(x.OrderingSourceAncillaryInformation)))).ToList();
                        }
                        else
                        {
                            resultFiltered = resultExpenseKindNames;
                        }
                    }
                    else
                    {
                        resultFiltered = resultExpenseKindNames;
                    }

                    // 適用年版の切り替えフィルタ
                    var resultFilteredYearVersion = expenseValueEntity.ApplicableYearVersion.Value == null ? resultFiltered : resultFiltered.Where(x => x.ApplicableYearVersionStartDate < expenseValueEntity.ApplicableYearVersion.Value && expenseValueEntity.ApplicableYearVersion.Value < x.ApplicableYearVersionEndDate).ToList();

                    // 適用工種絞込み
                    List<ExpenseKindDBEntity> resultFilteredCategoryType = new List<ExpenseKindDBEntity>();
                    // When the entry has no application type, the list stays empty, so this
                    // hierarchy adds no candidates.
                    if (!string.IsNullOrEmpty(expenseValueEntity.ApplicationType.Value))
                    {
                        foreach (var resultExpense in resultFilteredYearVersion)
                        {
                            // A candidate is kept when the entry's application type text contains
                            // any of the type names registered for its code.
                            var apps = new ExpenseKindApplicationTypesDBLibrary(appKind.applicableYear, appKind.applicableMonth, appKind.applicableRevision, appKind.expenseKindCategoryCode).Select(resultExpense.ExpenseKindCode);
                            if(apps.Any(n => expenseValueEntity.ApplicationType.Value.Contains(n.ApplicationTypeName)))
                            {
                                resultFilteredCategoryType.Add(resultExpense);
                            }
                        }
                    }

                    resultExpenseKinds.AddRange(resultFilteredCategoryType);
                }

                // Zero candidates, or several across hierarchies, count as unresolved.
                if (resultExpenseKinds.Count == 1)
                {
                    return (expenseKindUnitPriceKind, resultExpenseKinds.First());
                }

                return (expenseKindUnitPriceKind, null);
            }
        }

        /// <summary>
        /// Maps the condition rows of one expense kind to condition entities. Selection is passed
        /// to the input type conversion, and each entity gets an empty string and the Default
        /// selection factor type. ToArray runs the query while the library is still open, before
        /// the using block disposes it.
        /// </summary>
        private IEnumerable<Core.Entities.Expenses.ExpenseKindConditionEntity> GetExpenseKindConditions(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode, string expenseKindCode)
        {
            using (var conditionDBLibrary = new ExpenseKindConditionDBLibrary(expenseKindYear, expenseKindMonth, expenseKindRevision, expenseKindCategoryCode))
            {
                return conditionDBLibrary.Select(expenseKindCode).Select(x => new Core.Entities.Expenses.ExpenseKindConditionEntity(x.ConditionCode, x.ParentNode, x.Node, x.ConditionItemCode, x.InputType.ToEnum(Privizo.Types.ConditionInputType.Selection), x.ConditionTitle, string.Empty, Privizo.Types.ExpenseKindConditionSelectionFactorType.Default)).ToArray();
            }
        }
    }
}
