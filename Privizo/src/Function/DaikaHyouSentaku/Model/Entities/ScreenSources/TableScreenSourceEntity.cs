/*
 * Screen source for the table screen, holding no data of its own and setting its ScreenType to
 * Table, which GetName maps to a fixed title.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources
{
    using Privizo.Function.DaikaHyouSentaku.Model.Interfaces;
    using Privizo.Function.DaikaHyouSentaku.Model.Types;

    public class TableScreenSourceEntity : IPriceTableSelectionScreenSource
    {
        public PriceTableSelectionScreenType ScreenType { get; protected set; }

        public TableScreenSourceEntity()
        {
            ScreenType = PriceTableSelectionScreenType.Table;
        }
    }
}
