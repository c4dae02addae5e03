namespace Privizo.WebAPI.Entities.Corrections
{
    /// <summary>
    /// 補正選択値エンティティ
    /// </summary>
    public class CorrectionSelectionValueEntity : CommonColumnEntity
    {
        // 補正年
        public string CorrectionYear { get; set; }

        // 補正月
        public string CorrectionMonth { get; set; }

        // 補正改訂回数
        public short CorrectionRevision { get; set; }

        // 補正コード
        public string CorrectionCode { get; set; }

        // 選択順
        public short SelectionSequence { get; set; }

        // 選択値
        public string SelectionValue { get; set; }

        // 選択用アイコンファイル名
        public string SelectionIconFileName { get; set; }

        // 選択表示値
        public string SelectionDisplayValue { get; set; }

        // データ表示順
        public long DisplayOrder { get; set; }
    }
}
