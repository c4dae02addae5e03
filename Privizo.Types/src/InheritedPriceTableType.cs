namespace Privizo.Types
{
    /// <summary>
    /// 継承先の単価表の種類
    /// </summary>
    /// <remarks>
    /// Numbers are what 013 ConstructionPackageExcel/MachineOperationExcel write.
    /// </remarks>
    public enum InheritedPriceTableType
    {
        /// <summary>013: その他 = "0"</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        None = 0,
        /// <summary>013: 歩掛 = "1"</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "歩掛")]
        Yardstick = 1,
        /// <summary>013: 機械運転単価表 = "2"</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "機械運転単価表")]
        MachineOperation = 2,
        /// <summary>013: 施工パッケージ = "3"</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "施工パッケージ")]
        ConstructionPackage = 3,
    }
}
