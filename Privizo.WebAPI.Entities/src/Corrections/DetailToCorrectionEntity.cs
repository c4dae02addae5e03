namespace Privizo.WebAPI.Entities.Corrections
{
    /// <summary>
    /// 補正紐付明細エンティティ
    /// </summary>
    public class DetailToCorrectionEntity
    {
        // 補正年
        public string CorrectionYear { get; set; }

        // 補正月
        public string CorrectionMonth { get; set; }

        // 補正改訂回数
        public short CorrectionRevision { get; set; }

        // 補正コード
        public string CorrectionCode { get; set; }

        // 初期設定
        public short DefaultSetting { get; set; }

        // 初期設定値
        public string DefaultSettingValue { get; set; }

    }
}
