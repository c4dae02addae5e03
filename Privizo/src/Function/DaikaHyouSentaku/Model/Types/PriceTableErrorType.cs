/*
 * Severity of a price-table check: nothing found, a warning, or an error.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Types
{
    /// <summary>
    /// 価格表エラー種別
    /// </summary>
    public enum PriceTableErrorType
    {
        None,
        Warning,
        Error,
    }
}
