namespace Privizo.Types
{
    /// <summary>
    /// PDF取込のタイトル行の種類
    /// </summary>
    /// <remarks>The 008 import reads Undetermined, Classificasion, LowerClassificasion and PriceTable; the parsers write the same kinds under their own names, which stand here as aliases.</remarks>
    public enum PDFTitleStackKind
    {
        Default = 0,
        /// <summary>Default under the name the import reads: a title whose kind is not determined (LorrimexKendoKigyotyo starts from Default before it determines the kind).</summary>
        Undetermined = Default,
        /// <summary>A 内訳書 (LorrimexKendo's TitleCategoryClassification).</summary>
        Breakdown = Classificasion,
        /// <summary>A 下位内訳書 (LorrimexKendo's TitleCategoryLowerClassification).</summary>
        LowerBreakdown = LowerClassificasion,
        Classificasion = 4,
        LowerClassificasion = 5,
        /// <summary>A title whose code holds MimenixDoboku's IsLowerClassificationWord.</summary>
        ChildTitle = LowerClassificasion,
        /// <summary>Any other MimenixDoboku title, as MimenixDobokuItaku writes Default by the same rule.</summary>
        ParentTitle = Default,
        LargeHeading = 8,
        CostComparisonTable = 9,
        /// <summary>A LorrimexKendoKigyotyo table that is no 内訳: the one kind given conditions and the special (一位) flag, as a price table is.</summary>
        Genba = PriceTable,
        /// <summary>A title whose code holds MimenixDobokuItaku's IsLowerClassificationWord (下位区分).</summary>
        Number = LowerClassificasion,
        PriceTable = 12,
        /// <summary>A LorrimexKendoKigyotyo table whose kind text holds 内訳, the tables its statement places under its headings.</summary>
        Shochuko = Classificasion,
        /// <summary>A 単価表 (LorrimexKendo), which lines link to by that word, as the import links lines to price tables.</summary>
        UnitCostTable = PriceTable,
    }
}
