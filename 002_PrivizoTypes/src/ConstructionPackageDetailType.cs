namespace Privizo.Types
{
    public enum ConstructionPackageDetailType
    {
        /// <summary>
        /// 標準単価
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "標準単価（P）")]
        P = 0,

        /// <summary>
        /// 機械
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "機械（K）")]
        K = 1,

        /// <summary>
        /// 機械（機種）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "機械（K1）")]
        K1 = 2,

        /// <summary>
        /// 機械（損料）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "機械（K2）")]
        K2 = 3,

        /// <summary>
        /// 機械（賃料）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "機械（K3）")]
        K3 = 4,

        /// <summary>
        /// 労務
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務（R）")]
        R = 5,

        /// <summary>
        /// 労務（人工）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務（R1）")]
        R1 = 6,

        /// <summary>
        /// 労務（諸経費）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務（R2）")]
        R2 = 7,

        /// <summary>
        /// 労務（単価）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務（R3）")]
        R3 = 8,

        /// <summary>
        /// 労務（計算単価）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務（R4）")]
        R4 = 9,

        /// <summary>
        /// 材料
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "材料（Z）")]
        Z = 10,

        /// <summary>
        /// 材料（数量）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "材料（Z1）")]
        Z1 = 11,

        /// <summary>
        /// 材料（単価）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "材料（Z2）")]
        Z2 = 12,

        /// <summary>
        /// 材料（諸経費）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "材料（Z3）")]
        Z3 = 13,

        /// <summary>
        /// 材料（賃料）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "材料（Z4）")]
        Z4 = 14,

        [System.ComponentModel.DataAnnotations.Display(Name = "市場単価（S）")]
        S = 15,
    }
}
