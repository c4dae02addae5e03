namespace Privizo.Types
{
    /// <summary>
    /// コスト条件入力種類
    /// </summary>
    public enum ConditionInputType
    {
        /// <summary>
        /// 選択
        /// </summary>
        Selection = 0,

        /// <summary>
        /// 入力
        /// </summary>
        Input = 10,

        /// <summary>
        /// 計算
        /// </summary>
        Calculation = 20,

        /// <summary>
        /// 参照
        /// </summary>
        Reference = 30,

        /// <summary>
        /// 参照数量入力
        /// </summary>
        ReferenceQuantityInput = 31,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>未設定（003）</summary>
        NotSet = -1,
        /// <summary>NotSet の別名（008）</summary>
        None = -1,
        /// <summary>文字列（003）</summary>
        String = 40,
    }
}
