namespace Privizo.WebAPI.Entities.Corrections
{
    /// <summary>
    /// 補正テーブル選択値エンティティ
    /// </summary>
    public class CorrectionTableSelectionValueEntity : CommonColumnEntity
    {
        // 補正年
        public string CorrectionYear { get; set; }

        // 補正月
        public string CorrectionMonth { get; set; }

        // 補正改訂回数
        public short CorrectionRevision { get; set; }

        // 補正コード
        public string CorrectionCode { get; set; }

        // 対象セル
        public string Cell { get; set; }

        // セルタイプ
        public short CellType { get; set; }

        // セル値
        public string CellValue { get; set; }

        // セル用アイコンファイル名
        public string CellIconFileName { get; set; }
    }
}
