/*
 * Parses one import file with the given format kinds and records the outcome, all inside the
 * constructor. If no format kinds are given or the import path's Result is nonzero, the parser is
 * never run and the result is FormatSettingError. Otherwise a successful AHPDFXMLParser run stores
 * the parser and its format kind, and any exception becomes ParseError. ParseData and
 * ResultFormatKind are set only on Success, so callers should check ParseResult first.
 */
using System;
using XMLParserLibrary;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    public class XMLExcelParse
    {
        public XMLExcelParse(PDFExcelImportPath pdfExcelImportPath, int[] formatKinds)
        {
            PDFExcelImportPath = pdfExcelImportPath;

            // Both checks happen before any parsing, so in this case ParseData and
            // ResultFormatKind stay null.
            if (formatKinds.Length == 0 || pdfExcelImportPath.Result != 0)
            {
                ParseResult = XMLExcelParseResultType.FormatSettingError;
                return;
            }

            try
            {
                var parseData = new AHPDFXMLParser(pdfExcelImportPath.OriginalFilePath, pdfExcelImportPath.ParseTargetFilePath, formatKinds);

                if (null == ParseData || null != ParseData && parseData.ParsePoint > 0 && ParseData.ParsePoint <= parseData.ParsePoint)
                {
                    ParseData = parseData;
                    ParseResult = XMLExcelParseResultType.Success;
                    ResultFormatKind = (int)parseData.FormatKind;
                }
                else
                {
                    ParseResult = XMLExcelParseResultType.ParseError;
                }
            }
            catch(Exception)
            {
                ParseResult = XMLExcelParseResultType.ParseError;
            }
        }

        public XMLExcelParseResultType ParseResult { get; private set; }
        public int? ResultFormatKind { get; private set; }
        public PDFExcelImportPath PDFExcelImportPath { get; private set; }
        public AHPDFXMLParser ParseData { get; private set; }
    }
}
