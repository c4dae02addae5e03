/*
 * Holds the fixed marker words and regular-expression patterns that the water-works converters
 * match against extracted page text. Every property is a get-only constant except
 * LinkCodeWordRegexPattern, which passes on a shared pattern from PrivizoFormating.
 */
using Privizo.Common.Format;
using System;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Converter
{
    /// <summary>
    /// Each converter creates its own instance, and because no property has a setter, every
    /// instance holds the same values.
    /// </summary>
    class MimenixDobokuItakuSuidoConverterConf
    {
        public string LinkCodeWordRegexPattern { get { return PrivizoFormating.LineReplaceTargetPattern; } }
        /// <summary>
        /// A field counts as ticked when its text contains either mark, and the overview converter
        /// removes both marks from any text it keeps.
        /// </summary>
        public string[] CheckWords { get; } = new string[] { "☑", "■" };
        public string NotPartialPaymentWord { get; } = "しない";
        public string PartialPaymentWord { get; } = "する";
        /// <summary>
        /// Through its lookbehind and lookahead, a match returns only the text between a full-width
        /// opening parenthesis and the nearest closing one, without the parentheses.
        /// </summary>
        public string GaisanWord { get; } = "(?<=[（]).*?(?=[）])";
        public string[] KeihiZoneWords { get; } = new string[] { "直接業務費計", "直接作業費計", "直接工事費計", "純作業費", "純工事費", "作業原価", "工事原価", "作業価格", "工事価格", "消費税", "委託料", "工事費計", "作業費計" };
        public string KyoutsukasetsuhiKei { get; } = "共通仮設費計";
        public string KyoutsukasetsuhiKei_StackAreaName { get; } = "共通仮設費積上";
        public string[] SkipWord { get; } = new string[] { "率分" };
        /// <summary>
        /// Used with Regex.IsMatch as an alternation, so a row name that holds any one of the three
        /// alternatives anywhere in it counts as an improvement-cost row.
        /// </summary>
        public string KaizenhiWord { get; } = "改善費|イメージアップ|イメ－ジアップ";
        public string TitleHeaderExpenseKindAggregateRegexPattern { get; } = "^管.*区.+$";
        public string TitleGoukeikingakuInMeisaiWord { get; } = "合計";
        public string TitleTankaInMeisaiWord { get; } = "当り";
        public string IsSkipWord { get; } = "@";
        public string IsRealNumberInputWord { get; }= "(?<=[【]).*?(?=[】])";
        public string MeisaiHoseiWordInSerialNumber { get; } = "：";
        public string HoseiSplitWord { get; } = @"\（.+?\）";
        public string CoefficientLinkWord { get; } = "※";
        /// <summary>
        /// The lookarounds limit the match to the text inside the parentheses after the prefix, and
        /// the lazy group stops at the first closing parenthesis.
        /// </summary>
        public string LaborCostAdjustmentFactorWord1 { get; } = @"(?<=係数\（)(.+?)(?=\）)";
        public string LaborCostAdjustmentFactorWord2 { get; } = @"(?<=h1\（)(.+?)(?=\）)";
        public string LaborCostAdjustmentFactorWord3 { get; } = @"(?<=h2\（)(.+?)(?=\）)";
		public string SyozappiMarumeWord { get; } = "（まるめ）";
        public string SyozappiRituWord { get; } = "（率）";
        public string SyozappiRituMarumeWord { get; } = "（率＋まるめ）";
        public string SyozappiSyuukeiMark { get; } = @"(\[)(.+?)(\])";
        public string SyozappiGyouKakuteiMark { get; } = "Σ";
        public char SyozappiSyuukeiSplitMark { get; } = ',';
        public string SyozappiRituMark { get; } = "＊";
        public string SyozappiRituUnitMark { get; } = "％";
        public string MemogyoWord { get; } =@"\【.+?\】";
        public string SummaryKanrikuRegexPattern { get; } = "^管.*区.+$";
        public string MeisaiNightDivisionWordInSummary { get; } = "夜";
        public string SummaryCodeWordRegexPattern { get; } = @"\(.+?\)";
        public string JapaneseRegexPattern { get; } = @"[亜-熙ぁ-んァ-ヶ]";
        public string SikyuuhinWord { get; } = "支給品";
    }
}
