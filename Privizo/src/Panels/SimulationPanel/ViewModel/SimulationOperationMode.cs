/*
 * Defines three operation modes; ExpenseKindSetting comes first and is the default value of zero.
 */
namespace Privizo.Panels.SimulationPanel.ViewModel
{
    public enum SimulationOperationMode
    {
        ExpenseKindSetting,
        NeedImporting,
        Result,
    }
}
