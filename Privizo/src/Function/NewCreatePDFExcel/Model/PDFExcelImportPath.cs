/*
 * Decides which file the parser reads for a chosen file and records an outcome code. A ".pdf" file
 * is handed to the native PDFToXML export, which writes into the temp folder. A ".xml" file is
 * used unchanged with code 0. Any other file gets an empty target and code -1.
 */
using System.Runtime.InteropServices;
using System.IO;
using System.Configuration;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    public class PDFExcelImportPath
    {
        public PDFExcelImportPath(string originalFilePath, string parseTargetFilePath, int result)
        {
            OriginalFilePath = originalFilePath;
            ParseTargetFilePath = parseTargetFilePath;
            Result = result;
        }
        public string OriginalFilePath { get; private set; }
        public string ParseTargetFilePath { get;  private set; }

        /// <summary>
        /// Holds the native return value for a PDF, 0 for XML and -1 for any other file. Callers
        /// must inspect it because no check happens here.
        /// </summary>
        public int Result { get; private set; }
    }

    public class OriginalToParseTargetFile
    {
        [DllImport(@".\Libraries\AH\PDFToXMLLibrary.dll", EntryPoint = "PDFToXML", CallingConvention = CallingConvention.Cdecl)]
        static extern int PDFToXML(string pdfFilePath, string exportFolderPath, string exportFilePrefix);
        public OriginalToParseTargetFile(string pdfFilePath)
        {
            // The comparison is exact and case-sensitive, so "a.PDF" reaches the final branch and
            // gets -1.
            if (Path.GetExtension(pdfFilePath) == ".pdf")
            {
                // ファイル名の取得
                var fileNameWithOut = Path.GetFileNameWithoutExtension(pdfFilePath);
                // TEMPフォルダの取得
                var tempFolder = Directory.GetCurrentDirectory() + ConfigurationManager.AppSettings["TempDirectory"].ToString();
                // 出力用ファイルを書きだす
                int ret = PDFToXML(pdfFilePath, tempFolder, fileNameWithOut);
                // This path is built even when ret reports a failure. The configured TempDirectory
                // value is appended to the current directory without a separator. Example:
                // "C:\in\est.pdf" with a setting of "\Temp" gives "<current
                // directory>\Temp\est.xml".
                string xmlPath = tempFolder + "\\" + fileNameWithOut + ".xml";
                PDFExcelImportPath = new PDFExcelImportPath(pdfFilePath, xmlPath, ret);
            }
            else if (Path.GetExtension(pdfFilePath) == ".xml")
            {
                PDFExcelImportPath = new PDFExcelImportPath(pdfFilePath, pdfFilePath, 0);
            }
            else
            {
                PDFExcelImportPath = new PDFExcelImportPath(pdfFilePath, "", -1);
            }
        }
        public PDFExcelImportPath PDFExcelImportPath { get; private set; }
    }
}
