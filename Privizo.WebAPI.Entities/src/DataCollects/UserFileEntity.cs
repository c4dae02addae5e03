namespace Privizo.WebAPI.Entities.DataCollects
{
    /// <summary>
    /// ユーザファイルエンティティ
    /// </summary>
    public class UserFileEntity
    {
        // プロダクトキー
        public string ProductKey { get; set; }
        // 工事種別
        public short ConstructionType { get; set; }
        // 営業分類
        public short BusinessClassificationType { get; set; }
        // 免許取得地域コード
        public string LicenseDistrictCode { get; set; }
        // 発注者コード
        public string OrdererCode { get; set; }
        // 設計額地域コード
        public string UnitPriceDistrictCode { get; set; }
        // 設計単価年
        public string UnitPriceKindYear { get; set; }
        // 設計単価月
        public string UnitPriceKindMonth { get; set; }
        // 設計単価改訂回数
        public short UnitPriceKindRevision { get; set; }
        // 備考
        public string Remarks { get; set; }
    }
}
