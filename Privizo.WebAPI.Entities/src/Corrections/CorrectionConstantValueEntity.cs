namespace Privizo.WebAPI.Entities.Corrections
{
    /// <summary>
    /// 補正定数値エンティティ
    /// </summary>
    public class CorrectionConstantValueEntity : CommonColumnEntity
    {
        // 補正年
        public string CorrectionYear { get; set; }

        // 補正月
        public string CorrectionMonth { get; set; }

        // 補正改訂回数
        public short CorrectionRevision { get; set; }

        // 補正コード
        public string CorrectionCode { get; set; }

        // 定数値
        public string ConstantValue { get; set; }
    }
}
