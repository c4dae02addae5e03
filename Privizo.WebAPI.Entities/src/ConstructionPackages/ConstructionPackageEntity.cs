using System;

namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パックエンティティ
    /// </summary>
    public class ConstructionPackageEntity : CommonColumnEntity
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

        // 工種パックコード
        public string ConstructionPackageCode { get; set; }

        // 工種パック表示用コード
        public string ConstructionPackageDisplayCode { get; set; }

        // 工種パック名称
        public string ConstructionPackageName { get; set; }

        // 工種パックフリガナ
        public string ConstructionPackageNameKana { get; set; }

        // 工種パック名称エイリアス
        public string ConstructionPackageNameAlias { get; set; }

        // 工種パック規格
        public string ConstructionPackageStandardName { get; set; }

        // 工種パック単位
        public string Unit { get; set; }

        // 単価端数処理数式
        public string UnitPriceRoundFormula { get; set; }

        // 資料番号
        public string Document { get; set; }

        // 更新日
        public DateTime UpdateDate { get; set; }

        // 統計年月
        public DateTime StatementYearMonth { get; set; }

        // 備考
        public string Remarks { get; set; }

        // データ表示順
        public long DisplayOrder { get; set; }
    }
}
