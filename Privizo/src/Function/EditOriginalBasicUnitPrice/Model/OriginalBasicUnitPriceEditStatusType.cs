/*
 * Edit state of one row of the own basic unit prices, which also colours the row.
 */
namespace Privizo.Function.EditOriginalBasicUnitPrice.Model
{
    public enum OriginalBasicUnitPriceEditStatusType
    {
        None,
        Normal,
        New,
        Edited,
        Error,
    }
}
