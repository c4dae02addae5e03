/*
 * Holds the header values of one design-document page that describe the work, its change history,
 * its amounts, and the dates and areas used for pricing. Only the page number is an integer.
 * Amounts and dates stay as text with the formatting they had in the document, and any conversion
 * is left to callers.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities
{
    class RentarixDobokuDesignMoneyDocumentEntity
    {
        /// <summary>
        /// Fifteen strings follow page in a fixed order. All share one type, so the compiler cannot
        /// catch two swapped values, and callers must keep this exact order.
        /// </summary>
        internal RentarixDobokuDesignMoneyDocumentEntity(int page, string designMoney,
            string constructionDescription, string constructionReason, string sectionName, string constructionCode, string numberOfChanges,
            string applicationType, string prepaid, string initialGovernmentEstimatedAmount, string initialContractAmount, string unitPriceUsedDate,
            string yardstickApplicationDate, string unitPriceArea, string adjustmentCategory, string correctionOfConstructionArea)
        {
            Page = page;
            DesignMoney = designMoney;
            ConstructionDescription = constructionDescription;
            ConstructionReason = constructionReason;
            SectionName = sectionName;
            ConstructionCode = constructionCode;
            NumberOfChanges = numberOfChanges;
            ApplicationType = applicationType;
            Prepaid = prepaid;
            InitialGovernmentEstimatedAmount = initialGovernmentEstimatedAmount;
            InitialContractAmount = initialContractAmount;
            UnitPriceUsedDate = unitPriceUsedDate;
            YardstickApplicationDate = yardstickApplicationDate;
            UnitPriceArea = unitPriceArea;
            AdjustmentCategory = adjustmentCategory;
            CorrectionOfConstructionArea = correctionOfConstructionArea;
        }

        internal int Page { get; private set; }

        internal string DesignMoney { get; private set; }

        internal string ConstructionDescription { get; private set; }

        internal string ConstructionReason { get; private set; }

        internal string SectionName { get; private set; }

        internal string ConstructionCode { get; private set; }

        internal string NumberOfChanges { get; private set; }

        internal string ApplicationType { get; private set; }

        internal string Prepaid { get; private set; }

        /// <summary>
        /// The government estimate and the contract amount are stored separately, and neither is
        /// derived from the other here.
        /// </summary>
        internal string InitialGovernmentEstimatedAmount { get; private set; }

        internal string InitialContractAmount { get; private set; }

        internal string UnitPriceUsedDate { get; private set; }

        internal string YardstickApplicationDate { get; private set; }

        internal string UnitPriceArea { get; private set; }

        internal string AdjustmentCategory { get; private set; }

        internal string CorrectionOfConstructionArea { get; private set; }
    }
}
