/*
 * Selects where a report goes, with display text for each: PDF (0, the default), Excel (1) or a
 * printer (2).
 */
namespace Privizo.Types
{
    /// <summary>
    /// 帳票の出力先
    /// </summary>
    public enum ReportOutputType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "PDF")]
        PDF = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "Excel")]
        EXCEL = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "プリンタ")]
        PRINTER = 2,
    }
}
