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

        // 003's combine modes (ExpenseEntity.Calculate), aliases of the columns above by what 003 does
        // with them: the three ratio modes filter the master rows by the flags 案分なし, 案分あり and
        // 単純足算 in that order (WithRatio3 makes no rebate, as a simple addition), the fixed-line
        // mode uses the deemed lines of 施工箇所点在, and WithFull is recalculated in neither way.
        /// <summary>None の別名（003/008）</summary>
        Normal = None,
        /// <summary>NoProrate の別名（003）</summary>
        WithRatio1 = NoProrate,
        /// <summary>Prorate の別名（003）</summary>
        WithRatio2 = Prorate,
        /// <summary>Addition の別名（003）</summary>
        WithRatio3 = Addition,
        /// <summary>HouseRepair の別名（003）</summary>
        WithFull = HouseRepair,
        /// <summary>ScatteredConstructionSites の別名（003: みなし採用行）</summary>
        WithFixedLine = ScatteredConstructionSites,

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

        /// <summary>008: 引数による合算</summary>
        ArgumentBased = 0b_0010_0000_0000,
    }
}
