/*
 * Supplies BaseExcelVersion with a fixed label and declares nothing else on this record.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// お知らせ 0008_お知らせ
    /// </summary>
    public record NotificationExcelVersion : BaseExcelVersion
    {
        private const string name = "0008_お知らせ";

        public NotificationExcelVersion() : base(name)
        {
        }
    }
}
