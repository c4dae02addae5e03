namespace Privizo.Types
{
    public enum ExpenseKindConditionSelectionFactorType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        Default = 0,

        /// <summary>
        /// 推奨条件を自動選択
        /// ※推奨動作 ： 推奨条件が採られた場合は、その条件を自動で採る
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "推奨条件を自動選択")]
        Recommendation = 1,

        /// <summary>
        /// 条件名一致
        /// ※PDF取り込み用
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "条件名一致(取込)")]
        PDFName,

        /// <summary>
        /// あいまい一致
        /// ※PDF取り込み用
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "あいまい一致(取込)")]
        PDFRegex,

        /// <summary>
        /// 数値一致
        /// ※PDF取り込み用
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "数値一致(取込)")]
        PDFNumeric,

        /// <summary>
        /// 条件が一つしかない場合、その条件を自動で採る
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "単一条件を自動選択")]
        Only,

        /// <summary>
        /// 積算経費行追加に反映された選択肢に準ずるため、フォーカスは流れない
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "積算設定で選択")]
        StackSeting,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>Default の別名（003）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        Unspecified = Default,
        /// <summary>Default の別名（008）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        None = Default,
    }
}
