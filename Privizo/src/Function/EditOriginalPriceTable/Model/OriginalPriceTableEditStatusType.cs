/*
 * Edit state of one row of the own price tables, which also colours the row.
 */
namespace Privizo.Function.EditOriginalPriceTable.Model
{
    public enum OriginalPriceTableEditStatusType
    {
        None,
        Edited,
        Error,
    }
}
