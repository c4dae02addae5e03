/*
 * Modes of the expense details page, named for the construction and expense-kind cases.
 */
namespace Privizo.Pages.ExpenseDetails.ViewModel
{
    public enum ExpenseDetailsOperationMode
    {
        Nothing,
        SingleConstruction,
        CombinedConstruction,
        ExpenseKindNotSetting,
        CanNotExpenseKindSetting,
        Update,
    }
}
