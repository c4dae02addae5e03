/*
 * Binds the shared PDF-condition loader to the item name 機械運転, so the 基本情報 A1 header must read
 * 機械運転コード（内部用）; all loading runs in the base constructor.
 */
using Privizo.Elements;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Excels.PDFCondition
{
    /// <summary>
    /// 機械運転PDF条件マッピングのExcel
    /// </summary>
    public sealed class MachineOperationPDFConditionExcel : PDFConditionBaseExcel
    {
        public MachineOperationPDFConditionExcel(FilePathElement excelFilePath, MachineOperationPDFConditionExcelVersion excelVersion) : base(excelFilePath, excelVersion, "機械運転")
        {
        }
    }
}
