using System;

namespace Privizo.Types
{
    /// <summary>
    /// 加味係数設定
    /// </summary>
    [Flags]
    public enum CombineType
    {
        /// <summary>
        /// 0:未指定
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "未指定")]
        None = 0,

        /// <summary>
        /// 1:案分なし
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "案分なし")]
        NoProrate = 0b_0000_0001,

        /// <summary>
        /// 2:案分あり
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "案分あり")]
        Prorate = 0b_0000_0010,

        /// <summary>
        /// 4:単純足算
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "単純足算")]
        Addition = 0b_0000_0100,

        /// <summary>
        /// 8:住宅営繕
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "住宅営繕")]
        HouseRepair = 0b_0000_1000,

        /// <summary>
        /// 16:施工箇所点在
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "施工箇所点在")]
        ScatteredConstructionSites = 0b_0001_0000,

        /// <summary>
        /// 32:縦に加味（PDF取込の経費）
        /// </summary>
        Vertical = 0b_0010_0000,

        /// <summary>
        /// 64:横に加味（PDF取込の経費）
        /// </summary>
        Horizontal = 0b_0100_0000,

        /// <summary>
        /// 128:一項目ごとの経費情報（PDF取込）
        /// </summary>
        EachOneItemInformation = 0b_1000_0000,

        /// <summary>
        /// 256:区間ごとの経費情報（PDF取込）
        /// </summary>
        IntervalExpensesInformation = 0b_1_0000_0000,
    }
}
