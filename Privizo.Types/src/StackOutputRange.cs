/*
 * Chooses whether a report prints all stack rows or only the selected range; All is 0, the
 * default.
 */
namespace Privizo.Types
{
    /// <summary>
    /// 帳票の積上げ出力範囲
    /// </summary>
    public enum StackOutputRange
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "全て")]
        All = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "選択範囲")]
        Selected = 1,
    }
}
