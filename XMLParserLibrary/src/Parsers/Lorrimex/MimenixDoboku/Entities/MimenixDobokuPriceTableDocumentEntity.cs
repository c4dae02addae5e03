/*
 * Pairs one price table's cover data with its grid contents, both set once through the
 * constructor.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：一式工事代価表用エンティティ
    /// </summary>
    class MimenixDobokuPriceTableDocumentEntity
    {
        /// <summary>
        /// 一式工事代価表表紙用エンティティ
        /// </summary>
        internal MimenixDobokuPriceTableTitleEntity PriceTableTitleElement { get; private set; }

        /// <summary>
        /// グリッド内容用エンティティ
        /// </summary>
        internal MimenixDobokuGridContentsEntity GridContentsElement { get; private set; }

        internal MimenixDobokuPriceTableDocumentEntity(
            MimenixDobokuPriceTableTitleEntity priceTableTitleElement,
            MimenixDobokuGridContentsEntity gridContentsElement
        )
        {
            // Both references are stored as passed, so either may be null. The grid entity's lines
            // stay replaceable through its own setter.
            this.PriceTableTitleElement = priceTableTitleElement;
            this.GridContentsElement = gridContentsElement;
        }
    }
}
