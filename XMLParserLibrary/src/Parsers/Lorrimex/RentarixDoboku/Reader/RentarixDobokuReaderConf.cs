/*
 * Holds the fixed coordinates and label words used to find fields on the converted cost-estimate
 * pages. RentarixDobokuTitleReader takes the first-page field rectangles from the _l/_t/_r/_b
 * values here. It also matches rows of the design-amount page against the *Word strings. Every
 * value is get-only and set by its initializer, so each instance describes the same layout.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Reader
{
    /// <summary>
    /// A null instance passed to RentarixDobokuTitleReader makes its constructor return early and
    /// leaves both of its documents unset.
    /// </summary>
    internal class RentarixDobokuReaderConf
    {
        /// <summary>
        /// The second height/width pair is the first pair swapped: 595 by 842 against 842 by 595.
        /// The two expected layouts therefore differ only in which side is longer.
        /// </summary>
        public double ExpectedHeight1 { get; } = 595;
        public double ExpectedWidth1 { get; } = 842;
        public double ExpectedHeight2 { get; } = 842;
        public double ExpectedWidth2 { get; } = 595;

        /// <summary>
        /// 内訳表、代当初、代増減、代変更が
        /// のページに入っている単語
        /// </summary>
        public string TreePagesSignRun { get; } = "設計内訳書";
        /// <summary>
        /// 内訳表、代当初、代増減、代変更が
        /// のページに入っている単語の頭の位置
        /// </summary>
        public int TreePagesSignLine_t { get; } = 60;
        /// <summary>
        /// 内訳表、代当初、代増減、代変更が
        /// のページに入っている単語のお尻の位置
        /// </summary>
        public int TreePagesSignLine_b { get; } = 90;

        /// <summary>
        /// 当り内訳書の単語
        /// </summary>
        public string[] PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPagesSignRuns { get; } = new[]
        {
            "当り内訳書",
            "登録単価",
            "管理費区分等一覧",
            "積算入力データリスト",
        };

        /// <summary>
        /// These form a top/bottom pair for the page-kind words listed above. The band runs from 55
        /// to 90, five units higher at the top than the 60 to 90 band set for TreePagesSignRun.
        /// </summary>
        public int PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPageSign_t { get; } = 55;
        public int PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPageSign_b { get; } = 90;

        /// <summary>
        /// 業務年度
        /// </summary>

        public int BusinessYear_t { get; } = 200;
        /// <summary>
        /// First-page bands are chained. The reader uses BusinessYear_b as the top of the
        /// design-date band and DesignDate_b as the top of the business-type band, and so on down
        /// the page. Changing one bottom also moves the next field's top.
        /// </summary>
        public int BusinessYear_b { get; } = 230;

        /// <summary>
        /// This band has no _t value of its own. The reader takes BusinessYear_b (230) as its top,
        /// giving a design-date band from 230 to 270.
        /// </summary>
        public int DesignDate_b { get; } = 270;

        /// <summary>
        /// 業務種別
        /// </summary>
        public int BusinessType_b { get; } = 300;

        /// <summary>
        /// 工種
        /// </summary>

        public int ExpenditureItemLevel01_l { get; } = 150;
        /// <summary>
        /// ExpenditureItemLevel01_l (150) is also the left edge of every first-page band except
        /// Hatyumoto. The four level columns share this top of 335 and use ConstructionPlace_t
        /// (370) as their bottom.
        /// </summary>
        public int ExpenditureItemLevel01_t { get; } = 335;
        /// <summary>
        /// The reader starts each next column one unit right of the previous right edge. The level
        /// row is therefore split into 150 to 305, 306 to 460, 461 to 610, and 611 onward.
        /// </summary>
        public int ExpenditureItemLevel01_r { get; } = 305;
        public int ExpenditureItemLevel02_r { get; } = 460;
        public int ExpenditureItemLevel03_r { get; } = 610;

        /// <summary>
        /// 工事場所
        /// </summary>

        public int ConstructionPlace_t { get; } = 370;
        /// <summary>
        /// Construction place spans 370 to 425. The band between BusinessType_b (300) and
        /// ExpenditureItemLevel01_t (335) is not read by the title reader.
        /// </summary>
        public int ConstructionPlace_b { get; } = 425;

        /// <summary>
        /// 工事場所詳細
        /// </summary>
        public int ConstructionPlaceDetail_b { get; } = 460;

        /// <summary>
        /// 表紙工事名
        /// </summary>
        public int TitlePageConstructionName_b { get; } = 505;

        /// <summary>
        /// 実施期間
        /// </summary>
        public int PerformancePeriod_b { get; } = 525;

        /// <summary>
        /// 発注元
        /// </summary>
        public int Hatyumoto_b { get; } = 567;

        /// <summary>
        /// 設計額
        /// </summary>
        public int DesignMoneyTitleColumn_l { get; } = 35;
        /// <summary>
        /// On the design-amount page, only runs between x 35 and 110 are grouped into label rows.
        /// Each row's text is then read from x 110 rightward.
        /// </summary>
        public int DesignMoneyTitleColumn_r { get; } = 110;
        /// <summary>
        /// For two-part rows, the reader reads label text from 110 up to 430 and the value from 550
        /// rightward. Runs between 430 and 550 fall inside neither rectangle.
        /// </summary>
        public int DesignMoneyTitleSecondColumn_l { get; } = 430;
        public int DesignMoneyTitleSecondColumn_r { get; } = 550;
        /// <summary>
        /// Row labels are matched with Contains against the joined text of a row. A row whose text
        /// includes one of these words as part of a longer phrase still matches.
        /// </summary>
        public string DesignMoneyWord { get; } = "設計額";

        /// <summary>
        /// 工事概要
        /// </summary>
        public string ConstructionDescriptionWord { get; } = "工事概要";

        /// <summary>
        /// 設計説明
        /// </summary>
        public string ConstructionReasonWord { get; } = "設計説明";

        /// <summary>
        /// 事務所名
        /// </summary>
        public string SectionNameWord { get; } = "事務所名";

        /// <summary>
        /// 工事番号
        /// </summary>
        public string ConstructionCodeWord { get; } = "工事番号";

        /// <summary>
        /// 変更回数
        /// </summary>
        public string NumberOfChangesWord { get; } = "変更回数";

        /// <summary>
        /// 適用工種
        /// </summary>
        public string ApplicationTypeWord { get; } = "主工種";

        /// <summary>
        /// 前払金支出
        /// </summary>
        public string PrepaidWord { get; } = "前払金支出";

        /// <summary>
        /// 当初官積算額及び当初請負額
        /// </summary>
        public string InitialGovernmentEstimatedAmountWord { get; } = "当初官積算額";
        /// <summary>
        /// For the two initial amounts, the reader only reads the 110 to 430 label band. No
        /// separate value column is taken for them.
        /// </summary>
        public string InitialContractAmountWord { get; } = "当初請負額";

        /// <summary>
        /// 工事名列のタイトルの縦幅
        /// </summary>
        public double ConstructionNameColumnTitleHeight { get; } = 35;

        /// <summary>
        /// 工期対照領域のWordに対する正規表現 Pattern
        /// </summary>
        public string KeihitaisyouryouikiWordRegexPattern { get; } = "(?<=[（]).*?(?=[）])";
        public string SekoukasyobetuWord { get; } = "施工箇所が点在する";

        /// <summary>
        /// タイトルWordと工種Levelの原点移動量
        /// </summary>
        public double TitleWordDistance { get; } = 40;

        /// <summary>
        /// 当り内訳書のタイトルの単語
        /// </summary>
        public string PriceTableTitleWord { get; } = "当り内訳書";
        /// <summary>
        /// 当り内訳書のメイングリッドのLの位置
        /// </summary>
        public double MainGridLPosition { get; } = 30;

        /// <summary>
        /// 掛体付近に出現する単語
        /// 「単価使用年月」
        /// 「歩掛適用年月」
        /// 「労務調整係数」
        /// </summary>
        public string TitleUnitPriceUsedDateWord { get; } = "単価使用年月";
        public string TitleYardstickApplicationDateWord { get; } = "歩掛適用年月";
        public string TitleLaborAdjustmentCoefficientWord { get; } = "労務調整係数";

        /// <summary>
        /// 管理費区分等一覧のタイトル
        /// </summary>
        public string ExpenseKindAggregatesTitleWord { get; } = "管理費区分等一覧";

        /// <summary>
        /// 登録単価のタイトルと左側に移動するCountとサブタイトルの単語
        /// </summary>
        public string IndividualUnitPricesTitleWord { get; } = "登録単価";
        /// <summary>
        /// 単位 and 単価 here repeat ColumnTitleQuantityUnitWord and ColumnTitleUnitPriceWord further
        /// down.
        /// </summary>
        public string IndividualUnitPriceCodeWord { get; } = "コード";
        public string IndividualUnitPriceNameWord { get; } = "名称";
        public string IndividualUnitPriceStandardNameWord { get; } = "規格";
        public string IndividualUnitPriceQuantityUnitWord { get; } = "単位";
        public string IndividualUnitPriceUnitPriceWord { get; } = "単価";
        public string IndividualUnitPriceYearWord { get; } = "年度";
        public string IndividualUnitPriceMonthWord { get; } = "月";
        public string IndividualUnitPriceSummariesWord { get; } = "備考";

        /// <summary>
        /// 積算入力データリストのタイトル
        /// </summary>
        public string DataListsTitleWord { get; } = "積算入力データリスト";

        /// <summary>
        /// 単位タイトルのWord
        /// </summary>
        public string ColumnTitleQuantityUnitWord { get; } = "単位";

        /// <summary>
        /// 単価タイトルのWord
        /// </summary>
        public string ColumnTitleUnitPriceWord { get; } = "単価";

        /// <summary>
        /// 設定条件の
        /// </summary>
        public double StartNamePositionDistance { get; } = 6;
        /// <summary>
        /// レベルWord
        /// </summary>
        public string LevelWord { get; } = "＊";

        /// <summary>
        /// 設定条件の開始X座標
        /// </summary>
        public double StartConditions_l { get; } = 100;

        /// <summary>
        /// 諸雑費
        /// </summary>
        public string SundryExpenseWord { get; } = "諸雑費";
        public string SundryExpenseTargetWord { get; } = "対象";
        /// <summary>
        /// This title begins with IndividualUnitPricesTitleWord (登録単価). A Contains test on the
        /// shorter word is therefore also true for this title.
        /// </summary>
        public string DataListIndividualUnitPricesTitleWord { get; } = "登録単価情報";
    }
}
