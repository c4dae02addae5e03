/*
 * Holds fixed layout settings for one document layout: phrases that identify each page type,
 * coordinate bounds for where those phrases and table parts sit, and the heading words of the
 * tables read from those pages. Every value is set inline, mostly as get-only properties, so all
 * instances carry the same values. The tree reader takes an instance and reads only the tree-page
 * band bounds and the two grouping phrase arrays from it.
 */
using System;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader
{
    class MimenixDobokuReaderConf
    {
        /// <summary>
        /// Height is larger than width, so these describe a portrait page.
        /// </summary>
        public double ExpectedHeight { get; } = 841;
        public double ExpectedWidth { get; } = 595;

        // 入札概要
        public String BidPagesSignRun { get; } = "入札結果";
        public int BidPagesSignSignLine_t { get; } = 200;
        public int BidPagesSignSignLine_b { get; } = 350;

        // 工事概要
        public String OverViewPagesSignRun { get; } = "設計書";
        public int OverViewPagesSignLine_t { get; } = 130;
        public int OverViewPagesSignLine_b { get; } = 240;

        // 設計金額明細
        public String DesignMoneyPagesSignRun { get; } = "設計金額";
        public int DesignMoneyPagesSignLine_t { get; } = 40;
        public int DesignMoneyPagesSignLine_b { get; } = 350;

        // 経費情報
        public String[] ExpenseInformationByConstructionSitePagesSignRuns { get; } = {
            "箇所",
            "名称",
            "親",
            "施工地域",
            "改善費",
        };

        // 本工事内訳書
        public String TreePageSignRun { get; } = "本工事内訳書";
        /// <summary>
        /// GetTreeDocuments uses this pair as a band on each line: the floored t must be at least
        /// this top value and the floored b at most the bottom value below. Only lines inside that
        /// band are searched for the grouping phrases.
        /// </summary>
        public int TreePageSignLine_t { get; } = 49;
        public int TreePageSignLine_b { get; } = 68;

        // 内訳書
        public String[] PriceTablePagesSignRuns { get; } = {
            "名称",
            "単位",
            "数量",
            "単価",
            "金額",
            "摘要"
        };

        // 単価
        public String IndividualUnitPriceGridPageSignRun { get; } = "個別登録単価一覧表";
        public int IndividualUnitPriceGridPageSignLine_t { get; } = 62;
        public int IndividualUnitPriceGridPageSignLine_b { get; } = 79;

        //-------- 条件

        public String ConditionListPageSignRun { get; } = "入力条件一覧表";
        public int ConditionListPageSignLine_t { get; } = 53;
        public int ConditionListPageSignLine_b { get; } = 79;

        //-------- サマリー

        public String MachineBrazingMaterialSummaryGridPagesSignRun { get; } = "機労材集計表";
        /// <summary>
        /// The summary grid sign has only a bottom bound and no top bound.
        /// </summary>
        public int MachineBrazingMaterialSummaryGridPagesSignLine_b { get; } = 90;

        /// <summary>
        /// These two page signs have no coordinate bounds at all, unlike the sign runs above them.
        /// </summary>
        public String ExpensesStatementPagesSignRun { get; } = "諸経費計算書";
        public String AdministrativeExpensesClassificationPagesSignRun { get; } = "管理費区分金額一覧";

        // 取り出し定義

        public int OverViewTable_r { get; } = 537;

        // 工事概要
        public int ConstructionSummaryCell_l { get; } = 110;
        public int ConstructionSummaryCell_t { get; } = 281;
        public int ConstructionSummaryCell_b { get; } = 678;
        public int ReasonForConstructionCell_l { get; } = 110;
        public int ReasonForConstructionCell_t { get; } = 678;
        public int ReasonForConstructionCell_b { get; } = 777;
        public int Hatyumoto1_r { get; } = 400;
        public int Hatyumoto1_t { get; } = 780;
        public int Hatyumoto1_b { get; } = 819;
        public int Hatyumoto2_t { get; } = 780;
        public int Hatyumoto2_b { get; } = 800;


        // 設計金額明細

        public String DesignMoneyWord { get; } = "設計金額";
        /// <summary>
        /// DesignMoneyWord has the same text as DesignMoneyPagesSignRun, but the two are separate
        /// properties, so changing one does not change the other.
        /// </summary>
        public String ConstructionPriceWord { get; } = "工事価格";
        public String ConsumptionTaxWord { get; } = "消費税及び地方消費税相当額";


        // 経費明細
        public String ExpenseInformation_Location { get; } = "箇所";
        public String ExpenseInformation_Name { get; } = "名称";
        public String ExpenseInformation_IsParent { get; } = "親工事";
        public String ExpenseInformation_ConstructionSite { get; } = "施工地域";
        public String ExpenseInformation_OnSiteEnvironmentImprovementCosts { get; } = "現場環境改善";


        // 本工事内訳書
        public String[] SekoukasyobetuSignRuns { get; } = {
            "施工箇所別",
        };
        /// <summary>
        /// Each entry here and in SekoukasyobetuSignRuns is a substring test: a header-band line
        /// whose joined, normalized text contains any entry marks its whole page. Adding an entry
        /// widens the match.
        /// </summary>
        public String[] GappeiSignRuns { get; } = {
            "合併区分別",
        };
        /// <summary>
        /// Unlike the surrounding get-only properties, this is a public field, so any holder of the
        /// instance can reassign it.
        /// </summary>
        public double NotUseCodeFontSize = 9.999;
        public int DeadlineCode_b { get; } = 43;
        public int DetailStatementTitleP_l { get; } = 64;
        public int DetailStatementTitleNameP_l { get; } = 151;
        public int SpecialPriceTableTitleP_l { get; } = 48;

        public int PriceTableTitleP_l { get; } = 46;
        public int PriceTableTitleNameHeight { get; } = 15;
        public int PriceTableTitleHeight { get; } = 17;
        public double TitleCodeRun_r { get; } = 142.8;
        public int TitleNameRun_r { get; } = 380;
        public int TitleSanteisuRun_l { get; } = 440;
        public int TitleQuantityUnitRun_r { get; } = 530;
        public double TitleSummaryP_tMax { get; } = 14.3;
        public int TitleBranchNumberRun_r { get; } = 150;
        public int TitleApplicableYearVersionRun_l { get; } = 462;

        public double DetailStatementGridNameCellCode_l { get; } = 140;
        public int DetailStatementGridNameCellSerialNumberCode_distance { get; } = 5;
        public double DetailStatementGridNameCellSerialNumberCodeDistance_b { get; } = 12.5;


        public String DetailStatementNameNewLine_ConditionKey { get; } = "[入力条件]・・・";
        public String DetailStatementNameNewLine_ConditionSplitKey { get; } = ",";

        public String DetailStatementCell_ConditionKey { get; } = "条件名称";
        public String DetailStatementCell_ConditionKey2 { get; } = "入力値";
        public String DetailStatementCell_ConditionKey3 { get; } = "条件値";
        public String DetailStatementCell_BranchNumberKey { get; } = "枝番";
        public int DetailStatementCellConditionName_l { get; } = 95;
        public int DetailStatementCellConditionInputValue_l { get; } = 276;
        public int DetailStatementCellConditionConditionValuee_r { get; } = 326;
        /// <summary>
        /// It is a char rather than a String like DetailStatementNameNewLine_ConditionSplitKey, so
        /// it fits String.Split(char) directly.
        /// </summary>
        public char BranchNumbersSplitWord { get; } = ',';

        /// <summary>
        /// Column headings of the individual unit price grid. The name heading uses the same word
        /// as ExpenseInformation_Name and the first entry of PriceTablePagesSignRuns.
        /// </summary>
        public String IndividualUnitPriceGridTitle_Code { get; } = "単価コード";
        public String IndividualUnitPriceGridTitle_InnerName { get; } = "名称";
        public String IndividualUnitPriceGridTitle_Unit { get; } = "単位";
        public String IndividualUnitPriceGridTitle_Year { get; } = "適用年版";
        public String IndividualUnitPriceGridTitle_Month { get; } = "単価年月";
        public String IndividualUnitPriceGridTitle_UnitPrice { get; } = "単価";
        public String IndividualUnitPriceGridTitle_Remarks { get; } = "備考";
    }
}
