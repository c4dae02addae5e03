using MessagePack;

namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック構成率明細エンティティ
    /// </summary>
    [MessagePackObject(keyAsPropertyName: false)]
    public class ConstructionPackageContitutionRateItemEntity
    {
        // 工種パックコード
        [global::MessagePack.Key(5)]
        public string ConstructionPackageCode { get; set; }

        // 工種パック条件構成番号
        [global::MessagePack.Key(6)]
        public long ConstitutionSequence { get; set; }

        // 構成要素キー
        [global::MessagePack.Key(7)]
        public string ConstitutionItemKey { get; set; }

        // 機械労務費材料費構成率
        [global::MessagePack.Key(8)]
        public string MachineLaborMaterialConstitutionRate { get; set; }

        // 参照タイプ
        [global::MessagePack.Key(9)]
        public string ReferenceType { get; set; }

        // 歩掛用数式(参照コード)
        [global::MessagePack.Key(10)]
        public string StandardAreaReferenceCodeFormula { get; set; }

        // 歩掛用数式(単価)
        [global::MessagePack.Key(11)]
        public string StandardAreaUnitPriceFormula { get; set; }

        // 歩掛用数式(単価端数処理)
        [global::MessagePack.Key(12)]
        public string StandardAreaUnitPriceRoundFormula { get; set; }

        // 見積用数式(参照コード)
        [global::MessagePack.Key(13)]
        public string EstimateAreaReferenceCodeFormula { get; set; }

        // 見積用数式(単価)
        [global::MessagePack.Key(14)]
        public string EstimateAreaUnitPriceFormula { get; set; }

        // 見積用数式(単価端数処理)
        [global::MessagePack.Key(15)]
        public string EstimateAreaUnitPriceRoundFormula { get; set; }

        // 代表機械経費率名称
        [global::MessagePack.Key(16)]
        public string RepresentativeMachineLaborMaterialStandardName { get; set; }

        // 調整分子
        [global::MessagePack.Key(17)]
        public decimal AdjustmentNumerator { get; set; }

        // 調整分母
        [global::MessagePack.Key(18)]
        public decimal AdjustmentDenominator { get; set; }

        // データ表示順
        [global::MessagePack.Key(19)]
        public long DisplayOrder { get; set; }
    }
}
