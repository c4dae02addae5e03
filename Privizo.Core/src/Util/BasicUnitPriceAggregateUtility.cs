/*
 * Picks the unit-price lines that carry an aggregate category code and resolves category codes
 * against three sources in a fixed order: the master data's aggregate list, the construction's
 * special categories, then categories read from the local SQLite database. It also builds the
 * category list offered for each kind of unit-price line from those same sources. The two
 * recursive calculators start at a node and climb the estimate hierarchy one parent at a time. At
 * each level they feed the current value and that parent's quantities or package rates into a
 * calculation model, then recurse from the parent with the rounded result. A Construction parent
 * ends the climb and returns the accumulated value, and every sort uses the shared comparer
 * property, which creates a new comparer on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Converter;
using Privizo.Core.CalculationModels.ActualPrice;
using Privizo.Core.CalculationModels.ActualQuantity;
using Privizo.Core.CalculationModels.ConstructionPackage;
using Privizo.Core.Entities.Master.BasicUnitPriceAggregates;
using Privizo.Core.Entities.Master.ConstructionPackages;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;

namespace Privizo.Core.Util
{
    /// <summary>
    /// 基本単価集計ユーティリティ
    /// </summary>
    public static class BasicUnitPriceAggregateUtility
    {
        /// <summary>基本単価集計比較オブジェクトを取得します。</summary>
        public static BasicUnitPriceAggregateItemComparer Comparer
            => new BasicUnitPriceAggregateItemComparer();

        /// <summary>
        /// 階層ノードコレクションを基本単価集計対象階層リストに変換します。
        /// </summary>
        /// <param name="targetStackNodes">対象階層ノードコレクション</param>
        /// <param name="stackNodes">すべての階層ノードコレクション</param>
        /// <param name="basicUnitPriceAggregateContentsType">基本単価集計内訳タイプ</param>
        /// <returns>基本単価集計対象階層リスト</returns>
        /// <exception cref="ArgumentNullException">引数がnullです。</exception>
        /// <exception cref="NotSupportedException">基本単価集計内訳タイプがサポート外です。</exception>
        public static IEnumerable<IBasicUnitPriceCore> ToBasicUnitPriceAggregateTargets(
            this IEnumerable<StackNodeEntity> targetStackNodes,
            StackNodeCollection stackNodes,
            BasicUnitPriceAggregateContentsType basicUnitPriceAggregateContentsType = BasicUnitPriceAggregateContentsType.All)
        {
            // Only the target collection is checked here; stackNodes is read only inside the
            // MaterialAll and SubcontractAll filters.
            if (targetStackNodes == null)
            {
                throw new ArgumentNullException();
            }

            // All three cases use the same projection and the same non-empty category code filter,
            // and differ only in the parent test: All ignores the parent, MaterialAll keeps lines
            // whose parent is not a package detail, and SubcontractAll keeps lines whose parent is
            // one, so the last two split All between them.
            switch (basicUnitPriceAggregateContentsType)
            {
                case BasicUnitPriceAggregateContentsType.All:
                    // The query is returned unevaluated, so the node stacks and parents are read
                    // each time the caller enumerates it; stacks that are not basic unit prices
                    // are dropped by OfType, and a null or empty category code excludes the line.
                    return targetStackNodes.Select(x => x.Stack)
                        .OfType<IBasicUnitPriceCore>()
                        .Where(x => !string.IsNullOrEmpty(x.AggregateCategoryCode.Value));
                // A line with no parent gives null, and null is never an
                // IConstructionPackageDetailStack, so such a line falls into the material set.
                case BasicUnitPriceAggregateContentsType.MaterialAll:
                    return targetStackNodes.Select(x => x.Stack)
                        .OfType<IBasicUnitPriceCore>()
                        .Where(x => !string.IsNullOrEmpty(x.AggregateCategoryCode.Value)
                                    && !(stackNodes.GetParentStack(x.StackId) is IConstructionPackageDetailStack));
                // This is the exact complement of the MaterialAll test, so a line with a category
                // code appears in exactly one of the two sets.
                case BasicUnitPriceAggregateContentsType.SubcontractAll:
                    return targetStackNodes.Select(x => x.Stack)
                        .OfType<IBasicUnitPriceCore>()
                        .Where(x => !string.IsNullOrEmpty(x.AggregateCategoryCode.Value)
                                    && stackNodes.GetParentStack(x.StackId) is IConstructionPackageDetailStack);
                default:
                    // Reached for any enum value other than the three handled above.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 基本単価集計分類が存在するか確認します。
        /// </summary>
        /// <param name="basicUnitPriceAggregateCategoryCode">基本単価集計分類コード</param>
        /// <param name="master">基本単価集計大工事情報</param>
        /// <returns>存在する場合は、true</returns>
        public static bool IsExistBasicUnitPriceAggregateCategory(
            string basicUnitPriceAggregateCategoryCode,
            BasicUnitPriceAggregateMasterData master)
        {
            // The checks short-circuit in the same source order GetCategory searches, so the local
            // database is opened only when the code is in neither the master aggregates nor the
            // special categories; a null code matches only entries whose code is also null.
            return master.BasicUnitPriceAggregates.Any(x => x.BasicUnitPriceAggregateCategoryCode == basicUnitPriceAggregateCategoryCode)
                   || CoreContext.Construction.SpecialBasicUnitPriceAggregateCategories.Any(x => x.BasicUnitPriceAggregateCategoryCode == basicUnitPriceAggregateCategoryCode)
                   || GetOriginalBasicUnitPriceOriginalCategories().Any(x => x.BasicUnitPriceAggregateCategoryCode == basicUnitPriceAggregateCategoryCode);
        }

        /// <summary>
        /// 分類を取得します。
        /// </summary>
        /// <param name="basicUnitPriceAggregateCategoryCode">基本単価集計分類コード</param>
        /// <param name="master">基本単価集計大工事情報</param>
        /// <returns>基本単価集計分類エンティティ</returns>
        /// <exception cref="Exception">分類が見つからない</exception>
        public static BasicUnitPriceAggregateItemEntity GetCategory(
            string basicUnitPriceAggregateCategoryCode,
            BasicUnitPriceAggregateMasterData master)
        {
            // SingleOrDefault throws if one source holds the code twice rather than picking one;
            // the first source that holds the code wins, so a code present in both the master and
            // special lists resolves to the master entry.
            var category = master.BasicUnitPriceAggregates
                .SingleOrDefault(x => x.BasicUnitPriceAggregateCategoryCode == basicUnitPriceAggregateCategoryCode);
            if (category != null)
            {
                return category;
            }
            var specialCategory = CoreContext.Construction.SpecialBasicUnitPriceAggregateCategories
                .SingleOrDefault(x => x.BasicUnitPriceAggregateCategoryCode == basicUnitPriceAggregateCategoryCode);
            if (specialCategory != null)
            {
                return specialCategory;
            }
            // The database is read only when both in-memory sources miss, and each call opens it
            // again.
            var originals = GetOriginalBasicUnitPriceOriginalCategories()
                .SingleOrDefault(x => x.BasicUnitPriceAggregateCategoryCode == basicUnitPriceAggregateCategoryCode);
            if (originals != null)
            {
                return originals;
            }

            // Reached when no source has the code; IsExistBasicUnitPriceAggregateCategory runs the
            // same three checks and can be used first to avoid this.
            throw new Exception();
        }

        /// <summary>
        /// 基本単価種別取得。
        /// </summary>
        /// <param name="basicUnitPriceAggregateCategoryCode">基本単価集計分類コード</param>
        /// <param name="basicUnitPriceType">基本単価種別</param>
        /// <param name="master">基本単価集計大工事情報</param>
        /// <returns>基本単価種別</returns>
        public static BasicUnitPriceType GetBasicUnitPriceType(
            string basicUnitPriceAggregateCategoryCode,
            BasicUnitPriceType basicUnitPriceType,
            BasicUnitPriceAggregateMasterData master)
        {
            // A null or empty code means the line has no aggregate category, so the caller's own
            // type is returned unchanged; otherwise the category's type overrides it, and an
            // unknown code throws from GetCategory.
            if (string.IsNullOrEmpty(basicUnitPriceAggregateCategoryCode))
            {
                return basicUnitPriceType;
            }

            return GetCategory(basicUnitPriceAggregateCategoryCode, master).BasicUnitPriceType;
        }

        /// <summary>基本単価種別取得 (the type as the master databases store it).</summary>
        public static BasicUnitPriceType GetBasicUnitPriceType(string basicUnitPriceAggregateCategoryCode, short basicUnitPriceType, BasicUnitPriceAggregateMasterData master)
            => GetBasicUnitPriceType(basicUnitPriceAggregateCategoryCode, (BasicUnitPriceType)basicUnitPriceType, master);

        /// <summary>
        /// 集計対象分類のリストを取得します。
        /// </summary>
        /// <param name="master">基本単価集計大工事情報</param>
        /// <returns>集計対象分類のリスト</returns>
        public static IEnumerable<BasicUnitPriceAggregateItemEntity> GetCategories(
            BasicUnitPriceAggregateMasterData master)
        {
            // Concatenates master, special and database categories in that order without removing
            // duplicates; the master and database blocks are each sorted by the comparer, and the
            // special block is added in the order the construction holds it.
            var categories = new List<BasicUnitPriceAggregateItemEntity>();
            categories.AddRange(GetAllCategories(master));
            categories.AddRange(CoreContext.Construction.SpecialBasicUnitPriceAggregateCategories);
            categories.AddRange(GetOriginalBasicUnitPriceOriginalCategories());

            // Returns an array copy rather than the list being built.
            return categories.ToArray();
        }

        /// <summary>
        /// 集計対象分類のリストを取得します。
        /// </summary>
        /// <param name="core">基本単価</param>
        /// <param name="master">基本単価集計大工事情報</param>
        /// <returns>集計対象分類のリスト</returns>
        public static IList<BasicUnitPriceAggregateItemEntity> GetCategories(
            IBasicUnitPriceCore core,
            BasicUnitPriceAggregateMasterData master)
        {
            var categories = new List<BasicUnitPriceAggregateItemEntity>();
            IEnumerable<BasicUnitPriceAggregateItemEntity> value;
            // The first block depends on the line kind. Special lines and customer-material lines
            // get every master category, and original-price lines get the master's original-price
            // aggregates. Any other basic line gets only the categories mapped to its year, month,
            // revision and category code, and other core types are rejected.
            switch (core)
            {
                case SpecialBasicUnitPriceStackEntity _:
                    value = GetAllCategories(master);
                    break;
                case BasicUnitPriceStackEntity basicUnitPriceStack:
                    if (basicUnitPriceStack.StackType.Value == StackType.CustomerMaterialBasicUnitPrice)
                    {
                        value = GetAllCategories(master);
                    }
                    else if (basicUnitPriceStack.StackType.Value == StackType.OriginalBasicUnitPrice)
                    {
                        value = GetOriginalBasicUnitPriceBasicCategories(master);
                    }
                    else
                    {
                        value = GetBasicUnitPriceCategories(basicUnitPriceStack, master);
                    }

                    break;
                default:
                    throw new NotSupportedException();
            }

            // The special and database categories are appended for every line kind, so they are
            // offered regardless of which first block was chosen.
            categories.AddRange(value);
            categories.AddRange(CoreContext.Construction.SpecialBasicUnitPriceAggregateCategories);
            categories.AddRange(GetOriginalBasicUnitPriceOriginalCategories());

            // Unlike the overload without a core, this returns the list itself, typed as IList.
            return categories;
        }

        /// <summary>
        /// 基本単価集計対象分類のリストを取得します。
        /// </summary>
        /// <param name="basicUnitPriceYear">基本単価年度</param>
        /// <param name="basicUnitPriceMonth">基本単価月度</param>
        /// <param name="basicUnitPriceRevision">基本単価改定番号</param>
        /// <param name="basicUnitPriceCategoryCode">基本単価分類コード</param>
        /// <param name="master">基本単価集計大工事情報</param>
        /// <returns>基本単価集計対象分類のリスト</returns>
        public static IEnumerable<BasicUnitPriceAggregateItemEntity> GetBasicUnitPriceCategories(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            BasicUnitPriceAggregateMasterData master)
        {
            // First throws InvalidOperationException when no code group matches all four keys;
            // when several match, only the first is used.
            var codes = master.BasicUnitPriceAggregateCodeGroups.First(x =>
                    x.BasicUnitPriceYear == basicUnitPriceYear
                    && x.BasicUnitPriceMonth == basicUnitPriceMonth
                    && x.BasicUnitPriceRevision == basicUnitPriceRevision
                    && x.BasicUnitPriceCategoryCode == basicUnitPriceCategoryCode)
                .BasicUnitPriceAggregateCategoryCodes;

            // Keeps the master aggregates whose code appears in the group and sorts them by the
            // comparer. For example, a group listing codes A and C against master entries A, B and
            // C yields A and C in comparer order. ToArray makes the filter and sort run once,
            // here.
            return master.BasicUnitPriceAggregates
                .Where(x => codes.Contains(x.BasicUnitPriceAggregateCategoryCode))
                .OrderBy(a => a, Comparer)
                .ToArray();
        }

        /// <summary>
        /// 基本単価集計対象分類のリストを取得します。
        /// </summary>
        /// <param name="basicUnitPrice">基本単価</param>
        /// <param name="master">基本単価集計大工事情報</param>
        /// <returns>基本単価集計対象分類のリスト</returns>
        private static IEnumerable<BasicUnitPriceAggregateItemEntity> GetBasicUnitPriceCategories(
            BasicUnitPriceStackEntity basicUnitPrice,
            BasicUnitPriceAggregateMasterData master)
        {
            // Unwraps the line's Value properties into the four lookup keys of the public
            // overload.
            return GetBasicUnitPriceCategories(
                basicUnitPrice.BasicUnitPriceYear.Value,
                basicUnitPrice.BasicUnitPriceMonth.Value,
                basicUnitPrice.BasicUnitPriceRevision.Value,
                basicUnitPrice.BasicUnitPriceCategoryCode.Value,
                master);
        }

        /// <summary>
        /// 原価単価用の基本単価集計対象分類のリストを取得します。
        /// </summary>
        /// <param name="master">基本単価集計大工事情報</param>
        /// <returns>基本単価集計対象分類のリスト</returns>
        private static IEnumerable<BasicUnitPriceAggregateItemEntity> GetOriginalBasicUnitPriceBasicCategories(BasicUnitPriceAggregateMasterData master)
        {
            // Unlike GetAllCategories, this reads the master's original-price aggregate list, not
            // the regular one.
            return master.OriginalBasicUnitPriceAggregates
                .OrderBy(a => a, Comparer)
                .ToArray();
        }

        /// <summary>
        /// 原価単価用の基本単価集計対象分類のリストを取得します。
        /// </summary>
        /// <returns>基本単価集計対象分類のリスト</returns>
        public static IEnumerable<BasicUnitPriceAggregateItemEntity> GetOriginalBasicUnitPriceOriginalCategories()
        {
            // A new database library is created on every call and disposed when the using block
            // ends; ToArray reads all rows and copies them into entities before that happens, so
            // the returned array does not depend on the library.
            using (var db = new OriginalBasicUnitPriceCategoryDBLibrary())
            {
                var categories = db.SelectOriginal()
                    .Select(x => new BasicUnitPriceAggregateItemEntity(
                        x.BasicUnitPriceAggregateCategoryCode,
                        x.BasicUnitPriceAggregateCategoryName,
                        x.BasicUnitPriceType,
                        x.DisplayOrder))
                    .OrderBy(a => a, Comparer)
                    .ToArray();

                return categories;
            }
        }

        /// <summary>
        /// 基本単価集計対象分類のリストを取得します。
        /// </summary>
        /// <param name="master">基本単価集計大工事情報</param>
        /// <returns>基本単価集計対象分類のリスト</returns>
        public static IEnumerable<BasicUnitPriceAggregateItemEntity> GetAllCategories(
            BasicUnitPriceAggregateMasterData master)
        {
            // Returns a sorted copy, so callers never see the master list in its stored order.
            return master.BasicUnitPriceAggregates
                .OrderBy(a => a, Comparer)
                .ToArray();
        }

        /// <summary>
        /// 上書き補修の場合の実数量を取得します。
        /// </summary>
        /// <param name="stackManager">階層管理クラス</param>
        /// <param name="stackNodes">すべての階層ノードコレクション</param>
        /// <param name="calculateTargetBaseStack">対象のベース階層</param>
        /// <param name="currentActualQuantity">現在の実数量</param>
        /// <returns>実数量</returns>
        public static decimal CalculateActualQuantity(
            StackManager stackManager,
            StackNodeCollection stackNodes,
            IBaseStack calculateTargetBaseStack,
            decimal currentActualQuantity)
        {
            // A node with no parent throws; the walk relies on a Root (Construction) parent ending the
            // recursion before the root is passed in as a target.
            var parent = stackNodes.GetParentStack(calculateTargetBaseStack.StackId)
                         ?? throw new Exception();

            IStack calculateTargetStack;
            // Each case moves one level up. Branch-like parents pass the current quantity with
            // their survey quantity and quantity to the model, package-detail parents derive the
            // quantity from package rates, and a Construction parent ends the climb. Example with
            // a line, then a Branch, then Construction: the first call computes at the branch and
            // recurses with the branch as target, and the next call sees Construction and returns
            // that rounded value.
            switch (parent.StackType.Value)
            {
                case StackType.Construction:
                case StackType.Root:
                    return currentActualQuantity;
                case StackType.Branch:
                case StackType.Classification:
                case StackType.CustomerMaterial:
                case StackType.Labor:
                case StackType.Expense:
                case StackType.CommonExpense:
                case StackType.OriginalKnockdownRateBasicUnitPrice:
                case StackType.OriginalDefaultKnockdownRateBasicUnitPrice:
                case StackType.OriginalCustomerMaterial:
                case StackType.OriginalLabor:
                case StackType.OriginalExpense:
                {
                    // Every listed type is cast to BranchStackEntity, so a parent of another
                    // runtime type under one of these labels throws InvalidCastException.
                    var branch = (BranchStackEntity)parent;

                    var actualQuantityCalculationModel =
                        new ActualQuantityCalculationModel(currentActualQuantity, branch.SurveyQuantity.ToDecimal(), branch.Quantity.ToDecimal());

                    // The rounded result, not the raw one, is carried upward, so each level's
                    // rounding feeds into the next level's input.
                    return CalculateActualQuantity(
                        stackManager,
                        stackNodes,
                        branch,
                        actualQuantityCalculationModel.Result.RoundedValue);
                }
                case StackType.ConstructionPackageDetailEstimateAreaUnitPrice:
                case StackType.ConstructionPackageDetailOriginalEstimateAreaUnitPrice:
                {
                    // The target is read as an IStack for its name and source unit price; if it is
                    // a branch, a child entity replaces it below.
                    calculateTargetStack = (IStack)calculateTargetBaseStack;

                    var constructionPackageDetailStack =
                        (IConstructionPackageDetailEstimateAreaUnitPriceStack)parent;
                    // Finds the sibling detail that holds the standard unit price. Single throws
                    // if the package has none or more than one, and every sibling must be an
                    // IConstructionPackageDetailStack or the cast throws.
                    var standardUnitPriceStack =
                        ((IConstructionPackageDetailStandardUnitPriceStack)(stackNodes.GetSiblings(parent.StackId)
                                    .Select(x => (IConstructionPackageDetailStack)x)
                                    .Single(x => x.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.StandardUnitPrice)
                                ?? throw new Exception()));

                    // Only a branch target is replaced. Its source unit price is taken from one
                    // child entity chosen by name: first a unique exact name match, then a unique
                    // child whose name contains the branch name or is contained in it, otherwise
                    // the first child. For example, a branch named Paint with children Paint work
                    // and Primer has no exact match, and only Paint work contains Paint, so Paint
                    // work is chosen.
                    switch (calculateTargetStack)
                    {
                        case BranchStackEntity _:
                        {
                            var children = stackNodes.GetChildStacks(calculateTargetStack.StackId)
                                .OfType<StackEntity>();
                            var stackEntities = children.Where(x => x.Name.Value == calculateTargetStack.Name.Value);
                            // Each Count and First re-runs the lazy child query; a branch with no
                            // child entities makes children.First throw below.
                            if (stackEntities.Count() == 1)
                            {
                                calculateTargetStack = stackEntities.First();
                            }
                            else
                            {
                                var stackEntities1 = children.Where(x => x.Name.Value.Contains(calculateTargetStack.Name.Value) || calculateTargetStack.Name.Value.Contains(x.Name.Value));
                                calculateTargetStack = stackEntities1.Count() == 1
                                    ? stackEntities1.First()
                                    : children.First();
                            }

                            break;
                        }
                    }

                    // The model takes the sibling's standard unit price, the detail's constitution
                    // rate, standard and estimate area unit prices, and the chosen line's source
                    // unit price; the incoming quantity only reaches the model through that choice
                    // of line.
                    var actualQuantityCalculationModel =
                        new ActualQuantityConstructionPackageDetailsCalculationModel(
                            standardUnitPriceStack.StandardUnitPrice.ToDecimal(),
                            constructionPackageDetailStack.ConstitutionRate.ToDecimal(),
                            constructionPackageDetailStack.StandardAreaUnitPrice.ToDecimal(),
                            constructionPackageDetailStack.EstimateAreaUnitPrice.ToDecimal(),
                            calculateTargetStack.SourceUnitPrice.ToDecimal());

                    // Recursion continues from the package detail itself, so the package above it
                    // decides the next case.
                    return CalculateActualQuantity(
                        stackManager,
                        stackNodes,
                        constructionPackageDetailStack,
                        actualQuantityCalculationModel.Result.RoundedValue);
                }
                default:
                    // Any parent type not listed, including a package other than a detail, stops
                    // the walk with this exception.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 上書き工事の場合の実行単価を取得します。
        /// </summary>
        /// <param name="stackManager">階層管理クラス</param>
        /// <param name="stackNodes">すべての階層ノードコレクション</param>
        /// <param name="calculateTargetStack">対象の階層</param>
        /// <param name="currentActualPrice">現在の実行単価</param>
        /// <returns>実行単価</returns>
        public static decimal CalculateActualPrice(
            StackManager stackManager,
            StackNodeCollection stackNodes,
            IBaseStack calculateTargetStack,
            decimal currentActualPrice)
        {
            // As in CalculateActualQuantity, a missing parent throws and a Root (Construction) parent
            // ends the recursion.
            var parent = stackNodes.GetParentStack(calculateTargetStack.StackId)
                         ?? throw new Exception();

            //工事一式率などで使用する金額算出用計算式
            ConstructionPackageCalculationData GetCalculationData(
                StackManager @do,
                ConstructionPackageFormulaSet formulaSet,
                IEnumerable<ConstructionPackageDetailsStackRoundSettingEntity> stackRoundSettings,
                ConstructionPackageFormulaType type)
            {
                // Selects the formula details for one formula type and combines them with the
                // construction-wide package round settings and the package's own settings.
                var formulaDetails = formulaSet.GetFormulaDetails(type);

                return new ConstructionPackageCalculationData(
                    @do.Construction.RoundSetting.ConstructionPackages,
                    stackRoundSettings,
                    formulaDetails);
            }

            // Both concrete package types carry RoundSettings, but the code reads it separately
            // from each, so the concrete type is matched; any other implementation throws.
            IEnumerable<ConstructionPackageDetailsStackRoundSettingEntity> GetStackRoundSettings(IConstructionPackageStackCore constructionPackageStackCore)
            {
                switch (constructionPackageStackCore)
                {
                    case ConstructionPackageStackEntity constructionPackageStack:
                        return constructionPackageStack.RoundSettings;
                    case SpecialConstructionPackageStackEntity constructionPackageStack:
                        return constructionPackageStack.RoundSettings;
                    default:
                        throw new NotSupportedException();
                }
            }

            // Branch and basic-rate parents use formula types the stack manager resolves for them.
            // Original customer material, labor and expense parents get the placeholder formula
            // for everything except the survey unit price formula, and package-detail parents
            // recompute from the package formula set. Unlike the quantity calculation, the
            // original customer material, labor and expense types take a case of their own here.
            switch (parent.StackType.Value)
            {
                case StackType.Construction:
                case StackType.Root:
                    return currentActualPrice;
                case StackType.Branch:
                case StackType.Classification:
                case StackType.CustomerMaterial:
                case StackType.Labor:
                case StackType.Expense:
                case StackType.CommonExpense:
                case StackType.OriginalKnockdownRateBasicUnitPrice:
                case StackType.OriginalDefaultKnockdownRateBasicUnitPrice:
                {
                    var branch = (BranchStackEntity)parent;
                    // The survey unit price formula type is resolved from the parent as an IStack,
                    // and the other two from the same object cast to a branch.
                    var surveyUnitPriceRoundFormulaType = stackManager.GetSurveyUnitPriceRoundFormula(parent);
                    var unitPriceRoundFormulaType = stackManager.GetUnitPriceRoundFormula(branch);
                    var priceRoundFormulaType = stackManager.GetPriceRoundFormula(branch);

                    // Only a branch that is also a StackEntity supplies its own unit price and
                    // price round formulas; any other branch gets the placeholder-only format
                    // "{0}" for both.
                    var (unitPriceRoundFormula, priceRoundFormula) = branch as StackEntity != null
                        ? (branch.UnitPriceRoundFormula.Value, branch.PriceRoundFormula.Value)
                        : ("{0}", "{0}");

                    // The survey unit price formula string always comes from the branch, even when
                    // the other two formulas are placeholders.
                    var actualPriceCalculationModel = new ActualPriceCalculationModel(
                        currentActualPrice,
                        branch.SurveyQuantity.ToDecimal(),
                        branch.Quantity.ToDecimal(),
                        surveyUnitPriceRoundFormulaType,
                        unitPriceRoundFormulaType,
                        priceRoundFormulaType,
                        branch.SurveyUnitPriceRoundFormula.Value,
                        unitPriceRoundFormula,
                        priceRoundFormula);

                    // The rounded result is passed up as the next level's current actual price.
                    return CalculateActualPrice(
                        stackManager,
                        stackNodes,
                        branch,
                        actualPriceCalculationModel.Result.RoundedValue);
                }
                case StackType.OriginalCustomerMaterial:
                case StackType.OriginalLabor:
                case StackType.OriginalExpense:
                {
                    var branch = (BranchStackEntity)parent;
                    // Every formula type and formula except the branch's survey unit price formula
                    // is fixed to "{0}", so the only branch-specific rounding input these lines
                    // take is that survey formula.
                    var actualPriceCalculationModel = new ActualPriceCalculationModel(
                        currentActualPrice,
                        branch.SurveyQuantity.ToDecimal(),
                        branch.Quantity.ToDecimal(),
                        "{0}",
                        "{0}",
                        "{0}",
                        branch.SurveyUnitPriceRoundFormula.Value,
                        "{0}",
                        "{0}");

                    return CalculateActualPrice(
                        stackManager,
                        stackNodes,
                        branch,
                        actualPriceCalculationModel.Result.RoundedValue);
                }
                case StackType.ConstructionPackageDetailEstimateAreaUnitPrice:
                case StackType.ConstructionPackageDetailOriginalEstimateAreaUnitPrice:
                {
                    // The detail's own parent must be a package core; that package selects the
                    // formula set from master data and supplies the per-package round settings.
                    var constructionPackageDetailsStack =
                        (IConstructionPackageDetailEstimateAreaUnitPriceStack)parent;
                    var parentConstructionPackageStack =
                        (IConstructionPackageStackCore)stackNodes.GetParentStack(constructionPackageDetailsStack.StackId);
                    var formulaSet = stackManager.Construction.DynamicMasterData.ConstructionPackageMasterData.GetConstructionPackageFormulaSet(parentConstructionPackageStack);

                    var stackRoundSettings = GetStackRoundSettings(parentConstructionPackageStack);

                    // Same sibling lookup as in CalculateActualQuantity: exactly one
                    // standard-unit-price detail must exist among the siblings.
                    var standardUnitPriceStack =
                        (IConstructionPackageDetailStandardUnitPriceStack)(stackNodes.GetSiblings(parent.StackId)
                                .Select(x => (IConstructionPackageDetailStack)x)
                                .Single(x => x.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.StandardUnitPrice)
                            ?? throw new Exception());
                    // One formula set yields two calculation data objects, one for the standard
                    // unit price formula and one for the estimate area unit price formula, sharing
                    // the same round settings.
                    var standardUnitPriceCalculationData = GetCalculationData(
                        stackManager,
                        formulaSet,
                        stackRoundSettings,
                        ConstructionPackageFormulaType.StandardUnitPrice);
                    var estimateAreaUnitPriceCalculationData = GetCalculationData(
                        stackManager,
                        formulaSet,
                        stackRoundSettings,
                        ConstructionPackageFormulaType.EstimateAreaUnitPrice);

                    // This model takes its inputs as strings and returns a string, which is
                    // converted back to decimal before recursing; currentActualPrice is not passed
                    // in, so at a package-detail level the value comes from the package figures
                    // alone.
                    var actualPriceCalculationModel = new ConstructionPackageDetailActualPriceCalculationModel(
                        standardUnitPriceStack.StandardUnitPrice.ToString(),
                        constructionPackageDetailsStack.ConstitutionRate.ToString(),
                        constructionPackageDetailsStack.StandardAreaUnitPrice.ToString(),
                        constructionPackageDetailsStack.EstimateAreaUnitPrice.ToString(),
                        standardUnitPriceCalculationData,
                        estimateAreaUnitPriceCalculationData);

                    // Recursion continues from the detail parent, so the package above it selects
                    // the next case.
                    return CalculateActualPrice(
                        stackManager,
                        stackNodes,
                        (IConstructionPackageDetailStack)parent,
                        TypeConverter.ConvertStringToDecimal(actualPriceCalculationModel.Result));
                }
                default:
                    // Any parent type not listed, including a package itself, stops the walk with
                    // this exception.
                    throw new NotSupportedException();
            }
        }
    }
}
