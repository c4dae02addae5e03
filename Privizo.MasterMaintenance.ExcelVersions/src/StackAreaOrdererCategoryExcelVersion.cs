/*
 * A version record that passes its constant label to the base. Record equality never matches a
 * different version type.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 積上領域発注元分類 4001_積上領域発注元分類
    /// </summary>
    public record StackAreaOrdererCategoryExcelVersion : BaseExcelVersion
    {
        private const string name = "4001_積上領域発注元分類";

        public StackAreaOrdererCategoryExcelVersion() : base(name)
        {
        }
    }
}
