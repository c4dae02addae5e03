namespace Privizo.WebAPI.Entities.Corrections
{
    /// <summary>
    /// 補正コードエンティティ
    /// </summary>
    public class CorrectionCodeEntity : CommonColumnEntity
    {
        // 補正コード
        public string CorrectionCode { get; set; }

        // 補正名
        public string CorrectionName { get; set; }

        // 補正用アイコンファイル名
        public string CorrectionIconFileName { get; set; }

        // 補正タイプ
        public string CorrectionType { get; set; }

        // 補正対象
        public short CorrectionTarget { get; set; }

        // 備考
        public string Remarks { get; set; }

        // PDFマッチング結果
        public bool CanNotPDFMatching { get; set; }

        // 補正名正規表現
        public string CorrectionNameRegex { get; set; }

        // 優先度
        public int PriorityOrder { get; set; }
    }
}
