/*
 * Holds the words and regular-expression patterns used when converting the read text into values:
 * check marks, payment wording, section totals, skip markers, bracketed inputs, correction and
 * coefficient markers, and summary codes. Several of the strings are regex patterns with
 * lookarounds, so a match yields only the text between the brackets.
 */
using System;
using Privizo.Common.Format;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Converter
{
    internal class MimenixDobokuItakuConverterConf
    {
        /// <summary>
        /// Computed from PrivizoFormating on each access, so it always follows that library's current
        /// pattern.
        /// </summary>
        public string LinkCodeWordRegexPattern => PrivizoFormating.LineReplaceTargetPattern;

        public string[] CheckWords { get; } = new string[] { "☑", "■" };

        public string NotPrepaidWord { get; } = "なし";
        /// <summary>
        /// A regex alternation in which 有 also matches inside 有り, and する is the same text as
        /// PartialPaymentWord.
        /// </summary>
        public string PrepaidWord { get; } = "あり|有|有り|する";

        public string NotPartialPaymentWord { get; } = "しない";
        public string PartialPaymentWord { get; } = "する";

        public string ApplicableYearVersionWord { get; } = "適用年版";
        public string AdjustmentType { get; } = "調整区分";

        public string ApplicationType { get; } = "適用工種";

        public string IsTwoDaysAWeekCorrection { get; } = "週休２日補正区分";

        /// <summary>
        /// Lazily matches the text between full-width parentheses without including them: （概算）
        /// gives 概算.
        /// </summary>
        public string GaisanWord { get; } = "(?<=[（]).*?(?=[）])";

        public string ChokusetuKeihiZoneWord { get; } = "直接業務費計";
        public string SyokeihiKeihiZoneWord { get; } = "諸経費計";
        public string KyoutsukasetsuhiKei { get; } = "共通仮設費計";

        public string[] SkipWord { get; } = new string[] { "率分" };

        public string KaizenhiWord { get; } = "改善費|イメージアップ|イメ－ジアップ";

        public string TitleNumberCodeRegexPattern { get; } = "第|号";

        public string IsLowerClassificationWord { get; } = "AM";
        /// <summary>
        /// Same pattern as SummaryKanrikuRegexPattern. 管理区分 matches (管, 理, 区, 分), but 管区 does not,
        /// because .+ needs at least one character after 区.
        /// </summary>
        public string TitleHeaderExpenseKindAggregateRegexPattern { get; } = "^管.*区.+$";
        public string TitleGoukeikingakuInMeisaiWord { get; } = "合計";
        public string TitleTankaInMeisaiWord { get; } = "当り";


        public string IsSkipWord { get; } = "@";

        public string IsRealNumberInputWord { get; } = @"(?<=[【]).*?(?=[】])";

        public string MeisaiHoseiWordInSerialNumber { get; } = "：";
        public string HoseiSplitWord { get; } = @"\（.+?\）";
        public string CoefficientLinkWord { get; } = "※";

        /// <summary>
        /// 係数（1.02） yields 1.02; the h1 and h2 patterns work the same way after h1（ and h2（.
        /// </summary>
        public string LaborCostAdjustmentFactorWord1 { get; } = @"(?<=係数\（)(.+?)(?=\）)";

        public string LaborCostAdjustmentFactorWord2 { get; } = @"(?<=h1\（)(.+?)(?=\）)";

        public string LaborCostAdjustmentFactorWord3 { get; } = @"(?<=h2\（)(.+?)(?=\）)";

        public string SyozappiMarumeWord { get; } = "（まるめ）";
        public string SyozappiRituWord { get; } = "（率）";
        public string SyozappiRituMarumeWord { get; } = "（率＋まるめ）";
        /// <summary>
        /// Group 2 holds the inner text, so [1,2] gives 1,2, whose parts are separated by
        /// SyozappiSyuukeiSplitMark.
        /// </summary>
        public string SyozappiSyuukeiMark { get; } = @"(\[)(.+?)(\])";
        public string SyozappiGyouKakuteiMark { get; } = "Σ";
        public char SyozappiSyuukeiSplitMark { get; } = ',';
        public string SyozappiRituMark { get; } = "＊";
        public string SyozappiRituUnitMark { get; } = "％";

        public string TankaHoseiDivisionMark { get; } = "／";

        /// <summary>
        /// Unlike IsRealNumberInputWord, this match includes the 【 and 】 themselves.
        /// </summary>
        public string MemogyoWord { get; } = @"\【.+?\】";

        public string SummaryKanrikuRegexPattern { get; } = "^管.*区.+$";

        public string SummaryTankaHosei { get; } = "単価補正";
        public string SummaryCodeWordRegexPattern { get; } = @"\(.+?\)";
        public string JapaneseRegexPattern { get; } = "[亜-熙ぁ-んァ-ヶ]";
    }
}
