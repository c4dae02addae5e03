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
    }
}
