/*
 * Declares an internal contract of get-only int, double, string and char properties, so reader
 * classes in this assembly can read numeric settings and match text from an implementation but
 * cannot change them through it.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Interfaces
{
    /// <summary>
    /// 横浜（委託・水道）共通のリーダー設定（価格表・個別単価・ツリーの読取りで使う座標と文言）
    /// </summary>
    internal interface IMimenixDobokuItakuReaderConf
    {
        /// <summary>
        /// A char rather than a string, so any split it drives uses exactly one separator
        /// character.
        /// </summary>
        char BranchNumbersSplitWord { get; }
        int DeadlineCode_b { get; }
        int DetailStatementCellConditionConditionValuee_r { get; }
        int DetailStatementCellConditionInputValue_l { get; }
        int DetailStatementCellConditionName_l { get; }
        string DetailStatementCell_BranchNumberKey { get; }
        string DetailStatementCell_ConditionKey { get; }
        int DetailStatementGridNameCellCode_l { get; }
        /// <summary>
        /// This member and the next differ only in suffix, and the interface links neither to the
        /// other, so each needs its own value.
        /// </summary>
        int DetailStatementGridNameCellSerialNumberCodeDistance_b { get; }
        int DetailStatementGridNameCellSerialNumberCode_distance { get; }
        string DetailStatementNameNewLine_ConditionKey { get; }
        string DetailStatementNameNewLine_ConditionSplitKey { get; }
        int DetailStatementTitleP_l_Max { get; }
        int DetailStatementTitleP_l_Min { get; }
        string IndividualUnitPriceGridTitle_Code { get; }
        string IndividualUnitPriceGridTitle_InnerName { get; }
        string IndividualUnitPriceGridTitle_Month { get; }
        string IndividualUnitPriceGridTitle_Remarks { get; }
        string IndividualUnitPriceGridTitle_Unit { get; }
        string IndividualUnitPriceGridTitle_UnitPrice { get; }
        string IndividualUnitPriceGridTitle_Year { get; }
        /// <summary>
        /// The only double here; every other numeric member is an int.
        /// </summary>
        double NotUseCodeFontSize { get; }
        int PriceTableTitleHeight { get; }
        int PriceTableTitleNameHeight { get; }
        int PriceTableTitleP_l_Max { get; }
        int PriceTableTitleP_l_Min { get; }
        int SpecialPriceTableTitleP_l_Max { get; }
        int SpecialPriceTableTitleP_l_Min { get; }
        int TitleApplicableYearVersionRun_l { get; }
        int TitleBranchNumberRun_r { get; }
        int TitleCodeRun_r { get; }
        int TitleNameRun_r { get; }
        int TitleQuantityUnitRun_r { get; }
        int TitleSanteisuRun_l { get; }
        /// <summary>
        /// Unlike the other title bounds, it has no paired Min member.
        /// </summary>
        int TitleSummaryP_tMax { get; }
    }
}
