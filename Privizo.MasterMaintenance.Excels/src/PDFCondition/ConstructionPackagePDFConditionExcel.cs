/*
 * Binds the shared PDF-condition loader to the item name 施工パッケージ, so the 基本情報 A1 header must read
 * 施工パッケージコード（内部用）; all loading runs in the base constructor.
 */
using Privizo.Elements;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Excels.PDFCondition
{
    /// <summary>
    /// 施工パッケージPDF条件マッピングのExcel
    /// </summary>
    public sealed class ConstructionPackagePDFConditionExcel : PDFConditionBaseExcel
    {
        public ConstructionPackagePDFConditionExcel(FilePathElement excelFilePath, ConstructionPackagePDFConditionExcelVersion excelVersion) : base(excelFilePath, excelVersion, "施工パッケージ")
        {
        }
    }
}
