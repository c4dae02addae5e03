namespace Privizo.Types
{
    /// <summary>
    /// 経費帳票の種類
    /// </summary>
    public enum ExpenseReportKindType
    {
        /// <summary>
        /// 経費詳細様式
        /// </summary>
        [System.ComponentModel.Description("経費詳細")]
        ExpenseDetail = 0,

        /// <summary>
        /// 参考複合シミュレーション
        /// </summary>
        [System.ComponentModel.Description("シミュレーション")]
        Simulation = 1,

        /// <summary>
        /// 参考逆計算
        /// </summary>
        [System.ComponentModel.Description("逆計算")]
        InverseCalculation = 2,

        /// <summary>
        /// 帳票経費
        /// </summary>
        [System.ComponentModel.Description("帳票経費")]
        ReportExpenses = 3,

        /// <summary>
        /// 調整サポート
        /// </summary>
        [System.ComponentModel.Description("調整サポート")]
        AdjustmentSupport = 4,
        /// <summary>ExpenseDetail の別名（008 の綴り）</summary>
        ExpenceDetail = ExpenseDetail,
    }
}
