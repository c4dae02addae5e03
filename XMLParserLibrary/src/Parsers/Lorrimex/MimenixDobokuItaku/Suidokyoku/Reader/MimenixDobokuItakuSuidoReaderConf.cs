/*
 * Fixed settings for reading this document kind: the expected page size, the words and vertical
 * bands that mark each page type, the boxes and keywords the overview reader uses to pick fields,
 * and the heading positions and keys for detail and price tables. Every property is get-only with
 * an initializer, so all instances carry the same constants, and readers can reach them through
 * IMimenixDobokuItakuReaderConf. Coordinates share one space with the run attributes l, t, r and
 * b. Each pair has t smaller than b, so values grow down the page.
 */
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Interfaces;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Reader
{
    internal class MimenixDobokuItakuSuidoReaderConf : IMimenixDobokuItakuReaderConf
    {
        #region プロパティ
        /// <summary>
        /// 神奈川県横浜市土木委託料積算システムのXML帳票の中に必ず含まれる文字プロパティです。
        /// </summary>
        public string[] NecessaryWords { get; } = new string[] { "委託", "概算" };

        /// <summary>
        /// 神奈川県横浜市土木委託料積算システムの用紙高さプロパティです。
        /// </summary>
        public double ExpectedHeight { get; } = 841;

        /// <summary>
        /// 神奈川県横浜市土木委託料積算システムの用紙幅プロパティです。
        /// </summary>
        public double ExpectedWidth { get; } = 595;

        /// <summary>
        /// 総括表ページ目印RunプロパティとLineプロパティ
        /// </summary>
        public string OverViewPagesSignRun { get; } = "設計書";
        /// <summary>
        /// The vertical band from 120 to 240 where the overview sign run is expected. That sign
        /// text equals DesignDocumentsCellWord, which the overview reader uses to find the label
        /// cell.
        /// </summary>
        public int OverViewPagesSignLine_t { get; } = 120;
        public int OverViewPagesSignLine_b { get; } = 240;

        /// <summary>
        /// 委託代金額ページ目印RunプロパティとLineプロパティ
        /// </summary>
        public string DesignMoneyPagesSignRun { get; } = "委託代金額";
        /// <summary>
        /// The vertical band from 430 to 650, 220 units tall, for the design-money sign. That sign
        /// text equals DesignMoneyWord.
        /// </summary>
        public int DesignMoneyPagesSignLine_t { get; } = 430;
        public int DesignMoneyPagesSignLine_b { get; } = 650;

        /// <summary>
        /// 諸経費計算書ページ目印Runプロパティ.
        /// </summary>
        public string[] ExpenseInformationPagesSignRuns { get; } = new string[] { "適用年版", "施工地域・工事場所区分", "適用工種", "調整区分" };

        /// <summary>
        /// 委託費内訳ページ目印RunプロパティとLineプロパティ
        /// </summary>
        public string[] HoniItakuhiSignRuns { get; } = new string[] { "本委託内訳書", "本工事内訳書", "委託費内訳", "本作業内訳書" };
        /// <summary>
        /// A band from 30 to 68 in which any one of the four HoniItakuhiSignRuns words marks a
        /// breakdown page.
        /// </summary>
        public int ItakuhiSignLine_t { get; } = 30;
        public int ItakuhiSignLine_b { get; } = 68;

        /// <summary>
        /// 明細書ページ目印Runプロパティ.
        /// </summary>
        public string[] PriceTablePagesSignRuns { get; } = new string[] { "名称", "単位", "数量", "単価", "金額", "摘要" };

        /// <summary>
        /// 個別登録単価一覧表ページ目印RunプロパティとLineプロパティ
        /// </summary>
        public string IndividualUnitPriceGridPageSignRun { get; } = "個別登録単価一覧表";
        /// <summary>
        /// A 17-unit band from 62 to 79 for the unit-price-list title.
        /// </summary>
        public int IndividualUnitPriceGridPageSignLine_t { get; } = 62;
        public int IndividualUnitPriceGridPageSignLine_b { get; } = 79;

        /// <summary>
        /// 入力条件一覧表ページ目印RunプロパティとLineプロパティ
        /// </summary>
        public string ConditionListPageSignRun { get; } = "入力条件一覧表";
        /// <summary>
        /// A band from 53 to 79 for the condition-list title. It shares its bottom of 79 with the
        /// unit-price-list band, so both titles sit on the same baseline region.
        /// </summary>
        public int ConditionListPageSignLine_t { get; } = 53;
        public int ConditionListPageSignLine_b { get; } = 79;

        /// <summary>
        /// 諸経費計算書ページ目印Runプロパティ
        /// </summary>
        public string ExpensesStatementPagesSignRun { get; } = "諸経費計算書";

        /// <summary>
        /// 管理費区分金額一覧ページ目印Runプロパティ
        /// </summary>
        public string AdministrativeExpensesClassificationPagesSignRun { get; } = "管理費区分金額一覧";

        /// <summary>
        ///年度の座標プロパティです。
        /// </summary>
        public int YearCell_l { get; } = 43;
        /// <summary>
        /// The year box spans 43 to 536 across and 45 to 90 down, which is 493 by 45 units.
        /// </summary>
        public int YearCell_t { get; } = 45;
        public int YearCell_r { get; } = 536;
        public int YearCell_b { get; } = 90;

        /// <summary>
        /// 受注案件番号の座標プロパティです。
        /// </summary>
        public int ReceiptNumberCell_l { get; } = 89;
        /// <summary>
        /// The receipt-number box spans 89 to 173 across and 90 to 157 down. Its top of 90 equals
        /// the year box's bottom, so the two boxes stack without overlapping.
        /// </summary>
        public int ReceiptNumberCell_t { get; } = 90;
        public int ReceiptNumberCell_r { get; } = 173;
        public int ReceiptNumberCell_b { get; } = 157;

        /// <summary>
        /// 委託担当キーワードプロパティです。
        /// </summary>
        public string commissionerCellWord { get; } = "委託担当";

        /// <summary>
        /// 設計書キーワードプロパティです。
        /// </summary>
        public string DesignDocumentsCellWord { get; } = "設計書";

        /// <summary>
        /// 担当キーワードプロパティ。
        /// </summary>
        public string StaffsWord { get; } = "担当者";

        /// <summary>
        /// 電話キーワードプロパティです。
        /// </summary>
        public string TelephoneNumberWord { get; } = "電話";

        /// <summary>
        /// 受注案件名キーワードプロパティです。
        /// </summary>
        public string ConstructionNameWord { get; } = "委託名";

        /// <summary>
        /// 工事場所キーワードプロパティです。
        /// </summary>
        public string ConstructionSiteWord { get; } = "履行場所";

        /// <summary>
        /// 工期キーワードプロパティです。
        /// </summary>
        public string PerformancePeriodWord { get; } = "期間";

        /// <summary>
        /// 工期キーワードプロパティです。
        /// </summary>
        public string DeadlineWord { get; } = "期限";

        /// <summary>
        /// 工期内容の座標プロパティです。
        /// </summary>
        public int PerformancePeriodDetail_l { get; } = 110;

        /// <summary>
        /// 契約区分キーワードプロパティです。
        /// </summary>
        public string ContractTypeWord { get; } = "契約区分";

        /// <summary>
        /// 確定キーワードプロパティです。
        /// </summary>
        public string FixedContractWord { get; } = "確定";

        /// <summary>
        /// 概算キーワードプロパティです。
        /// </summary>
        public string ApproximateContractWord { get; } = "概算";

        /// <summary>
        /// その他キーワードプロパティです。
        /// </summary>
        public string OtherSpecialProvisionsWord { get; } = "その他特約事項";

        /// <summary>
        /// 現場説明キーワードプロパティです。
        /// </summary>
        public string SiteExplanationWord { get; } = "現場説明";

        /// <summary>
        /// 不要キーワードプロパティです。
        /// </summary>
        public string UnnecessarySiteExplanationWord { get; } = "不要";

        /// <summary>
        /// 要キーワードプロパティです。
        /// </summary>
        public string NecessarySiteExplanationWord { get; } = "要";

        /// <summary>
        /// 概要キーワードプロパティです。
        /// </summary>
        public string ConstructionSummaryWord { get; } = "委託概要";

        /// <summary>
        /// 発注元Run.
        /// </summary>

        public int Hatyumoto1_t { get; } = 788;
        /// <summary>
        /// The reader keeps a run only when t ≥ Hatyumoto1_t and b ≤ 805, so a run must lie wholly
        /// inside this 17-unit band. A run with t 786 is dropped even if most of it lies inside.
        /// The band ends 36 units above ExpectedHeight 841.
        /// </summary>
        public int Hatyumoto1_b { get; } = 805;

        /// <summary>
        /// 部分払キーワードプロパティです。
        /// </summary>

        public string PartialPaymentWord { get; } = "部分払";

        /// <summary>
        /// 部分払の基準キーワードプロパティです。
        /// </summary>

        public string PartialPaymentCriteriaWord { get; } = "部分払の基準";

        /// <summary>
        /// 業務分類キーワードプロパティです。
        /// </summary>
        public string[] GyoumunaiyouDocumentsSignRuns { get; } = new string[] { "業務内容", "履行予定月", "数量", "単位", "単価", "金額" };

        /// <summary>
        /// 明細書、設計金額一覧ページプロパティです。
        /// </summary>
        public string DesignMoneyWord { get; } = "委託代金額";
        /// <summary>
        /// Labels for the subtotal and the tax, looked for on the design-money page alongside
        /// DesignMoneyWord.
        /// </summary>
        public string ConstructionPriceWord { get; } = "内訳業務価格";
        public string ConsumptionTaxWord { get; } = "消費税及び地方消費税相当額";

        /// <summary>
        /// コード非表示時のフォントサイズプロパティです。
        /// </summary>
        public double NotUseCodeFontSize { get; } = 9.999;

        /// <summary>
        /// 締切日のy座標
        /// </summary>
        public int DeadlineCode_b { get; } = 43;

        /// <summary>
        /// 明細表の見出し座標。
        /// </summary>
        public int DetailStatementTitleP_l_Min { get; } = 60;
        /// <summary>
        /// Left-edge range for detail-statement headings: a heading run with l from 60 to 69.
        /// </summary>
        public int DetailStatementTitleP_l_Max { get; } = 69;

        /// <summary>
        /// 特別単価表の見出し座標。
        /// </summary>
        public int SpecialPriceTableTitleP_l_Min { get; } = 44;
        /// <summary>
        /// The special-price range of 44 to 52 overlaps the price-table range of 42 to 50 from 44
        /// to 50. A heading at l 46 fits both ranges.
        /// </summary>
        public int SpecialPriceTableTitleP_l_Max { get; } = 52;

        /// <summary>
        /// 物価資料や特別単価表の見出し座標。
        /// </summary>
        public int PriceTableTitleP_l_Min { get; } = 42;
        public int PriceTableTitleP_l_Max { get; } = 50;
        /// <summary>
        /// The name row and the whole heading are 15 and 17 units tall.
        /// </summary>
        public int PriceTableTitleNameHeight { get; } = 15;
        public int PriceTableTitleHeight { get; } = 17;

        /// <summary>
        /// 物価資料や特別単価表の見出し項目おおよその大きさプロパティ
        /// </summary>
        public int TitleCodeRun_r { get; } = 143;
        /// <summary>
        /// TitleSanteisuRun_l at 440 lies between TitleNameRun_r at 380 and TitleQuantityUnitRun_r
        /// at 530, so the columns read code, name, formula, then quantity and unit from left to
        /// right.
        /// </summary>
        public int TitleNameRun_r { get; } = 380;
        public int TitleSanteisuRun_l { get; } = 440;
        public int TitleQuantityUnitRun_r { get; } = 530;
        public int TitleSummaryP_tMax { get; } = 15;

        /// <summary>
        /// コード順単価表の見出し座標プロパティ
        /// </summary>
        public int TitleBranchNumberRun_r { get; } = 150;
        /// <summary>
        /// Branch-number column right edge and applicable-year column left edge for code-ordered
        /// unit-price headings.
        /// </summary>
        public int TitleApplicableYearVersionRun_l { get; } = 462;

        /// <summary>
        /// 明細書グリッド名称セルには、本来 算定式に対応した番号が付与されているが、これを除去するプロパティ
        /// </summary>
        public int DetailStatementGridNameCellCode_l { get; } = 140;
        /// <summary>
        /// A name-cell code starting from l 140, with its serial number within 5 units horizontally
        /// and 12 units vertically.
        /// </summary>
        public int DetailStatementGridNameCellSerialNumberCode_distance { get; } = 5;
        public int DetailStatementGridNameCellSerialNumberCodeDistance_b { get; } = 12;

        /// <summary>
        /// 明細書、細目情報セルの改行の原因となっている文字で始まるならば、改行幅を0.1mm単位で設定するプロパティ
        /// </summary>
        public int DetailStatementName_l { get; } = 44;
        public int DetailStatementNameNewLine_lineFeedWidth { get; } = 5;
        /// <summary>
        /// The key text that starts an input-condition line, and the comma that separates its
        /// conditions.
        /// </summary>
        public string DetailStatementNameNewLine_ConditionKey { get; } = "[入力条件]・・・";
        public string DetailStatementNameNewLine_ConditionSplitKey { get; } = ",";

        /// <summary>
        /// 明細書、細目情報セルの入力条件プロパティ
        /// </summary>
        public string DetailStatementCell_ConditionKey { get; } = "条件名称";
        /// <summary>
        /// Three heading words and the branch-number key that mark a condition block in a detail
        /// cell.
        /// </summary>
        public string DetailStatementCell_ConditionKey2 { get; } = "入力値";
        public string DetailStatementCell_ConditionKey3 { get; } = "条件値";
        public string DetailStatementCell_BranchNumberKey { get; } = "枝番";
        /// <summary>
        /// Condition column positions: the name starts at 95, the input value starts at 276, and
        /// the condition value ends at 326.
        /// </summary>
        public int DetailStatementCellConditionName_l { get; } = 95;
        public int DetailStatementCellConditionInputValue_l { get; } = 276;
        public int DetailStatementCellConditionConditionValuee_r { get; } = 326;
        /// <summary>
        /// A char, unlike the string split key above, so it can be passed straight to
        /// String.Split(char).
        /// </summary>
        public char BranchNumbersSplitWord { get; } = ',';

        /// <summary>
        /// 個別単価表の見出しプロパティです。
        /// </summary>
        public string IndividualUnitPriceGridTitle_Code { get; } = "単価コード";
        /// <summary>
        /// Heading texts of the individual unit-price list. 名称, 単位 and 単価 also appear in
        /// PriceTablePagesSignRuns, so this list's heading row contains some price-table sign words
        /// as well.
        /// </summary>
        public string IndividualUnitPriceGridTitle_InnerName { get; } = "名称";
        public string IndividualUnitPriceGridTitle_Unit { get; } = "単位";
        public string IndividualUnitPriceGridTitle_Year { get; } = "適用年版";
        public string IndividualUnitPriceGridTitle_Month { get; } = "単価年月";
        public string IndividualUnitPriceGridTitle_UnitPrice { get; } = "単価";
        public string IndividualUnitPriceGridTitle_Remarks { get; } = "備考";
        #endregion
    }
}
