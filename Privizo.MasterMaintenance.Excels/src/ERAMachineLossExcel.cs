/*
 * Binds a file path and its ERAMachineLossExcelVersion to BaseExcel without opening or reading any
 * workbook.
 */
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;


namespace Privizo.MasterMaintenance.Excels
{
    public class ERAMachineLossExcel : BaseExcel
    {
        public ERAMachineLossExcel(string filePath, ERAMachineLossExcelVersion excelVersion) : base(new FilePathElement(filePath), excelVersion)
        {
        }
    }
}
