namespace Privizo.Types
{
    /// <summary>
    /// 施工パッケージ計算方式
    /// </summary>
    public enum ConstructionPackageFormulaType
    {
        /// <summary>
        /// 施工パッケージ
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "施工パッケージ")]
        DEFAULT = 1,

        /// <summary>
        /// 施工パッケージ（支給品）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "施工パッケージ（支給品）")]
        DEFAULT_SIKYUHIN = 2,

        /// <summary>
        /// 支給品
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "支給品")]
        SIKYUHIN = 3,

        /// <summary>
        /// 支給品（経費）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "支給品（経費）")]
        KEIHI_SIKYUHIN = 4,

        [System.ComponentModel.DataAnnotations.Display(Name = "無償貸付機械（経費・損耗費有り）")]
        MUSYOKASITUKESONMOU = 5,

        [System.ComponentModel.DataAnnotations.Display(Name = "無償貸付機械（経費・損耗費無し）")]
        MUSYOKASITUKE = 6,
    }
}
