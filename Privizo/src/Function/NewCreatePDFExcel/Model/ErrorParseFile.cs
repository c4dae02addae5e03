/*
 * Builds the display record for one file whose import failed. It chooses a message from the file's
 * import result code first and from the parse outcome second. The constructor always keeps the
 * original path and sets ErrorMessage at most once, returning at the first match. When no check
 * matches, ErrorMessage stays null.
 */
using Prism.Mvvm;
using Privizo.Properties;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    /// <summary>
    /// 取込に失敗したファイルの情報
    /// </summary>
    public class ErrorParseFile : BindableBase
    {
        /// <summary>
        /// Reads xmlExcelParse.PDFExcelImportPath with no null check, so that object must be
        /// present.
        /// </summary>
        public ErrorParseFile(XMLExcelParse xmlExcelParse)
        {
            ErrorParseFilePath = xmlExcelParse.PDFExcelImportPath.OriginalFilePath;

            //ファイル取込時のエラー
            if (xmlExcelParse.PDFExcelImportPath.Result != 0)
            {
                // Codes 1 to 18 map one-to-one onto the resource entries with the same number,
                // e.g. result 7 gives DM04007.
                switch (xmlExcelParse.PDFExcelImportPath.Result)
                {
                    case 1:
                        ErrorMessage = ErrorMessageResource.DM04001;
                        return;
                    case 2:
                        ErrorMessage = ErrorMessageResource.DM04002;
                        return;
                    case 3:
                        ErrorMessage = ErrorMessageResource.DM04003;
                        return;
                    case 4:
                        ErrorMessage = ErrorMessageResource.DM04004;
                        return;
                    case 5:
                        ErrorMessage = ErrorMessageResource.DM04005;
                        return;
                    case 6:
                        ErrorMessage = ErrorMessageResource.DM04006;
                        return;
                    case 7:
                        ErrorMessage = ErrorMessageResource.DM04007;
                        return;
                    case 8:
                        ErrorMessage = ErrorMessageResource.DM04008;
                        return;
                    case 9:
                        ErrorMessage = ErrorMessageResource.DM04009;
                        return;
                    case 10:
                        ErrorMessage = ErrorMessageResource.DM04010;
                        return;
                    case 11:
                        ErrorMessage = ErrorMessageResource.DM04011;
                        return;
                    case 12:
                        ErrorMessage = ErrorMessageResource.DM04012;
                        return;
                    case 13:
                        ErrorMessage = ErrorMessageResource.DM04013;
                        return;
                    case 14:
                        ErrorMessage = ErrorMessageResource.DM04014;
                        return;
                    case 15:
                        ErrorMessage = ErrorMessageResource.DM04015;
                        return;
                    case 16:
                        ErrorMessage = ErrorMessageResource.DM04016;
                        return;
                    case 17:
                        ErrorMessage = ErrorMessageResource.DM04017;
                        return;
                    case 18:
                        ErrorMessage = ErrorMessageResource.DM04018;
                        return;
                    default:
                        // Every other nonzero code, including negative ones and anything above 18,
                        // shares this one entry.
                        ErrorMessage = ErrorMessageResource.DM04020;
                        return;
                }
            }

            //解析時のエラー
            if (xmlExcelParse.ParseResult == XMLExcelParseResultType.ParseError)
            {
                // Only reached when the import result is 0, so a nonzero import result always
                // takes precedence over parse errors.
                ErrorMessage = ErrorMessageResource.DM04021;
                return;
            }

            if (xmlExcelParse.ParseResult == XMLExcelParseResultType.FormatSettingError)
            {
                ErrorMessage = ErrorMessageResource.DM04022;
                return;
            }

            // Checked last: a file that imported and parsed but has zero or negative ParsePoint
            // gets this message, while a null ParseData skips the check.
            if (xmlExcelParse.ParseData != null && xmlExcelParse.ParseData.ParsePoint <= 0)
            {
                ErrorMessage = ErrorMessageResource.DM04019;
                return;
            }
        }

        /// <summary>
        /// エラーとなったファイルのパス
        /// </summary>
        public string ErrorParseFilePath { get; private set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string ErrorMessage { get; private set; }
    }
}
