namespace Privizo.Types
{
    /// <summary>
    /// 単価区分
    /// </summary>
    /// <remarks>
    /// 0 and 1 are what 013 BasicUnitPriceExcel writes; SPECIAL (2) and Invalid (-1) are not in the master reader.
    /// </remarks>
    public enum UnitPriceType
    {
        /// <summary>単価情報が無い</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "無効")]
        Invalid = -1,
        /// <summary>013 BasicUnitPriceExcel: 標準単価 = 0</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "標準単価")]
        StandardUnitPrice = 0,
        /// <summary>013 BasicUnitPriceExcel: 見積単価 = 1</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "見積単価")]
        EstimatedUnitPrice = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "特別単価")]
        SPECIAL = 2,
    }
}
