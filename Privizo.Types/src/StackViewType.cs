namespace Privizo.Types
{
    /// <summary>
    /// 積上げの表示形式
    /// </summary>
    /// <remarks>
    /// 0-2 are what 013 OrdererExcel writes; General and Lump follow.
    /// </remarks>
    public enum StackViewType
    {
        /// <summary>013 OrdererExcel: 未設定 = 0</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        None = 0,
        /// <summary>013 OrdererExcel: 内訳形式 = 1</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "内訳形式")]
        ClassificationType = 1,
        /// <summary>013 OrdererExcel: 階層形式 = 2</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "階層形式")]
        HierarchicalType = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "一般")]
        General = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "一括")]
        Lump = 4,
    }
}
