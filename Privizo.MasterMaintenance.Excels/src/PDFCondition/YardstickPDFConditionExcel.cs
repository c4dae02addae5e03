/*
 * Binds the shared PDF-condition loader to the item name 歩掛, so the 基本情報 A1 header must read
 * 歩掛コード（内部用）; all loading runs in the base constructor.
 */
using Privizo.Elements;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Excels.PDFCondition
{
    /// <summary>
    /// 歩掛PDF条件マッピングのExcel
    /// </summary>
    public sealed class YardstickPDFConditionExcel : PDFConditionBaseExcel
    {
        public YardstickPDFConditionExcel(FilePathElement excelFilePath, YardstickPDFConditionExcelVersion excelVersion) : base(excelFilePath, excelVersion, "歩掛")
        {
        }
    }
}
