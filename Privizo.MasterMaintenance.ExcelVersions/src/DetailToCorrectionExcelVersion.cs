/*
 * Supplies one constant label to BaseExcelVersion. Being a record, it never compares equal to a
 * different version type.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 内訳補正 2006_内訳補正
    /// </summary>
    public record DetailToCorrectionExcelVersion : BaseExcelVersion
    {
        private const string name = "2006_内訳補正";

        public DetailToCorrectionExcelVersion() : base(name)
        {
        }
    }
}
