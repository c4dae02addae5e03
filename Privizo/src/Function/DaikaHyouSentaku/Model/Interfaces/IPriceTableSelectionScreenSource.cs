/*
 * Something that a screen of the price-table selection is made from; it names the screen.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Interfaces
{
    /// <summary>
    /// 価格表選択画面ソース
    /// </summary>
    public interface IPriceTableSelectionScreenSource
    {
        PriceTableSelectionScreenType ScreenType { get; }
    }
}
