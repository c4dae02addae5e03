/*
 * Picks how expenses appear in a report: normal (0, the default) or as an overhead total (1).
 */
namespace Privizo.Types
{
    /// <summary>
    /// 帳票の経費出力種類
    /// </summary>
    public enum ReportExpenseOutputType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "通常")]
        Default = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "諸経費合計")]
        TotalOverhead = 1,
    }
}
