namespace Privizo.WebAPI.Entities.Corrections
{
    /// <summary>
    /// 補正エンティティ
    /// </summary>
    public class CorrectionEntity : CommonColumnEntity
    {
        // 補正年
        public string CorrectionYear { get; set; }

        // 補正月
        public string CorrectionMonth { get; set; }

        // 補正改訂回数
        public short CorrectionRevision { get; set; }

        // 補正コード
        public string CorrectionCode { get; set; }

        // 優先度
        public long Priority { get; set; }

        // データ表示順
        public long DisplayOrder { get; set; }
    }
}
