namespace Privizo.WebAPI.Entities.Corrections
{
    /// <summary>
    /// 補正年エンティティ
    /// </summary>
    public class CorrectionYearsEntity : CommonColumnEntity
    {
        // 補正年
        public string CorrectionYear { get; set; }

        // 補正月
        public string CorrectionMonth { get; set; }

        // 補正改訂回数
        public short CorrectionRevision { get; set; }
    }
}
