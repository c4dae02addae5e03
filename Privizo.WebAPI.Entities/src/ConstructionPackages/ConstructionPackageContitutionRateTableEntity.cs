using MessagePack;

namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック構成率テーブルエンティティ
    /// </summary>
    [MessagePackObject(keyAsPropertyName: false)]
    public class ConstructionPackageContitutionRateTableEntity
    {
        // 工種パックコード
        [global::MessagePack.Key(5)]
        public string ConstructionPackageCode { get; set; }

        // 工種パック条件構成番号
        [global::MessagePack.Key(6)]
        public long ConstitutionSequence { get; set; }

        // 基準単価
        [global::MessagePack.Key(7)]
        public string StandardUnitPrice { get; set; }

        // 調整分子
        [global::MessagePack.Key(8)]
        public decimal AdjustmentNumerator { get; set; }

        // 調整分母
        [global::MessagePack.Key(9)]
        public decimal AdjustmentDenominator { get; set; }

        // 備考
        [global::MessagePack.Key(10)]
        public string Remarks { get; set; }

        // データ表示順
        [global::MessagePack.Key(11)]
        public long DisplayOrder { get; set; }
    }
}
