namespace Privizo.Types
{
    /// <summary>
    /// 経費区分 対象領域状態
    /// </summary>
    public enum ExpenseTargetAreaStatusType
    {

        /// <summary>
        /// 正常状態
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "正常")]
        Normal = 0,

        /// <summary>
        /// 経費区分未設定
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "経費区分未設定")]
        NotSetting = 1,

        /// <summary>
        /// 未使用
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "未使用")]
        NotUsed = 2,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>警告（003）</summary>
        Warn = 3,
        /// <summary>エラー（003）</summary>
        Error = 4,
        /// <summary>不確定（003）</summary>
        Uncertain = 5,
        /// <summary>Normal の別名（008 SimulationPanelView: 出力できる状態の領域）</summary>
        At_binder_sheet = Normal,
    }
}
