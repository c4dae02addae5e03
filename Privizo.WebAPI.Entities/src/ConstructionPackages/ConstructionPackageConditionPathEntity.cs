using MessagePack;

namespace Privizo.WebAPI.Entities.ConstructionPackages
{
    /// <summary>
    /// 工種パック条件パスエンティティ
    /// </summary>
    [MessagePackObject(keyAsPropertyName: false)]
    public class ConstructionPackageConditionPathEntity
    {
        // 工種パックコード
        [global::MessagePack.Key(5)]
        public string ConstructionPackageCode { get; set; }

        // 工種パック条件構成番号
        [global::MessagePack.Key(6)]
        public long ConstitutionSequence { get; set; }

        // 工種パック条件の順番
        [global::MessagePack.Key(7)]
        public long ConditionSequence { get; set; }

        // 条件コード
        [global::MessagePack.Key(8)]
        public string ConditionCode { get; set; }

        // 条件項目コード
        [global::MessagePack.Key(9)]
        public string ConditionItemCode { get; set; }
    }
}
