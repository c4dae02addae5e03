/*
 * Chooses how a summary is rewritten: numbering only (0), the PDF source summary (1), or both (2),
 * each with its display text.
 */
namespace Privizo.Types
{
    /// <summary>
    /// 摘要の書き換え方法
    /// </summary>
    public enum ReWriteSummaryType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "番号付け")]
        Numbering = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "PDFの摘要を使う")]
        UsePDFSourceSummary = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "PDFの摘要を使い番号付け")]
        UsePDFSourceSummaryAndNumbering = 2,
    }
}
