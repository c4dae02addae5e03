using MessagePack;

namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック用無償貸与機械評価エンティティ
    /// </summary>
    [MessagePackObject(keyAsPropertyName: false)]
    public class ConstructionPackageFreeLoanMachineValuationEntity
    {
        // 工種パックコード
        [global::MessagePack.Key(5)]
        public string ConstructionPackageCode { get; set; }

        // 工種パック構成番号
        [global::MessagePack.Key(6)]
        public long ConstitutionSequence { get; set; }

        // 工種パック構成要素キー
        [global::MessagePack.Key(7)]
        public string ConstitutionItemKey { get; set; }

        // 工種パック数式種別
        [global::MessagePack.Key(8)]
        public short FormulaType { get; set; }

        // 工種パック数式数列番号
        [global::MessagePack.Key(9)]
        public long FormulaSequence { get; set; }

        // 数式
        [global::MessagePack.Key(10)]
        public string Formula { get; set; }

        // 端数処理数式
        [global::MessagePack.Key(11)]
        public string RoundFormula { get; set; }
    }
}
