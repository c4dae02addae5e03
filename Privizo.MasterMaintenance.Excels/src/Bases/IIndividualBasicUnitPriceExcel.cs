namespace Privizo.MasterMaintenance.Excels.Bases
{
    /// <summary>
    /// 基礎単価1件分のExcel（メモ・率詳細・諸雑費）
    /// </summary>
    public interface IIndividualBasicUnitPriceExcel
    {
        /// <summary>
        /// 基礎単価表示コード
        /// </summary>
        string DisplayCode { get; }

        /// <summary>
        /// 基礎単価コード
        /// </summary>
        string Code { get; }
    }
}
