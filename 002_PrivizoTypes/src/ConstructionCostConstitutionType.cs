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
    }
}
