/*
 * Bundles one construction package with every row set that describes it: remarks, aggregates,
 * corrections, formula types, formulas, and application conditions with their inherited, disabled,
 * correction, material, machine, supplied-goods and deployment rows. It extends PriceTableData,
 * and the constructor chosen fixes PriceTableType. Rows keyed by a price table primary key give
 * ConstructionPackage, while packages built from an OriginalPriceTableDBEntity give
 * OriginalConstructionPackage or SpecialConstructionPackage. All properties are get-only and set
 * once in a constructor, and every collection must be non-null, though it may be empty.
 */
using System;
using System.Collections.Generic;
using Privizo.Core.StackData;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.SQLite.DBEntities;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities
{
    /// <summary>
    /// 施工パッケージデータ。
    /// </summary>
    public class ConstructionPackageData : PriceTableData
    {
        /// <summary>
        /// 施工パッケージ。
        /// </summary>
        public ConstructionPackageDBEntity ConstructionPackageDBEntity { get; }
        /// <summary>
        /// 補足。
        /// </summary>
        public IEnumerable<ConstructionPackageRemarksDBEntity> RemarksDBEntities { get; }
        /// <summary>
        /// 個別集計。
        /// </summary>
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> AggregateDBEntities { get; }
        /// <summary>
        /// 補正。
        /// </summary>
        public IEnumerable<ConstructionPackageToCorrectionDBEntity> CorrectionDBEntities { get; }
        /// <summary>
        /// 算定式種類。
        /// </summary>
        public IEnumerable<ConstructionPackageFormulaTypeDBEntity> FormulaTypeDBEntities { get; }
        /// <summary>
        /// 算定式。
        /// </summary>
        public IEnumerable<ConstructionPackageFormulaDBEntity> FormulaDBEntities { get; }
        /// <summary>
        /// 適用条件。
        /// </summary>
        public IEnumerable<ConstructionPackageConditionExtensionDBEntity> ConditionDBEntities { get; }
        /// <summary>
        /// 適用条件継承条件。
        /// </summary>
        public IEnumerable<ConstructionPackageConditionInheritedConditionDBEntity> InheritedConditionDBEntities { get; }
        /// <summary>
        /// 適用条件除外条件。
        /// </summary>
        public IEnumerable<ConstructionPackageConditionDisableConditionDBEntity> DisableConditionDBEntities { get; }
        /// <summary>
        /// 適用条件補正条件。
        /// </summary>
        public IEnumerable<ConstructionPackageCorrectionConditionDBEntity> CorrectionConditionDBEntities { get; }
        /// <summary>
        /// 適用条件仮設材。
        /// </summary>
        public IEnumerable<ConstructionPackageConditionMaterialSelectionDBEntity> MaterialSelectionDBEntities { get; }
        /// <summary>
        /// 適用条件機能番号デフォルト。
        /// </summary>
        public IEnumerable<ConstructionPackageFreeLoanMachineSelectionDBEntity> FreeLoanMachineSelectionDBEntities { get; }
        /// <summary>
        /// 適用条件機能番号個別。
        /// </summary>
        public IEnumerable<ConstructionPackageFreeLoanMachineValuationDBEntity> FreeLoanMachineValuationDBEntities { get; }
        /// <summary>
        /// 適用条件貸与品。
        /// </summary>
        public IEnumerable<ConstructionPackageSuppliedGoodsSelectionDBEntity> SuppliedGoodsSelectionDBEntities { get; }
        /// <summary>
        /// 適用条件配置。
        /// </summary>
        public IEnumerable<ConstructionPackageConditionDeploymentDBEntity> DeploymentDBEntities { get; }

        /// <summary>
        /// 特殊バッケージの算定式参照情報。
        /// </summary>
        public OriginalConstructionPackageFormulaAddressDBEntity OriginalConstructionPackageFormulaAddressDBEntity { get; }

        /// <summary>
        /// 施工パッケージテーブル。
        /// </summary>
        public override PriceTableElementType PriceTableType { get; }

        /// <summary>
        /// 施工パッケージデータ。
        /// </summary>
        /// <param name="priceTablePrimaryKey">価格表プライマリキー。</param>
        /// <param name="constructionPackage">施工パッケージ。</param>
        /// <param name="remarks">補足。</param>
        /// <param name="aggregates">個別集計。</param>
        /// <param name="corrections">補正。</param>
        /// <param name="formulaTypes">算定式種類。</param>
        /// <param name="formulas">算定式。</param>
        /// <param name="conditions">適用条件。</param>
        /// <param name="inheritations">適用条件継承条件。</param>
        /// <param name="disables">適用条件除外条件。</param>
        /// <param name="correctionConditions">適用条件補正条件。</param>
        /// <param name="materials">適用条件仮設材。</param>
        /// <param name="freeLoanMachineSelections">適用条件機能番号デフォルト。</param>
        /// <param name="freeLoanMachineValuations">適用条件機能番号個別。</param>
        /// <param name="suppliedGoodsSelections">適用条件貸与品。</param>
        /// <param name="deployments">適用条件配置。</param>
        public ConstructionPackageData(
            PriceTablePrimaryKeyEntity priceTablePrimaryKey,
            ConstructionPackageDBEntity constructionPackage,
            IEnumerable<ConstructionPackageRemarksDBEntity> remarks,
            IEnumerable<ExpenseKindAggregateSettingDBEntity> aggregates,
            IEnumerable<ConstructionPackageToCorrectionDBEntity> corrections,
            IEnumerable<ConstructionPackageFormulaTypeDBEntity> formulaTypes,
            IEnumerable<ConstructionPackageFormulaDBEntity> formulas,
            IEnumerable<ConstructionPackageConditionExtensionDBEntity> conditions,
            IEnumerable<ConstructionPackageConditionInheritedConditionDBEntity> inheritations,
            IEnumerable<ConstructionPackageConditionDisableConditionDBEntity> disables,
            IEnumerable<ConstructionPackageCorrectionConditionDBEntity> correctionConditions,
            IEnumerable<ConstructionPackageConditionMaterialSelectionDBEntity> materials,
            IEnumerable<ConstructionPackageFreeLoanMachineSelectionDBEntity> freeLoanMachineSelections,
            IEnumerable<ConstructionPackageFreeLoanMachineValuationDBEntity> freeLoanMachineValuations,
            IEnumerable<ConstructionPackageSuppliedGoodsSelectionDBEntity> suppliedGoodsSelections,
            IEnumerable<ConstructionPackageConditionDeploymentDBEntity> deployments)
            : base(priceTablePrimaryKey)
        {
            // Packages loaded through this constructor are always the plain kind. PriceTableType
            // is get-only, so it cannot change after construction.
            PriceTableType = PriceTableElementType.ConstructionPackage;

            // The package entity and all fourteen collections are required. A null throws
            // ArgumentNullException without a parameter name, so callers must pass an empty
            // sequence when a package has no rows of some kind.
            ConstructionPackageDBEntity = constructionPackage ?? throw new ArgumentNullException();
            RemarksDBEntities = remarks ?? throw new ArgumentNullException();
            // Aggregate rows use the same ExpenseKindAggregateSettingDBEntity type that base unit
            // prices use.
            AggregateDBEntities = aggregates ?? throw new ArgumentNullException();
            CorrectionDBEntities = corrections ?? throw new ArgumentNullException();
            // Formula types and formulas are stored as two separate sequences exactly as passed,
            // with no matching or ordering applied between them.
            FormulaTypeDBEntities = formulaTypes ?? throw new ArgumentNullException();
            FormulaDBEntities = formulas ?? throw new ArgumentNullException();
            // The conditions and each kind of row that refines them are kept as separate
            // sequences. Callers relate them, since nothing in this constructor joins them.
            ConditionDBEntities = conditions ?? throw new ArgumentNullException();
            InheritedConditionDBEntities = inheritations ?? throw new ArgumentNullException();
            DisableConditionDBEntities = disables ?? throw new ArgumentNullException();
            CorrectionConditionDBEntities = correctionConditions ?? throw new ArgumentNullException();
            // Sequences are stored as given, not copied, so a deferred query passed in is
            // evaluated again on each enumeration.
            MaterialSelectionDBEntities = materials ?? throw new ArgumentNullException();
            FreeLoanMachineSelectionDBEntities = freeLoanMachineSelections ?? throw new ArgumentNullException();
            FreeLoanMachineValuationDBEntities = freeLoanMachineValuations ?? throw new ArgumentNullException();
            SuppliedGoodsSelectionDBEntities = suppliedGoodsSelections ?? throw new ArgumentNullException();
            // OriginalConstructionPackageFormulaAddressDBEntity is never set here and stays null.
            // Only packages from the other constructor carry a formula address.
            DeploymentDBEntities = deployments ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// 施工パッケージデータ。
        /// </summary>
        /// <param name="stackType">スタックの種類。</param>
        /// <param name="priceTableCode">価格表コード。</param>
        /// <param name="originalPriceTableDBEntity">特殊算定式施工パッケージ。</param>
        /// <param name="originalConstructionPackageFormulaAddress">特殊算定式アドレス。</param>
        /// <param name="remarks">補足。</param>
        /// <param name="aggregates">個別集計。</param>
        /// <param name="corrections">補正。</param>
        /// <param name="formulaTypes">算定式種類。</param>
        /// <param name="formulas">算定式。</param>
        /// <param name="conditions">適用条件。</param>
        /// <param name="inheritations">適用条件継承条件。</param>
        /// <param name="disables">適用条件除外条件。</param>
        /// <param name="correctionConditions">適用条件補正条件。</param>
        /// <param name="materials">適用条件仮設材。</param>
        /// <param name="freeLoanMachineSelections">適用条件機能番号デフォルト。</param>
        /// <param name="freeLoanMachineValuations">適用条件機能番号個別。</param>
        /// <param name="suppliedGoodsSelections">適用条件貸与品。</param>
        /// <param name="deployments">適用条件配置。</param>
        public ConstructionPackageData(
            StackType stackType,
            string priceTableCode,
            OriginalPriceTableDBEntity originalPriceTableDBEntity,
            OriginalConstructionPackageFormulaAddressDBEntity originalConstructionPackageFormulaAddress,
            IEnumerable<ConstructionPackageRemarksDBEntity> remarks,
            IEnumerable<ExpenseKindAggregateSettingDBEntity> aggregates,
            IEnumerable<ConstructionPackageToCorrectionDBEntity> corrections,
            IEnumerable<ConstructionPackageFormulaTypeDBEntity> formulaTypes,
            IEnumerable<ConstructionPackageFormulaDBEntity> formulas,
            IEnumerable<ConstructionPackageConditionExtensionDBEntity> conditions,
            IEnumerable<ConstructionPackageConditionInheritedConditionDBEntity> inheritations,
            IEnumerable<ConstructionPackageConditionDisableConditionDBEntity> disables,
            IEnumerable<ConstructionPackageCorrectionConditionDBEntity> correctionConditions,
            IEnumerable<ConstructionPackageConditionMaterialSelectionDBEntity> materials,
            IEnumerable<ConstructionPackageFreeLoanMachineSelectionDBEntity> freeLoanMachineSelections,
            IEnumerable<ConstructionPackageFreeLoanMachineValuationDBEntity> freeLoanMachineValuations,
            IEnumerable<ConstructionPackageSuppliedGoodsSelectionDBEntity> suppliedGoodsSelections,
            IEnumerable<ConstructionPackageConditionDeploymentDBEntity> deployments)
            : base(priceTableCode, StackType.OriginalConstructionPackage)
        {
            // Only StackType.OriginalConstructionPackage yields OriginalConstructionPackage, and
            // every other stack type yields SpecialConstructionPackage, not just the special one.
            // The base constructor receives OriginalConstructionPackage as its stack type whatever
            // value stackType holds.
            PriceTableType = stackType == StackType.OriginalConstructionPackage ? PriceTableElementType.OriginalConstructionPackage : PriceTableElementType.SpecialConstructionPackage;

            // The price table entity is converted through ToConstructionPackage, so both
            // constructors expose the same ConstructionPackageDBEntity type. A null conversion
            // result throws ArgumentNullException.
            ConstructionPackageDBEntity = originalPriceTableDBEntity.ToConstructionPackage() ?? throw new ArgumentNullException();
            // The collections follow the same non-null rule and order as the first constructor, so
            // each missing argument throws at its own assignment.
            RemarksDBEntities = remarks ?? throw new ArgumentNullException();
            AggregateDBEntities = aggregates ?? throw new ArgumentNullException();
            CorrectionDBEntities = corrections ?? throw new ArgumentNullException();
            FormulaTypeDBEntities = formulaTypes ?? throw new ArgumentNullException();
            FormulaDBEntities = formulas ?? throw new ArgumentNullException();
            // Condition rows and their refining rows arrive already built for this package and are
            // stored unchanged, just as for loaded packages.
            ConditionDBEntities = conditions ?? throw new ArgumentNullException();
            InheritedConditionDBEntities = inheritations ?? throw new ArgumentNullException();
            DisableConditionDBEntities = disables ?? throw new ArgumentNullException();
            CorrectionConditionDBEntities = correctionConditions ?? throw new ArgumentNullException();
            MaterialSelectionDBEntities = materials ?? throw new ArgumentNullException();
            FreeLoanMachineSelectionDBEntities = freeLoanMachineSelections ?? throw new ArgumentNullException();
            FreeLoanMachineValuationDBEntities = freeLoanMachineValuations ?? throw new ArgumentNullException();
            SuppliedGoodsSelectionDBEntities = suppliedGoodsSelections ?? throw new ArgumentNullException();
            DeploymentDBEntities = deployments ?? throw new ArgumentNullException();
            // The formula address is mandatory for these packages and is the one property the
            // first constructor leaves null. It is checked last, after the entity and all
            // collections.
            OriginalConstructionPackageFormulaAddressDBEntity = originalConstructionPackageFormulaAddress ?? throw new ArgumentNullException();
        }
    }
}
