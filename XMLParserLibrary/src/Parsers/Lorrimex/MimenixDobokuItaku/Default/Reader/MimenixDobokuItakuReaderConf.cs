/*
 * Supplies fixed settings for reading the commissioned-work design XML: the words that must
 * appear, the expected page size, the text runs that mark each section's pages, and the x/y
 * positions that bound the cells and columns to read. Every value is a getter-only auto-property
 * set once at construction, so an instance never changes and can be shared. Members ending in _l,
 * _t, _r and _b are left, top, right and bottom positions in the page's coordinate units. A _t/_b
 * pair marks a vertical band, such as 130 to 240 for the overview sign.
 */
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Interfaces;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader
{
    /// <summary>
    /// Implements IMimenixDobokuItakuReaderConf, so a setting that callers read through the
    /// interface has to be declared there as well.
    /// </summary>
    internal class MimenixDobokuItakuReaderConf : IMimenixDobokuItakuReaderConf
    {
        public string[] NecessaryWords { get; } = new string[] { "委託", "概算"};

        /// <summary>
        /// The expected height is greater than the expected width, so the expected pages are
        /// portrait.
        /// </summary>
        public double ExpectedHeight { get; } = 841;
        public double ExpectedWidth { get; } = 595;

        public string OverViewPagesSignRun { get; } = "設計書";
        public int OverViewPagesSignLine_t { get; } = 130;
        public int OverViewPagesSignLine_b { get; } = 240;
        public string DesignMoneyPagesSignRun { get; } = "設計金額";
        public int DesignMoneyPagesSignLine_t { get; } = 475;
        public int DesignMoneyPagesSignLine_b { get; } = 505;

        public string[] ExpenseInformationPagesSignRuns { get; } = new string[] { "適用年版", "施工地域・工事場所区分", "適用工種", "調整区分" };

        public string ItakuhiSignRun { get; } = "委託費内訳表";
        /// <summary>
        /// The three breakdown-table signs share the band 49 to 84 and differ only in their text
        /// run, so the run alone tells these pages apart.
        /// </summary>
        public int ItakuhiSignLine_t { get; } = 49;
        public int ItakuhiSignLine_b { get; } = 84;

        public string ChokusetuSignRun { get; } = "直接業務費内訳表";
        public int ChokusetuSignLine_t { get; } = 49;
        public int ChokusetuSignLine_b { get; } = 84;

        public string ShokeihiSignRun { get; } = "諸経費内訳表";
        public int ShokeihiSignLine_t { get; } = 49;
        public int ShokeihiSignLine_b { get; } = 84;

        /// <summary>
        /// 数量, 単位, 単価 and 金額 also appear in GyoumunaiyouDocumentsSignRuns, so these four headings
        /// alone cannot tell the two kinds of page apart.
        /// </summary>
        public string[] PriceTablePagesSignRuns { get; } = new string[] { "名称", "単位", "数量", "単価", "金額", "摘要" };

        public string IndividualUnitPriceGridPageSignRun { get; } = "個別登録単価一覧表";
        public int IndividualUnitPriceGridPageSignLine_t { get; } = 62;
        public int IndividualUnitPriceGridPageSignLine_b { get; } = 79;

        public string ConditionListPageSignRun { get; } = "入力条件一覧表";
        public int ConditionListPageSignLine_t { get; } = 53;
        public int ConditionListPageSignLine_b { get; } = 79;

        public string ExpensesStatementPagesSignRun { get; } = "諸経費計算書";

        public string AdministrativeExpensesClassificationPagesSignRun { get; } = "管理費区分金額一覧";

        /// <summary>
        /// The year box ends at y 90, where the receipt-number box starts, so the two boxes are
        /// stacked with no gap between them.
        /// </summary>
        public int YearCell_l { get; } = 43;
        public int YearCell_t { get; } = 45;
        public int YearCell_r { get; } = 536;
        public int YearCell_b { get; } = 90;

        public int ReceiptNumberCell_l { get; } = 89;
        public int ReceiptNumberCell_t { get; } = 90;
        public int ReceiptNumberCell_r { get; } = 173;
        public int ReceiptNumberCell_b { get; } = 157;

        public string commissionerCellWord { get; } = "委託担当";

        public string SectionNameWord { get; } = "課名";
        public string ContactNameWord { get; } = "係名";
        public string StaffsWord { get; } = "担当者";

        public string TelephoneNumberWord { get; } = "電話";

        /// <summary>
        /// Holds the same text as OverViewPagesSignRun, as DesignMoneyWord does with
        /// DesignMoneyPagesSignRun; each is a separate property, so a wording change has to be made
        /// in both.
        /// </summary>
        public string DesignDocumentsCellWord { get; } = "設計書";

        public string ConstructionNameWord { get; } = "委託名";

        public string ConstructionSiteWord { get; } = "履行場所";

        public string PerformancePeriodWord { get; } = "期間";
        public string DeadlineWord { get; } = "期限";

        public int PerformancePeriodDetail_l { get; } = 110;

        public string ContractTypeWord { get; } = "契約区分";
        public int FixedApproximateSeparator_l { get; } = 210;
        public string OtherSpecialProvisionsWord { get; } = "その他特約事項";

        public string SiteExplanationWord { get; } = "現場説明";

        public string UnnecessarySiteExplanationWord { get; } = "不要";
        /// <summary>
        /// 要 is contained in 不要, so a plain substring test for NecessarySiteExplanationWord also
        /// matches text that holds UnnecessarySiteExplanationWord.
        /// </summary>
        public string NecessarySiteExplanationWord { get; } = "要";

        public string ConstructionSummaryWord { get; } = "委託概要";

        /// <summary>
        /// Hatyumoto1 spans y 788 to 819 and Hatyumoto2 spans 788 to 805, so the second band lies
        /// inside the first; only Hatyumoto1 has a right limit, at x 400.
        /// </summary>
        public int Hatyumoto1_r { get; } = 400;
        public int Hatyumoto1_t { get; } = 788;
        public int Hatyumoto1_b { get; } = 819;

        public int Hatyumoto2_t { get; } = 788;
        public int Hatyumoto2_b { get; } = 805;

        public string PrepaidWord { get; } = "前払い";
        public string PartialPaymentWord { get; } = "部分払い";
        /// <summary>
        /// 部分払い is a prefix of 部分払いの基準, so a substring test for PartialPaymentWord also matches the
        /// criteria label.
        /// </summary>
        public string PartialPaymentCriteriaWord { get; } = "部分払いの基準";
        public string[] GyoumunaiyouDocumentsSignRuns { get; } = new[] { "業務内容", "履行予定月", "数量", "単位", "単価", "金額" };
        public string DesignMoneyWord { get; } = "設計金額";
        public int DesignMoneyWord_l { get; } = 230;
        public string ConstructionPriceWord { get; } = "業務価格";
        public int ConstructionPriceWord_l { get; } = 310;
        public string ConsumptionTaxWord { get; } = "消費税";

        public double NotUseCodeFontSize { get; } = 9.999;
        public int DeadlineCode_b { get; } = 43;
        /// <summary>
        /// These are left-position windows for three kinds of title: 60 to 70, 44 to 52 and 42 to
        /// 50. The last two overlap, so a title starting at x 46 fits both the special and the
        /// plain price-table window.
        /// </summary>
        public int DetailStatementTitleP_l_Min { get; } = 60;
        public int DetailStatementTitleP_l_Max { get; } = 70;
        public int SpecialPriceTableTitleP_l_Min { get; } = 44;
        public int SpecialPriceTableTitleP_l_Max { get; } = 52;
        public int PriceTableTitleP_l_Min { get; } = 42;
        public int PriceTableTitleP_l_Max { get; } = 50;
        public int PriceTableTitleNameHeight { get; } = 15;
        public int PriceTableTitleHeight { get; } = 17;

        /// <summary>
        /// Title column limits rise from left to right: 143 &lt; 380 &lt; 440 &lt; 530.
        /// </summary>
        public int TitleCodeRun_r { get; } = 143;
        public int TitleNameRun_r { get; } = 380;
        public int TitleSanteisuRun_l { get; } = 440;
        public int TitleQuantityUnitRun_r { get; } = 530;

        public int TitleSummaryP_tMax { get; } = 15;
        public int TitleBranchNumberRun_r { get; } = 150;
        public int TitleApplicableYearVersionRun_l { get; } = 462;

        public int DetailStatementGridNameCellCode_l { get; } = 140;
        public int DetailStatementGridNameCellSerialNumberCode_distance { get; } = 5;
        public int DetailStatementGridNameCellSerialNumberCodeDistance_b { get; } = 12;
        /// <summary>
        /// The split key is a one-character string, while BranchNumbersSplitWord holds the same
        /// comma as a char.
        /// </summary>
        public string DetailStatementNameNewLine_ConditionKey { get; } = "[入力条件]・・・";
        public string DetailStatementNameNewLine_ConditionSplitKey { get; } = ",";

        public string DetailStatementCell_ConditionKey { get; } = "条件名称";
        public string DetailStatementCell_ConditionKey2 { get; } = "入力値";
        public string DetailStatementCell_ConditionKey3 { get; } = "条件値";
        public string DetailStatementCell_BranchNumberKey { get; } = "枝番";
        /// <summary>
        /// The condition columns sit at x 95 (left edge of the name), 276 (left edge of the input
        /// value) and 326 (right edge of the condition value).
        /// </summary>
        public int DetailStatementCellConditionName_l { get; } = 95;
        public int DetailStatementCellConditionInputValue_l { get; } = 276;
        public int DetailStatementCellConditionConditionValuee_r { get; } = 326;

        public char BranchNumbersSplitWord { get; } = ',';

        public string IndividualUnitPriceGridTitle_Code { get; } = "単価コード";
        public string IndividualUnitPriceGridTitle_InnerName { get; } = "名称";
        public string IndividualUnitPriceGridTitle_Unit { get; } = "単位";
        public string IndividualUnitPriceGridTitle_Year { get; } = "適用年版";
        public string IndividualUnitPriceGridTitle_Month { get; } = "単価年月";
        public string IndividualUnitPriceGridTitle_UnitPrice { get; } = "単価";
        public string IndividualUnitPriceGridTitle_Remarks { get; } = "備考";



    }
}
