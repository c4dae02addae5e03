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
    }
}
