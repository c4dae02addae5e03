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
    }
}
