/*
 * Pairs a price table title with its construction package rows. The List is exposed directly, so
 * holders of this entity can add or remove rows even though both properties are get-only.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoPriceTableConstructionPackageEntity
    {
        internal LorrimexKendoKigyotyoPriceTableConstructionPackageEntity(LorrimexKendoKigyotyoPriceTableTitleEntity title, List<LorrimexKendoKigyotyoGridContentsConstructionPackageEntity> gridContents)
        {
            Title = title;
            GridContents = gridContents;
        }
        internal LorrimexKendoKigyotyoPriceTableTitleEntity Title { get; }
        internal List<LorrimexKendoKigyotyoGridContentsConstructionPackageEntity> GridContents { get; }
    }
}
