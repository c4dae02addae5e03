namespace Privizo.Types
{
    /// <summary>
    /// 積上領域の種類
    /// </summary>
    /// <remarks>
    /// 0 and 1 are what the master-maintenance reader (013 StackAreaExcel) writes; New and C are numbered after them (their master numbers are unknown).
    /// </remarks>
    public enum StackAreaType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "指定なし")]
        None = 0,
        /// <summary>None の別名（003）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "指定なし")]
        Unspecified = 0,
        /// <summary>マスタの積上領域シートで「○」の行（013 StackAreaExcel が 1 を書く）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "直接工事費")]
        DirectConstruction = 1,
        /// <summary>DirectConstruction の別名（008）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "直接工事費")]
        DirectConstructionCost = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "新規")]
        New = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "C")]
        C = 3,
    }
}
