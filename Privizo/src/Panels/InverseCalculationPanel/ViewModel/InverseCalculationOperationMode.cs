/*
 * Defines seven operation modes; Init comes first, so it is the enum's default value of zero.
 */
namespace Privizo.Panels.InverseCalculationPanel.ViewModel
{
    public enum InverseCalculationOperationMode
    {
        Init,
        ExpenseKindSetting,
        NeedRecalculate,
        Calculation,
        Result,
        Detail,
        Debug,
    }
}
