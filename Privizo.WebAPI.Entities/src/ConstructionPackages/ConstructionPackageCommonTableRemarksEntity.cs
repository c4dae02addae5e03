namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック用共通テーブル備考エンティティ
    /// </summary>
    public class ConstructionPackageCommonTableRemarksEntity
    {
        // 工種パック年
        public string ConstructionPackageYear { get; set; }

        // 工種パック月
        public string ConstructionPackageMonth { get; set; }

        // 工種パック改定回数
        public short ConstructionPackageRevision { get; set; }

        // 発注者区分コード
        public string ConstructionPackageOrdererCategoryCode { get; set; }

        // 積算基準区分コード
        public string ConstructionPackageStandardCategoryCode { get; set; }

        // 共通テーブルコード
        public string CommonTableCode { get; set; }

        // 工種パック用共通テーブル備考順
        public short CommonTableRemarksSequence { get; set; }

        // 備考
        public string Remarks { get; set; }
    }
}
