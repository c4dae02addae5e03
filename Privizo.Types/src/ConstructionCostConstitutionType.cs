namespace Privizo.Types
{
    /// <summary>
    /// 工事価格構成種別
    /// </summary>
    public enum ConstructionCostConstitutionType
    {
        /// <summary>0:なし</summary>
        None = 0,

        /// <summary>1:直工事費</summary>
        DirectConstructionCost = 1,

        /// <summary>2:工事価格</summary>
        ConstructionPrice = 2,

        /// <summary>
        /// 900:空白行
        /// </summary>
        Empty = 900,

        /// <summary>
        /// 7025:工事費内訳書価格
        /// </summary>
        EstimatedBasisPrice = 7025,

        /// <summary>
        /// 7030:上限金額
        /// </summary>
        LimitPriceMax = 7030,

        /// <summary>
        /// 7040:下限金額
        /// </summary>
        LimitPriceMin = 7040,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>None の別名（003: 未設定 = 0）</summary>
        Normal = None,
        /// <summary>工事価格(単位)</summary>
        ConstructionPriceUnit = 3,
        /// <summary>経費率</summary>
        ExpenseRadio = 4,
        /// <summary>N_KJSI</summary>
        N_KJSI = 5,
        /// <summary>N_Taxi</summary>
        N_Taxi = 6,
        /// <summary>その他</summary>
        Others = 7,
        /// <summary>工事価格合計</summary>
        TotalConstructionPrice = 8,
    }
}
