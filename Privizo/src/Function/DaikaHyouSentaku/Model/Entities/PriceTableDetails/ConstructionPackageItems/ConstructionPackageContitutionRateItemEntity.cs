/*
 * Holds one constitution-rate line of a composite package, and the package's rate-table header, as
 * unchanging copies of their database rows. The public constructor reads the regular package
 * table. The protected one reads an original-table row and is used by the derived original item
 * class, which adds year and category data on top. Both constructors derive Sequence from the item
 * kind, and both throw on a null row.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.ConstructionPackageItems
{
    public class ConstructionPackageContitutionRateItemEntity
    {
        public string ConstructionPackageCode { get; }
        public string ConstitutionDisplayCode { get; }
        public string ConstitutionNotationCode { get; } = string.Empty;
        public long ConstitutionSequence { get; }
        public ConstructionPackageDetailType ConstitutionItemKey { get; }
        public string MachineLaborMaterialConstitutionRate { get; }
        /// <summary>
        /// The internal setter lets code in this assembly change the reference kind after
        /// construction; every other property is fixed once built.
        /// </summary>
        public UnitPriceTableReferenceType ReferenceType { get; internal set; }
        public string StandardAreaReferenceCodeFormula { get; }
        public string StandardAreaUnitPriceFormula { get; }
        public string StandardAreaUnitPriceRoundFormula { get; }
        public string EstimateAreaReferenceCodeFormula { get; }
        public string EstimateAreaUnitPriceFormula { get; }
        public string EstimateAreaUnitPriceRoundFormula { get; }
        public string RepresentativeMachineLaborMaterialStandardName { get; }
        /// <summary>
        /// Numerator and denominator are kept apart exactly as read from the row; no division
        /// happens here, so a zero denominator is not checked at this point.
        /// </summary>
        public decimal AdjustmentNumerator { get; }
        public decimal AdjustmentDenominator { get; }
        public long DisplayOrder { get; }
        /// <summary>
        /// Sort key taken from the numeric value of ConstitutionItemKey, so lines of the same
        /// package order by item kind.
        /// </summary>
        public int Sequence { get; }

        /// <summary>
        /// Throws ArgumentNullException with no parameter name when the row is missing; all other
        /// fields are copied as they are, apart from the fallbacks noted below.
        /// </summary>
        public ConstructionPackageContitutionRateItemEntity(ConstructionPackageContitutionRateItemDBEntity constructionPackageDetail)
        {
            if (null == constructionPackageDetail)
                throw new ArgumentNullException();

            this.ConstructionPackageCode = constructionPackageDetail.ConstructionPackageCode;
            // The regular table supplies no display or notation code, so both are empty here,
            // while the original-row constructor copies them.
            this.ConstitutionDisplayCode = string.Empty;
            this.ConstitutionNotationCode = string.Empty;
            this.ConstitutionSequence = constructionPackageDetail.ConstitutionSequence;
            this.ConstitutionItemKey = constructionPackageDetail.ConstitutionItemKey.ToConstructionPackageDetailType();
            this.MachineLaborMaterialConstitutionRate = constructionPackageDetail.MachineLaborMaterialConstitutionRate;
            // A reference type that cannot be mapped gets the None fallback instead of stopping
            // construction.
            this.ReferenceType = constructionPackageDetail.ReferenceType.ToEnum<UnitPriceTableReferenceType>(UnitPriceTableReferenceType.None);
            this.StandardAreaReferenceCodeFormula = constructionPackageDetail.StandardAreaReferenceCodeFormula;
            this.StandardAreaUnitPriceFormula = constructionPackageDetail.StandardAreaUnitPriceFormula;
            this.StandardAreaUnitPriceRoundFormula = constructionPackageDetail.StandardAreaUnitPriceRoundFormula;
            this.EstimateAreaReferenceCodeFormula = constructionPackageDetail.EstimateAreaReferenceCodeFormula;
            this.EstimateAreaUnitPriceFormula = constructionPackageDetail.EstimateAreaUnitPriceFormula;
            this.EstimateAreaUnitPriceRoundFormula = constructionPackageDetail.EstimateAreaUnitPriceRoundFormula;
            this.RepresentativeMachineLaborMaterialStandardName = constructionPackageDetail.RepresentativeMachineLaborMaterialStandardName;
            this.AdjustmentNumerator = constructionPackageDetail.AdjustmentNumerator;
            this.AdjustmentDenominator = constructionPackageDetail.AdjustmentDenominator;
            this.DisplayOrder = constructionPackageDetail.DisplayOrder;
            // The cast comes after ConstitutionItemKey is set, since the sort key is read from it.
            this.Sequence = (int)this.ConstitutionItemKey;
        }

        protected ConstructionPackageContitutionRateItemEntity(OriginalConstructionPackageContitutionRateItemDBEntity constructionPackageDetail)
        {
            if (null == constructionPackageDetail)
                throw new ArgumentNullException();

            // The original row names its package by PriceTableCode, which is stored in
            // ConstructionPackageCode so both kinds of item expose the code under the same
            // property.
            this.ConstructionPackageCode = constructionPackageDetail.PriceTableCode;
            this.ConstitutionDisplayCode = constructionPackageDetail.ConstitutionDisplayCode;
            this.ConstitutionNotationCode = constructionPackageDetail.ConstitutionNotationCode;
            // Original rows are given the fixed sequence 1, and below, the standard-area reference
            // code and round formula are set empty instead of being read from the row.
            this.ConstitutionSequence = 1;
            this.ConstitutionItemKey = constructionPackageDetail.ConstitutionItemKey.ToConstructionPackageDetailType();
            this.MachineLaborMaterialConstitutionRate = constructionPackageDetail.MachineLaborMaterialConstitutionRate;
            this.ReferenceType = constructionPackageDetail.ReferenceType.ToEnum(UnitPriceTableReferenceType.None);
            this.StandardAreaReferenceCodeFormula = string.Empty;
            this.StandardAreaUnitPriceFormula = constructionPackageDetail.StandardAreaUnitPriceFormula;
            this.StandardAreaUnitPriceRoundFormula = string.Empty;
            this.EstimateAreaReferenceCodeFormula = constructionPackageDetail.EstimateAreaReferenceCodeFormula;
            this.EstimateAreaUnitPriceFormula = constructionPackageDetail.EstimateAreaUnitPriceFormula;
            this.EstimateAreaUnitPriceRoundFormula = constructionPackageDetail.EstimateAreaUnitPriceRoundFormula;
            this.RepresentativeMachineLaborMaterialStandardName = constructionPackageDetail.RepresentativeMachineLaborMaterialStandardName;
            this.AdjustmentNumerator = constructionPackageDetail.AdjustmentNumerator;
            this.AdjustmentDenominator = constructionPackageDetail.AdjustmentDenominator;
            this.DisplayOrder = constructionPackageDetail.DisplayOrder;
            this.Sequence = (int)this.ConstitutionItemKey;
        }
    }

    /// <summary>
    /// Header of a package's rate table: the standard unit price and adjustment ratio kept per
    /// package code and constitution sequence.
    /// </summary>
    public class ConstructionPackageContitutionRateTableEntity
    {
        public string ConstructionPackageCode { get; }
        public long ConstitutionSequence { get; }
        public string StandardUnitPrice { get; }
        public decimal AdjustmentNumerator { get; }
        public decimal AdjustmentDenominator { get; }
        public string Remarks { get; }
        public long DisplayOrder { get; }

        public ConstructionPackageContitutionRateTableEntity(ConstructionPackageContitutionRateTableDBEntity contitutionRateTable)
        {
            if (null == contitutionRateTable)
                throw new ArgumentNullException();

            this.ConstructionPackageCode = contitutionRateTable.ConstructionPackageCode;
            this.ConstitutionSequence = contitutionRateTable.ConstitutionSequence;
            // A null or empty price becomes "0" so the value is never null or empty; for example a
            // blank column yields "0" while "1250" is kept as it is.
            this.StandardUnitPrice = string.IsNullOrEmpty(contitutionRateTable.StandardUnitPrice) ? "0" : contitutionRateTable.StandardUnitPrice;
            this.AdjustmentNumerator = contitutionRateTable.AdjustmentNumerator;
            this.AdjustmentDenominator = contitutionRateTable.AdjustmentDenominator;
            this.Remarks = contitutionRateTable.Remarks;
            this.DisplayOrder = contitutionRateTable.DisplayOrder;
        }
    }
}
