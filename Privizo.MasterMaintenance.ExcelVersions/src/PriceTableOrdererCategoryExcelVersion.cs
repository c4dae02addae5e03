/*
 * A version record whose constructor forwards one fixed label to the base. It declares no other
 * members of its own.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 代価表発注元分類 1001_代価表発注元分類
    /// </summary>
    public record PriceTableOrdererCategoryExcelVersion : BaseExcelVersion
    {
        private const string name = "1001_代価表発注元分類";

        public PriceTableOrdererCategoryExcelVersion() : base(name)
        {
        }
    }
}
