namespace Privizo.Types
{
    /// <summary>
    /// 帳票テンプレートの種類
    /// </summary>
    /// <remarks>
    /// 0-6 are what 013 ReportTemplateExcel writes. The summary-table kinds that 008 uses (HierarchicalType, ClassificationType, ClassificationTypePriceTable) and BasicUnitPriceAggregateDetailsReportTemplate are not in that reader; they are numbered 7-10 here (unknown in the master data).
    /// </remarks>
    public enum ReportTemplateType
    {
        /// <summary>013 ReportTemplateExcel: 帳票タイトル = 0</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "帳票タイトル")]
        ReportTitle = 0,
        /// <summary>013: 経費タイトル = 1</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "経費タイトル")]
        ExpenseTitle = 1,
        /// <summary>013: 本工事内訳書 = 2</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "本工事内訳書")]
        MainConstructionBreakdown = 2,
        /// <summary>013: 内訳書積上 = 3</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "内訳書積上")]
        BreakdownStack = 3,
        /// <summary>013: 単価詳細表 = 4</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "単価詳細表")]
        UnitPriceDetail = 4,
        /// <summary>013: 登録単価一覧表 = 5</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "登録単価一覧表")]
        RegistrationUnitPriceList = 5,
        /// <summary>013: 諸経費計算書 = 6</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸経費計算書")]
        OverheadCalculation = 6,
        [System.ComponentModel.DataAnnotations.Display(Name = "総括表_階層別型式書")]
        HierarchicalType = 7,
        [System.ComponentModel.DataAnnotations.Display(Name = "総括表_分類別型式書")]
        ClassificationType = 8,
        [System.ComponentModel.DataAnnotations.Display(Name = "総括表_分類別型式書_工種別内訳表")]
        ClassificationTypePriceTable = 9,
        [System.ComponentModel.DataAnnotations.Display(Name = "基礎単価集計表")]
        BasicUnitPriceAggregateDetailsReportTemplate = 10,
    }
}
