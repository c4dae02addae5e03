namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック用共通テーブルセルエンティティ
    /// </summary>
    public class ConstructionPackageCommonTableCellEntity : CommonColumnEntity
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

        // 共通テーブルセル
        public string CommonTableCell { get; set; }

        // 共通テーブルセルタイプ
        public short CommonTableCellType { get; set; }

        // 共通テーブルセル値
        public string CommonTableCellValue { get; set; }

    }
}
