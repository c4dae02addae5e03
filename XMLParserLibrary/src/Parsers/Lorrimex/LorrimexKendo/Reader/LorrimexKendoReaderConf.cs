/*
 * Holds fixed values for recognising pages in the estimating-system exports: the expected page
 * width and height, header words whose presence marks a title, overview, expenditure,
 * merged-amount or conditions page, ordered column-title sets for each kind of detail table,
 * title-page field labels, and coordinate thresholds for splitting headings and rows into columns.
 * Every member is a get-only auto-property with an initialiser, so all instances carry the same
 * values and callers cannot change them. Some words recur across properties (設計書番号, 支出科目, 合併金額情報,
 * 積算諸条件調書), so text that matches one page sign also matches the matching title label.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader
{
    /// <summary>
    /// 帳票が神奈川県県土整備局「土木積算システム（歩掛自動生成）」バージョン3.0(DNX2029-M1) を使用して作成されているではないか
    /// を確認するパラメータなどはここに定義
    /// </summary>
    class LorrimexKendoReaderConf
    {
        /// <summary>
        /// 帳票の高さ
        /// </summary>
        public double ExpectedHeight { get; } = 841.0;

        /// <summary>
        /// 帳票の幅
        /// </summary>
        public double ExpectedWidth { get; } = 595.0;

        /// <summary>
        /// タイトルページ検索用文字列
        /// </summary>
        public string[] TitlePagesSignRun { get; } = new string[] { @"設計積算書表紙", "積算諸条件調書" };

        /// <summary>
        /// 概要ページ検索用文字列
        /// </summary>
        public string OverViewPagesSignRun { get; } = "設計書番号";

        /// <summary>
        /// 支出科目検索用文字列
        /// </summary>
        public string TotalAmountPagesSignRun { get; } = "支出科目";
        /// <summary>
        /// 合併金額情報検索用文字列
        /// </summary>
        public string MergerAmountInformationPagesSignRun { get; } = "合併金額情報";

        /// <summary>
        /// 直接入力設計書は「積算諸条件調書」、フレキシブル設計書は「積算諸条件調書（標準）」はじまりだが後半は一致している。
        /// </summary>
        public string ConditionalStatementPagesSignRun { get; } = "積算諸条件調書";

        /// <summary>
        /// 明細のうち単価表系の列タイトル検索用文字列
        /// </summary>
        public string[] PriceTablePagesSignRuns { get; } = new string[] { "名称", "数量", "単位", "単価", "金額", "摘要" };
        /// <summary>
        /// 明細のうち単価表系の列タイトル検索用文字列
        /// </summary>
        public string[] PriceTableConstructionPackagePagesSignRuns { get; } = new string[] { "名称／規格", "東京単価", "構成比", "地区単価", "明細情報", "摘要" };

        /// <summary>
        /// 明細のうち単価表系の列タイトル検索用文字列
        /// </summary>
        public string[] TreePagesSignRuns { get; } = new string[] { "費目工種種別", "数量", "単位", "単価", "金額", "摘要" };
        
        /// <summary>
        /// 明細のうち単価表系の列タイトル検索用文字列
        /// </summary>
        public string[] IndividualUnitPriceGridPagesSignRuns { get; } = new string[] { "単価コード", "名称", "単位", "適用年版", "単価", "資源区分", "管理費区分", "摘要" };

        /// <summary>
        /// 直工計算書の列タイトル検索用文字列
        /// </summary>
        public string[] TotalAmountSummaryPagesSignRuns { get; } = new string[] { "単価名称／規格", "数量", "単位", "単価", "金額", "摘要" };


        /// <summary>
        /// 直工計算書の列タイトル検索用文字列
        /// </summary>
        public string[] TotalAmountConstructionPackageMaterialPagesSignRuns { get; } = new string[] { "単価コード", "単価名称", "標準単価", "材料率(%)", "数量", "材料分金額", "条件情報" };

        /// <summary>
        /// ページフッターの上端
        /// </summary>
        public int PageFooter_t { get; } = 770;
        /// <summary>
        /// 「設計書番号」
        /// </summary>
        public string TitlePageTitleDesignDocumentNumberWord { get; } = "設計書番号";
        /// <summary>
        /// 「事業所等」
        /// </summary>
        public string TitlePageTitleBusinessOfficeNameWord { get; } = "事業所等名";
        /// <summary>
        /// 「工事（業務）名」
        /// </summary>
        public string TitlePageTitleConstructionNameWord { get; } = "（工事・業務）名";
        /// <summary>
        /// 「工事（業務）箇所」
        /// </summary>
        public string TitlePageTitleConstructionSiteWord { get; } = "（工事・業務）箇所";
        /// <summary>
        /// 「河川（路線・区域）名」
        /// </summary>
        public string TitlePageTitleConstructionSiteDetailWord { get; } = "（河川・路線・区域）名";

        /// <summary>
        /// 「単価採用地区名」
        /// </summary>
        public string TitlePageTitleUnitPriceAdoptionDistrictNameWord { get; } = "単価採用地区名";
        /// <summary>
        /// 「事業区分」
        /// </summary>
        public string TitlePageTitleBusinessCategoryWord { get; } = "事業区分";
        /// <summary>
        /// 「工期」
        /// </summary>
        public string TitlePageTitleConstructionPeriodWord { get; } = "工期";
        /// <summary>
        /// 「設計金額」
        /// </summary>
        public string TitlePageTitleDesignAmountWord { get; } = "設計金額";
        /// <summary>
        /// 「設計概要」
        /// </summary>
        public string TitlePageTitleDesignOverviewWord { get; } = "設計概要";
        /// <summary>
        /// 「(起工・変更)理由（一行目のみ）」
        /// </summary>
        public string TitlePageTitleReasonWord { get; } = "（起工・変更）理由";

        /// <summary>
        /// 支出科目
        /// </summary>
        public string TitlePageTitleShishutsuKamokuWord { get; } = "支出科目";
        /// <summary>
        /// 「款」
        /// </summary>
        public string TitlePageTitleExpenditureItemLevel01Word { get; } = "款";
        /// <summary>
        /// 「項」
        /// </summary>
        public string TitlePageTitleExpenditureItemLevel02Word { get; } = "項";
        /// <summary>
        /// 「目」
        /// </summary>
        public string TitlePageTitleExpenditureItemLevel03Word { get; } = "目";
        /// <summary>
        /// 「目の細目」
        /// </summary>
        public string TitlePageTitleExpenditureItemLevel04Word { get; } = "目の細目";
        /// <summary>
        /// 「節」
        /// </summary>
        public string TitlePageTitleExpenditureItemLevel05Word { get; } = "節";
        /// <summary>
        /// 合併区分情報
        /// </summary>
        public string TitlePageTitleMergerClassificationInformationWord { get; } = "合併区分情報";
        /// <summary>
        /// 全体金額情報
        /// </summary>
        public string TitlePageTitleTotalAmountInformationWord { get; } = "全体金額情報";
        /// <summary>
        /// 「合併金額情報」
        /// </summary>
        public string TitlePageTitleMergerAmountInformationWord { get; } = "合併金額情報";
        /// <summary>
        /// 「積算諸条件等情報」
        /// </summary>
        public string TitlePageTitleConditionsRecordWord { get; } = "積算諸条件調書";
        /// <summary>
        /// 「経費等情報」
        /// </summary>
        public string TitlePageTitleExpensesWord { get; } = "経費等情報";
        /// <summary>
        /// 「直接工事費変動係数」
        /// </summary>
        public string TitlePageTitleDirectConstructionCostVariationCoefficientWord { get; } = "直接工事費変動係数";
        /// <summary>
        /// 「積算数量等情報」
        /// </summary>
        public string TitlePageTitleEstimateQuantityInformationsWord { get; } = "積算数量等情報";
        /// <summary>
        /// 「積算数量等情報」時の「名称」
        /// </summary>
        public string TitlePageTitleEstimateQuantityInformationsColumnTitleWord1 { get; } = "名称";
        /// <summary>
        /// 「積算数量等情報」時の「採用数量」
        /// </summary>
        public string TitlePageTitleEstimateQuantityInformationsColumnTitleWord2 { get; } = "採用数量";
        /// <summary>
        /// 「積算数量等情報」時の「単位」
        /// </summary>
        public string TitlePageTitleEstimateQuantityInformationsColumnTitleWord3 { get; } = "単位";
        /// <summary>
        /// 「積算数量等情報」時の「備考」
        /// </summary>
        public string TitlePageTitleEstimateQuantityInformationsColumnTitleWord4 { get; } = "備考";
        /// <summary>
        /// 「その他情報」
        /// </summary>
        public string TitlePageTitleOtherInformationWord { get; } = "その他情報";
        /// <summary>
        /// Top edge of a band 20 units tall, from 65 to 85, named for tree pages. Like PageFooter_t
        /// it is an integer in the same vertical space as the t and b attributes read in the
        /// utility, where the t of a lower element is larger: the footer top of 770 sits inside the
        /// 841 page height.
        /// </summary>
        public int TreePageSignLine_t { get; } = 65;
        /// <summary>
        /// Bottom edge paired with TreePageSignLine_t. It must stay greater than the top, or any
        /// range test using the pair would cover no span at all.
        /// </summary>
        public int TreePageSignLine_b { get; } = 85;
        /// <summary>
        /// 明細ページの明細表と明細表の間の座標として使用　金額ではなく座標
        /// </summary>
        public int PriceTableAreaDistanceY_TitleAreaToNextArea { get; } = 35;
        /// <summary>
        /// 明細ページの見出し欄の「コード」列の幅
        /// </summary>
        public int PriceTableTitleWidth_TitleNumberCode { get; } = 45;
        /// <summary>
        /// 明細ページの見出し欄の「区分」と「査定」の間の仕切り「補正」との座標比較用
        /// </summary>
        public int PriceTableTitleBoundaryPositionX_CategoryToCorrection { get; } = 200;
        /// <summary>
        /// 明細ページの見出し欄の「補正」と「査定」の間の仕切りとの座標比較用
        /// </summary>
        public int PriceTableTitleBoundaryPositionX_CorrectionToSanteisu { get; } = 430;
        /// <summary>
        /// 明細ページの見出し欄の「査定」縦罫線との座標比較用
        /// </summary>
        public int PriceTableTitleBoundaryPositionX_SanteisuEndPoint { get; } = 500;
        /// <summary>
        /// 基準線と列名称の補足説明のセルの下辺との距離
        /// </summary>
        public int PriceTableTitleDistanceY_StandardToCellBottom { get; } = 10;
        /// <summary>
        /// 子要素を作成する　明細ページの見出し欄の「コード」と「名称」の間の仕切りとの座標比較用
        /// </summary>
        public int PriceTableTitleBoundaryPositionX_CodeToName { get; } = 120;
        /// <summary>
        /// 明細ページの見出し欄の「名称」と「適用年版」の間の仕切りとの座標比較用
        /// </summary>
        public int PriceTableTitleBoundaryPositionX_NameToApplicableYearVersion { get; } = 390;

        /// <summary>
        /// 明細ページの見出し欄の「単価」にある「】」の上辺と罫線の上辺の距離 相対
        /// </summary>
        public int PriceTableTitleDistanceY_NameTopToLineTop { get; } = 5;
        /// <summary>
        /// 明細ページの見出し欄の「単価」にある「】」の下辺と罫線の下辺の距離 相対
        /// </summary>
        public int PriceTableTitleDistanceY_LineBottomToNameBottom { get; } = 30;

        /// <summary>
        /// 明細ページのコードと名称の間の仕切りとの座標比較用 相対
        /// </summary>
        public int PriceTableDetailDistanceX_CodeToRemarks { get; } = 18;

        /// <summary>
        /// 明細ページのコード幅 相対
        /// </summary>
        public int PriceTableDetailWidth_Code { get; } = 48;



        /// <summary>
        /// 明細ページの表示列にあるコード列からコード名称列までの仕切り座標加算 相対 
        /// </summary>
        public int PriceTableDetailBoundaryPositionY_CodeToDetailName { get; } = 11;
        /// <summary>
        /// 明細ページの表示列にあるコード名称列から規格列までの仕切り座標加算
        /// </summary>
        public int PriceTableDetailBoundaryPositionY_DetailNameToDetailStandard { get; } = 22;


        /// <summary>
        /// 明細ページの表示列にある最初の合計表示の幅座標
        /// </summary>
        public int PriceTableDetailBoundaryPositionX_FirstLineSummaryWidth { get; } = 64;


        /// <summary>
        /// 明細ページの見出し欄の「単価条件等」の「条件コード」列との座標比較用　相対
        /// </summary>
        public int PriceTableConditionBoundaryPositionX_ConditionCodeToConditionName { get; } = 73;

        /// <summary>
        /// 明細ページの見出し欄の「単価条件等」の「条件名称」と「入力値」の間の仕切りとの座標比較用 相対
        /// </summary>
        public int PriceTableConditionBoundaryPositionX_ConditionNameToInputValue { get; } = 260;


        /// <summary>
        /// 明細ページの見出し欄の「単価条件等」の「入力値」と「条件値」の間の仕切りとの座標比較用 相対
        /// </summary>
        public int PriceTableConditionBoundaryPositionX_InputValueToConditionValue { get; } = 330;
        /// <summary>
        /// 明細ページの見出し欄の「個別単価グリッド情報」の基準線からの相対下辺座標
        /// </summary>
        public int IndividualUnitPriceDistanceY_StandardToCellBottom { get; } = 13;
    }
}
