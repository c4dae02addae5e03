namespace Privizo.Types
{
    /// <summary>
    /// 無償貸付機械計算方式
    /// </summary>
    public enum ConstructionPackageFreeLoanMachineFormulaType
    {
        Day = 1,

        Time = 2,

        TimeLoan = 3,

        DayRepair = 4,

        TimeRepair = 5,

        // 003 names the five placeholders in Japanese, in the order of the values (1-5): aliases.
        /// <summary>Day の別名（003: 1 番目のプレースホルダ K*t'）</summary>
        PA価格のパック価格 = Day,
        /// <summary>Time の別名（003: 2 番目 K*t''）</summary>
        機器損料低減率 = Time,
        /// <summary>TimeLoan の別名（003: 3 番目 K*t'''）</summary>
        現場条件による低減率 = TimeLoan,
        /// <summary>DayRepair の別名（003: 4 番目 T*）</summary>
        施工歩掛かりロス率 = DayRepair,
        /// <summary>TimeRepair の別名（003: 5 番目 T*'）</summary>
        施工歩掛かりロス率の低減率 = TimeRepair,
    }
}
