/*
 * Supplies the fixed Japanese words, separators and rounding codes that the converter compares
 * with text read from design documents. Every member is a get-only auto-property set once by its
 * initializer, so no value can be reassigned after construction. Every instance holds the same
 * values, and there is no constructor logic or state shared between instances.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Converter
{
    internal class RentarixDobokuConverterConf
    {
        public string GannenWord { get; } = "元";

        public string ConstructionPeriodDaysWord { get; } = "間";

        public string ConstructionPeriodEndDayWord { get; } = "限り";

        public string ItakuWord { get; } = "委託";

        public string LinkWord { get; } = "内";

        public string YakanWord { get; } = "夜間";

        public string KyoutukasetuhiNoTaisyoutosinaiWord { get; } = "共通仮設費の対象としない";

        public string GoukeiWord { get; } = "合計";

        /// <summary>
        /// This is the half-width ASCII comma; a full-width comma (，) is a different character, so
        /// a string containing only that comma does not contain this key.
        /// </summary>
        public string ConditionSplitKey { get; } = ",";

        /// <summary>
        /// The initializer fixes the length at eight. Each instance builds its own array, and the
        /// getter returns that same array on every call rather than a copy.
        /// </summary>
        public string[] ExpenseAreaNameWords { get; } = new string[8]
        {
            "間接工事",
            "共通仮設",
            "純工事費",
            "一般管理費等",
            "工事原価",
            "工事価格",
            "消費税",
            "工事費計"
        };

        public string TwoDaysAWeekCorrectionTitleWord { get; } = "週休2日補正";

        /// <summary>
        /// The four achievement-rate words are separate properties numbered 1 to 4 rather than an
        /// array, so a caller must name each one, and a fifth value would need a new property.
        /// </summary>
        public string AchievementRateOfTwoDaysAWeek1 { get; } = "4週8休以上";

        public string AchievementRateOfTwoDaysAWeek2 { get; } = "4週7休以上8休未満";

        public string AchievementRateOfTwoDaysAWeek3 { get; } = "4週6休以上7休未満";

        public string AchievementRateOfTwoDaysAWeek4 { get; } = "補正なし";

        public string GyoumuitakuryoWord { get; } = "業務委託料";

        public string Scrapsyobunhi { get; } = "スクラップ処分費";

        public string ApplicationTypeTitleWord { get; } = "主たる工種";

        public string OptionInputWord { get; } = "オプション入力";

        public string TitleNumberCodeWord1 { get; } = "単価表";

        public string TitleNumberCodeWord2 { get; } = "内訳書";

        public string SurveyQuantityWord { get; } = "単位数量";

        public string ApplicableYearWord { get; } = "歩";

        public string HoseiWord { get; } = "労調係数";

        public string UnitPriceCorrectionWord { get; } = "単価補正";

        /// <summary>
        /// These three suffixes and the two symbols below use full-width parentheses, plus, equals
        /// and percent characters; the half-width forms are different characters, so comparisons
        /// using these values treat them as unequal.
        /// </summary>
        public string SyozappiMarumeWord { get; } = "（まるめ）";

        public string SyozappiRituWord { get; } = "（率）";

        public string SyozappiRituMarumeWord { get; } = "（率＋まるめ）";

        public string SyozappiRituStartWord { get; } = "＝";

        public string SyozappiRituEndWord { get; } = "％";

        public string TankaHoseiRoundSettingWordC3 { get; } = "C3";

        public string TankaHoseiRoundSettingWordC4 { get; } = "C4";

        public string TankaHoseiRoundSettingWordU3 { get; } = "U3";

        public string TankaHoseiRoundSettingWordU4 { get; } = "U4";

        public string TankaHoseiRoundSettingWordP3 { get; } = "P3";

        public string TankaHoseiRoundSettingWordP4 { get; } = "P4";

        public string TankaHoseiRoundSettingWordFC0 { get; } = "FC0";

        public string TankaHoseiRoundSettingWordFC1 { get; } = "FC1";

        public string TankaHoseiRoundSettingWordFC2 { get; } = "FC2";

        public string TankaHoseiRoundSettingWordFC3 { get; } = "FC3";

        public string TankaHoseiRoundSettingWordFU0 { get; } = "FU0";

        public string TankaHoseiRoundSettingWordFU1 { get; } = "FU1";

        public string TankaHoseiRoundSettingWordFU2 { get; } = "FU2";

        public string TankaHoseiRoundSettingWordFU3 { get; } = "FU3";

        public string TankaHoseiRoundSettingWordFP0 { get; } = "FP0";

        public string TankaHoseiRoundSettingWordFP1 { get; } = "FP1";

        public string TankaHoseiRoundSettingWordFP2 { get; } = "FP2";

        public string TankaHoseiRoundSettingWordFP3 { get; } = "FP3";

        public string TankaHoseiRoundSettingWordIC2 { get; } = "IC2";

        public string TankaHoseiRoundSettingWordIC3 { get; } = "IC3";

        public string TankaHoseiRoundSettingWordIC4 { get; } = "IC4";

        public string TankaHoseiRoundSettingWordIU2 { get; } = "IU2";

        public string TankaHoseiRoundSettingWordIU3 { get; } = "IU3";

        public string TankaHoseiRoundSettingWordIU4 { get; } = "IU4";

        public string TankaHoseiRoundSettingWordIP2 { get; } = "IP2";

        public string TankaHoseiRoundSettingWordIP3 { get; } = "IP3";

        public string TankaHoseiRoundSettingWordIP4 { get; } = "IP4";
    }
}
