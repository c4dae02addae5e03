/*
 * Collects the fixed marker words and regular-expression patterns used to recognise parts of the
 * document, as read-only properties with no behaviour of their own. Some are literal words meant
 * for Contains or equality, while others are Regex patterns, so each must be used in the matching
 * way. Values such as KeihiZoneWords and the Summary patterns have the shapes the utility methods'
 * parameters expect.
 */
using Privizo.Common.Format;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Converter
{
    internal class MimenixDobokuConverterConf
    {
        /// <summary>
        /// Unlike the other members, this value is read from the shared formatting class on every
        /// access rather than fixed here.
        /// </summary>
        public string LinkCodeWordRegexPattern { get => PrivizoFormating.LineReplaceTargetPattern; }
        public string ApplicableYearVersionWord { get; } = "適用年版";
        public string AdjustmentType { get; } = "調整区分";
        public string ApplicationType { get; } = "適用工種";
        public string IsTwoDaysAWeekCorrection { get; } = "週休２日補正区分";
        public string GassanJudgmentWord { get; } = "施工箇所点在";
        public string[] NotKeihiryouikiRuns { get; } = new string[] { "工場製作" };
        public string IsParentWord { get; } = "○";
        public string ConstructionSiteTitleWord { get; } = "施工地域区分";
        public string OnSiteEnvironmentImprovementCostsTitleWord { get; } = "現場環境改善費計上区分";
        /// <summary>
        /// The lookbehind and lookahead keep only the text inside the first pair of brackets, half-
        /// or full-width, without the brackets themselves. The lazy .*? stops at the first closing
        /// bracket.
        /// </summary>
        public string ExpenseAreaNameAliasWord { get; } = "(?<=[(（]).*?(?=[)）])";
        public string KaizenhiWord { get; } = "改善費|イメージアップ|イメ－ジアップ";
        /// <summary>
        /// Each entry is matched as a substring of a row name, so any name containing one of these
        /// words starts an expense-section span, whatever the order of the entries.
        /// </summary>
        public string[] KeihiZoneWords { get; } = new string[]
        {
            "直接工事費計",
            "共通仮設費計",
            "純工事費",
            "工事原価",
            "工事価格",
            "消費税",
            "工事費計",
        };
        public string KyoutsukasetsuhiKei { get; } = "共通仮設費計";
        public string KyoutsukasetsuhiKei_StackAreaName { get; } = "共通仮設費積上";
        public string[] SkipWord { get; } = new string[] { "率分" };
        public string NameOrSummaryExpenseAreaNameAliasWord { get; } = "(?<=箇所)(.*)";
        public string TitleNumberCodeRegexPattern { get; } = "第|号";
        public string IsLowerClassificationWord { get; } = "AM";
        /// <summary>
        /// This is the same pattern as SummaryKanrikuRegexPattern. It is anchored at both ends, so
        /// the whole string must start with the first character and later hold the second character
        /// followed by at least one more.
        /// </summary>
        public string TitleHeaderExpenseKindAggregateRegexPattern { get; } = "^管.*区.+$";
        public string TitleNameExpenseAreaNameAliasWord { get; } = "(?<=\\（箇所)(.+?)(?=\\）)";
        public string TitleGoukeikingakuInMeisaiWord { get; } = "合計";
        public string TitleTankaInMeisaiWord { get; } = "当り";
        public string IsSkipWord { get; } = "@";
        public string IsRealNumberInputWord { get; } = "(?<=[【]).*?(?=[】])";
        public string MeisaiHoseiWordInSerialNumber { get; } = "：";
        public string HoseiSplitWord { get; } = "\\（.+?\\）";
        public string CoefficientLinkWord { get; } = "※";
        public string LaborCostAdjustmentFactorWord1 { get; } = "(?<=係数\\（)(.+?)(?=\\）)";
        public string LaborCostAdjustmentFactorWord2 { get; } = "(?<=h1\\（)(.+?)(?=\\）)";
        public string LaborCostAdjustmentFactorWord3 { get; } = "(?<=h2\\（)(.+?)(?=\\）)";
        public string SyozappiMarumeWord { get; } = "（まるめ）";
        public string SyozappiRituWord { get; } = "（率）";
        public string SyozappiRituMarumeWord { get; } = "（率＋まるめ）";
        /// <summary>
        /// The three capture groups matter: Regex.Split returns captured text alongside the pieces,
        /// which is how the numbers inside brackets such as [0,3,4] reach the caller.
        /// </summary>
        public string SyozappiSyuukeiMark { get; } = "(\\[)(.+?)(\\])";
        public string SyozappiGyouKakuteiMark { get; } = "Σ";
        /// <summary>
        /// This is a char rather than a string because it is passed to string.Split on the bracket
        /// contents.
        /// </summary>
        public char SyozappiSyuukeiSplitMark { get; } = ',';
        public string SyozappiRituMark { get; } = "＊";
        public string SyozappiRituUnitMark { get; } = "％";
        public string TankaHoseiDivisionMark { get; } = "／";
        public string MemogyoWord { get; } = "\\【.+?\\】|\\＜.+?\\＞|小計";
        public string SummaryKanrikuRegexPattern { get; } = "^管.*区.+$";
        public string SummaryTankaHosei { get; } = "単価補正";
        /// <summary>
        /// Matches half-width parentheses only.
        /// </summary>
        public string SummaryCodeWordRegexPattern { get; } = "\\(.+?\\)";
        /// <summary>
        /// The ranges cover kanji, hiragana and katakana; a parenthesised token containing any of
        /// them is treated as text, not as a code word.
        /// </summary>
        public string JapaneseRegexPattern { get; } = "[亜-熙ぁ-んァ-ヶ]";
    }
}
