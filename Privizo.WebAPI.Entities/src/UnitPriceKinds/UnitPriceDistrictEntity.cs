namespace Privizo.WebAPI.Entities.UnitPriceKinds
{
    /// <summary>
    /// 単価地区のエンティティ
    /// </summary>
    public class UnitPriceDistrictEntity: CommonColumnEntity
    {
        #region 主キー

        /// <summary>
        /// 単価地区コード
        /// </summary>
        /// <value>The unit price district code.</value>
        public string UnitPriceDistrictCode { get; set; }
        #endregion

        /// <summary>
        /// 単価地区名称
        /// </summary>
        /// <value>The name of the unit price district.</value>
        public string UnitPriceDistrictName { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        /// <value>The display order.</value>
        public long DisplayOrder { get; set; }
    }
}
