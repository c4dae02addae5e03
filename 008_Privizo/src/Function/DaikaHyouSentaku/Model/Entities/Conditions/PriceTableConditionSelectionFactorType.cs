/*
 * What chose a condition's value: the default, the only choice, a recommendation, inheritance,
 * deployment, or one of the ways a PDF import matched it.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions
{
    /// <summary>
    /// 価格表条件選択要因種別
    /// </summary>
    public enum PriceTableConditionSelectionFactorType
    {
        Default,
        Only,
        OnlyDefaultValue,
        Recommendation,
        Inheritence,
        Deployment,
        PDFName,
        PDFNumeric,
        PDFRegex,
        PDFMaterial,
        PDFSuggestionMaterial,
        PDFDisplayConditionCode,
    }
}
