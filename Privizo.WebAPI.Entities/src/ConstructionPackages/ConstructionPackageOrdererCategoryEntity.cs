namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック発注者区分エンティティ
    /// </summary>
    public class ConstructionPackageOrdererCategoryEntity : CommonColumnEntity
    {
        // 工種パック年
        public string ConstructionPackageYear { get; set; }

        // 工種パック月
        public string ConstructionPackageMonth { get; set; }

        // 工種パック改定回数
        public short ConstructionPackageRevision { get; set; }

        // 発注者区分コード
        public string ConstructionPackageOrdererCategoryCode { get; set; }

        // 発注者区分名称
        public string ConstructionPackageOrdererCategoryName { get; set; }

        // データ表示順
        public long DisplayOrder { get; set; }
    }
}
