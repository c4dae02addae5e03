/*
 * The screens a report document can show.
 */
namespace Privizo.Core
{
    public enum ReportDocumentViewType
    {
        Stack,
        Expense,
        ReportTemplate,
    }
}
