/*
 * Gathers the related row lists for one construction package standard category into one object, so
 * a single response can carry them all. The rows share year, month, revision, orderer category and
 * standard category codes. No list has an initializer, so a list the sender leaves out stays null,
 * and readers must check it before iterating.
 */
using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック（1 規格分類）の関連一覧エンティティ: one list per table of the package file
    /// </summary>
    public class ConstructionPackageResultEntity
    {
        public IList<ConstructionPackageEntity> ConstructionPackages { get; set; }

        public IList<ConstructionPackageRemarksEntity> ConstructionPackageRemarks { get; set; }

        public IList<ConstructionPackageConditionEntity> ConstructionPackageConditions { get; set; }

        public IList<ConstructionPackageConditionSelectionValueEntity> ConstructionPackageConditionSelectionValues { get; set; }

        public IList<ConstructionPackageConditionInputValueEntity> ConstructionPackageConditionInputValues { get; set; }

        public IList<ConstructionPackageConditionMaterialSelectionEntity> ConstructionPackageConditionMaterialSelections { get; set; }

        public IList<ConstructionPackageConditionDisableConditionEntity> ConstructionPackageConditionDisableConditions { get; set; }

        public IList<ConstructionPackageCorrectionConditionEntity> ConstructionPackageCorrectionConditions { get; set; }

        public IList<ConstructionPackageConditionInheritedConditionEntity> ConstructionPackageConditionInheritedConditions { get; set; }

        public IList<ConstructionPackageConditionPathValidEntity> ConstructionPackageConditionPathValids { get; set; }

        public IList<ConstructionPackageConditionPathEntity> ConstructionPackageConditionPaths { get; set; }

        public IList<ConstructionPackageContitutionRateTableEntity> ConstructionPackageContitutionRateTables { get; set; }

        public IList<ConstructionPackageContitutionRateItemEntity> ConstructionPackageContitutionRateItems { get; set; }

        public IList<ConstructionPackageFreeLoanMachineValuationEntity> ConstructionPackageFreeLoanMachineValuations { get; set; }

        public IList<ConstructionPackageFreeLoanMachineSelectionEntity> ConstructionPackageFreeLoanMachineSelections { get; set; }

        /// <summary>
        /// Each row ties a constitution item, given by its sequence and key, to an expense kind
        /// aggregate code through a selection formula held as text.
        /// </summary>
        public IList<ConstructionPackageSuppliedGoodsSelectionEntity> ConstructionPackageSuppliedGoodsSelections { get; set; }

        /// <summary>
        /// Rows pair a standard area basic unit price code with its price, which is carried as a
        /// string rather than a number.
        /// </summary>
        public IList<ConstructionPackageStandardAreaBasicUnitPriceEntity> ConstructionPackageStandardAreaBasicUnitPrices { get; set; }

        public IList<ConstructionPackageFormulaTypeEntity> ConstructionPackageFormulaTypes { get; set; }

        public IList<ConstructionPackageFormulaEntity> ConstructionPackageFormulas { get; set; }

        public IList<ConstructionPackagePDFConditionEntity> ConstructionPackagePDFConditions { get; set; }

        public IList<ConstructionPackagePDFConditionDetailEntity> ConstructionPackagePDFConditionDetails { get; set; }

        public IList<ConstructionPackageConditionDeploymentEntity> ConstructionPackageConditionDeployments { get; set; }

        /// <summary>
        /// Each row links a package code to a correction code, with a short default setting flag
        /// and a default value kept as text.
        /// </summary>
        public IList<ConstructionPackageToCorrectionEntity> ConstructionPackagesToCorrections { get; set; }

        /// <summary>
        /// Works like the correction links but names an expense kind aggregate code, and has a
        /// short default flag and no default value.
        /// </summary>
        public IList<ConstructionPackageToExpenseKindAggregateEntity> ConstructionPackagesToExpenseKindAggregates { get; set; }
    }
}
