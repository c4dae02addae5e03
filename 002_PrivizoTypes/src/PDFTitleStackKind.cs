namespace Privizo.Types
{
    /// <summary>
    /// PDF取込のタイトル行の種類
    /// </summary>
    public enum PDFTitleStackKind
    {
        Default = 0,
        Undetermined = 1,
        Breakdown = 2,
        LowerBreakdown = 3,
        Classificasion = 4,
        LowerClassificasion = 5,
        ChildTitle = 6,
        ParentTitle = 7,
        LargeHeading = 8,
        CostComparisonTable = 9,
        Genba = 10,
        Number = 11,
        PriceTable = 12,
        Shochuko = 13,
        UnitCostTable = 14,
    }
}
