/*
 * Result of parsing one imported file.
 */
namespace Privizo.Function.NewCreatePDFExcel.Model
{
    public enum XMLExcelParseResultType
    {
        Success,
        FormatSettingError,
        ParseError,
    }
}
