/*
 * Modes of the report expense details page, including None and NotSetting.
 */
namespace Privizo.Pages.ReportExpenseDetails.ViewModel
{
    public enum ReportExpenseDetailsOperationMode
    {
        None,
        NotSetting,
        SingleConstruction,
        CombinedConstruction,
        ExpenseKindNotSetting,
        ConstructionCost,
    }
}
