/*
 * Ties the 1208_施工パッケージ共通表 template to a version record; constructing one reads its workbook from
 * the ExcelTemplates folder.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 施工パッケージ共通表 1208_施工パッケージ共通表
    /// </summary>
    public record ConstructionPackageCommonTableExcelVersion : BaseExcelVersion
    {
        private const string name = "1208_施工パッケージ共通表";

        public ConstructionPackageCommonTableExcelVersion() : base(name)
        {
        }
    }
}
