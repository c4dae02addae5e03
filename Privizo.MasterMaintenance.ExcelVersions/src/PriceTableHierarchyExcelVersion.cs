/*
 * Passes the constant label below to BaseExcelVersion. Record equality still separates it from
 * other version types.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 代価表階層 1003_代価表階層
    /// </summary>
    public record PriceTableHierarchyExcelVersion : BaseExcelVersion
    {
        private const string name = "1003_代価表階層";

        public PriceTableHierarchyExcelVersion() : base(name)
        {
        }
    }
}
