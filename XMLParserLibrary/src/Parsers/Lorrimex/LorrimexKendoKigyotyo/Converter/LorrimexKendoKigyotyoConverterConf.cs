/*
 * Supplies the fixed words and regular expression patterns that a converter compares against
 * estimate document text. They cover work type and correction titles, period wording, resource
 * categories, expense area names, surcharge markers and title numbering. Every value is a get-only
 * property with an initializer, so each instance exposes the same text and nothing is read from
 * outside.
 */
using System;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Converter
{
    class LorrimexKendoKigyotyoConverterConf
    {
        public string ApplicationTypeTitleWord { get; } = "主たる工種";
        public string TwoDaysAWeekCorrectionTitleWord { get; } = "週休割増補正";
        public string TwoDaysAWeekCorrectionConditionWord { get; } = "しない";
        public string ConstructionPeriodDaysWord { get; } = "日間";
        public string ConstructionPeriodEndWord { get; } = "日まで";
        /// <summary>
        /// Anchored with ^, so it matches only at the start of the text; the dot accepts any one
        /// character between the two words.
        /// </summary>
        public string AttachmentPaperWordConditionWordPattern { get; } = @"^別紙.参照";
        public string MainAreaWord { get; } = "親";
        public string OtherStandardInformationWord { get; } = "その他基準";
        public string ResourceCategoryWord1 { get; } = "処分費";
        public string ResourceCategoryWord2 { get; } = "機器費等";
        public string ResourceCategoryWord3 { get; } = "資材単価";
        public string ResourceCategoryWord4 { get; } = "損料";
        public string ResourceCategoryWord5 { get; } = "各種料金等";
        public string ResourceCategoryWord6 { get; } = "市場材料";
        public string ResourceCategoryWord7 { get; } = "労務費";
        public string ResourceCategoryWord8 { get; } = "支給品";
        public string[] ExpenseAreaNameWords { get; } = new string[] {
            "運搬費",
            "準備費",
            "事業損失防止施設費",
            "安全費",
            "役務費",
            "技術管理費",
            "営繕費",
            "派遣費",
            "宿泊費",
            "共通仮設費",
            "純工事費",
            "現場管理費",
            "工事原価",
            "一般管理費",
            "工事価格",
            "消費税",
            "請負工事費"
        };
        public string[] ExpenseAreaSummariesWords { get; } = new string[] {
            "円止め"
        };
        public string ExpenseAreaSummariesStackWord { get; } = "内訳";
        public string DirectConstructionPriceWord { get; } = "直接工事費";
        public string TreeDocumentSummaryPrefixWord { get; } = "内訳書";
        public string DirectProductionCostsWord { get; } = "直接製作費";
        public string KanzaihiWord { get; } = "管材費";
        public string GridContentsTotalPriceWord { get; } = "計";
        public string GridContentsStandardUnitPriceWord { get; } = "標準単価";
        public string TitleStackKindWord1 { get; } = "内訳";
        public string TitleStackKindWord2 { get; } = "一位";
        public string ConditionsTitleWord { get; } = "形状寸法：";
        public string IgnoreConditionsTitleWord { get; } = "形状寸法：";
        /// <summary>
        /// A half-width comma char, unlike the full-width symbols used for the Shozappi markers.
        /// </summary>
        public char ConditionsSplitWord { get; } = ',';
        public string ShozappiNameWord1 { get; } = "諸雑費";
        public string ShozappiSummaryWord2 { get; } = "Σ";
        public string ShozappiMultiplicationWord { get; } = "＊";
        public string ShozappiUnitPercentWord { get; } = "％";
        public string ShozappiRitsuMarumeWord { get; } = "率＋まるめ";
        public string ShozappiRitsuWord { get; } = "率";
        public string ShozappiMarumeWord { get; } = "まるめ";
        public string RituSentakuSummaryWord { get; } = "所定の率";
        /// <summary>
        /// Regular expression with three groups: groups 1 and 3 capture the square brackets, while
        /// group 2 lazily captures the text between them, so "[a][b]" yields two separate matches
        /// rather than one spanning both.
        /// </summary>
        public string SyozappiSyuukeiMark { get; } = @"(\[)(.+?)(\])";
        public char SyozappiSyuukeiSplitMark { get; } = ',';
        public string YakanHoseiWord { get; } = "夜間";
        public string SeiyakuHoseiWord { get; } = "制約";
        /// <summary>
        /// Lazy match of at least one character between the two words, so text holding two such
        /// titles matches each one separately; the prefix and suffix words below are plain
        /// literals, not patterns.
        /// </summary>
        public string TitleNumberCodeWord { get; } = "第.+?表";
        public string TitleNumberCodePrefixWord { get; } = "第";
        public string TitleNumberCodeSuffixWord { get; } = "号";
    }
}
