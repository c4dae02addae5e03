/*
 * Pairs a price table title with its ordinary grid rows. The get-only properties fix the
 * references, but any holder can still change the List itself.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoPriceTableEntity
    {
        internal LorrimexKendoKigyotyoPriceTableEntity(LorrimexKendoKigyotyoPriceTableTitleEntity title, List<LorrimexKendoKigyotyoGridContentsEntity> gridContents)
        {
            Title = title;
            GridContents = gridContents;
        }
        internal LorrimexKendoKigyotyoPriceTableTitleEntity Title { get; }
        internal List<LorrimexKendoKigyotyoGridContentsEntity> GridContents { get; }
    }
}
