/*
 * Hands one compile-time label to the base constructor, so every instance of this record gets the
 * same label.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 機械損料分類 0201_機械損料分類
    /// </summary>
    public record MachineLossCategoryExcelVersion : BaseExcelVersion
    {
        private const string name = "0201_機械損料分類";

        public MachineLossCategoryExcelVersion() : base(name)
        {
        }
    }
}
