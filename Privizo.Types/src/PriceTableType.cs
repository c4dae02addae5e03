namespace Privizo.Types
{
    /// <summary>
    /// 単価表の種類（端数処理の区分）
    /// </summary>
    /// <remarks>
    /// 0-2 are what 013 MachineOperationExcel writes; 008 shows no text for default(PriceTableType), so None/NONE/Nothing are aliases of Default. Wholesale (3) is not in the master reader.
    /// </remarks>
    public enum PriceTableType
    {
        /// <summary>一般（013 MachineOperationExcel: 農水・上水以外 = 0）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        Default = 0,
        /// <summary>Default の別名</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        None = 0,
        /// <summary>Default の別名</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        NONE = 0,
        /// <summary>Default の別名</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        Nothing = 0,
        /// <summary>013: 農水 = 1</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "農水")]
        FarmingWater = 1,
        /// <summary>013: 上水 = 2</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "上水")]
        TapWater = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "一括")]
        Wholesale = 3,
    }
}
