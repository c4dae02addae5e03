/*
 * Classifies the elements of a price table, with the text shown for each. Three Japanese-named
 * members are aliases that share both value and display name with an Original kind, so a value
 * written under either name compares equal.
 */
namespace Privizo.Types
{
    /// <summary>
    /// 代価表要素の種類
    /// </summary>
    public enum PriceTableElementType
    {
        /// <summary>
        /// None is 0, the value of an unset field, and has empty display text.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        None = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "分類")]
        Category = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "歩掛")]
        Yardstick = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "機械運転単価表")]
        MachineOperation = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "施工パッケージ")]
        ConstructionPackage = 4,
        /// <summary>
        /// ロッド has the same value as OriginalYardstick (5). A switch therefore cannot list both as
        /// case labels, because the compiler rejects a duplicate case value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "オリジナル歩掛")]
        OriginalYardstick = 5,
        /// <summary>OriginalYardstick の別名（003 PriceTableDataStore）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "オリジナル歩掛")]
        ロッド = OriginalYardstick,
        [System.ComponentModel.DataAnnotations.Display(Name = "オリジナル機械運転単価表")]
        OriginalMachineOperation = 6,
        /// <summary>OriginalMachineOperation の別名（003 PriceTableDataStore）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "オリジナル機械運転単価表")]
        鉄筋 = OriginalMachineOperation,
        /// <summary>
        /// OriginalMachineOperationStandard (7) has no alias and its own display text, so it stays
        /// distinct from 鉄筋, which is 6.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "オリジナル機械運転単価表(規格)")]
        OriginalMachineOperationStandard = 7,
        [System.ComponentModel.DataAnnotations.Display(Name = "オリジナル施工パッケージ")]
        OriginalConstructionPackage = 8,
        /// <summary>OriginalConstructionPackage の別名（003 PriceTableDataStore）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "オリジナル施工パッケージ")]
        溶接 = OriginalConstructionPackage,
        [System.ComponentModel.DataAnnotations.Display(Name = "特別歩掛")]
        SpecialYardstick = 9,
        [System.ComponentModel.DataAnnotations.Display(Name = "特別機械運転単価表")]
        SpecialMachineOperation = 10,
        [System.ComponentModel.DataAnnotations.Display(Name = "特別施工パッケージ")]
        SpecialConstructionPackage = 11,
        [System.ComponentModel.DataAnnotations.Display(Name = "材料価格")]
        MaterialPrice = 12,
        [System.ComponentModel.DataAnnotations.Display(Name = "新製品")]
        NewProductItem = 13,
        [System.ComponentModel.DataAnnotations.Display(Name = "消費税")]
        ConsumptionTax = 14,
        /// <summary>
        /// CreateByUser (15) is the highest value. Values 12 to 15 are kinds outside the Original
        /// and Special groups.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "ユーザー作成")]
        CreateByUser = 15,
    }
}
