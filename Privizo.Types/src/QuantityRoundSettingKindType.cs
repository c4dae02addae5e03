namespace Privizo.Types
{
    /// <summary>
    /// 数量端数処理の種類
    /// </summary>
    /// <remarks>
    /// Numbers follow the order of 013 MachineOperationExcel (default, 損料, 損耗費, 労務費); the master numbers are not in the code.
    /// </remarks>
    public enum QuantityRoundSettingKindType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "その他")]
        Other = 0,
        /// <summary>Other の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "その他")]
        Default = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "損料")]
        Loss = 1,
        /// <summary>Loss の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "損料")]
        Rent = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "損耗費")]
        WearLoss = 2,
        /// <summary>WearLoss の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "損耗費")]
        Depreciation = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "労務費")]
        Labor = 3,
    }
}
