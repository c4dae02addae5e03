/*
 * Holds a price table cover: the page it sits on, the vertical position of the category name, and
 * the category's code, name, estimated quantity and unit. Everything except the page and the
 * position is a string stored as given.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：一式工事代価表表紙用エンティティ
    /// </summary>
    class MimenixDobokuPriceTableTitleBaseEntity
    {
        /// <summary>
        /// 表紙ページ
        /// </summary>
        internal int TitlePage { get; private set; }

        /// <summary>
        /// 工事区分名称の属性:t
        /// </summary>
        internal double TitleAttribute_t { get; private set; }

        /// <summary>
        /// 工事区分:コード
        /// </summary>
        internal string TitleCode { get; private set; }

        /// <summary>
        /// 工事区分:名称
        /// </summary>
        internal string TitleName { get; private set; }

        /// <summary>
        /// 概算数
        /// </summary>
        internal string TitleSanteisu { get; private set; }

        /// <summary>
        /// 概算数数量単位
        /// </summary>
        internal string TitleQuantityUnit { get; private set; }

        internal MimenixDobokuPriceTableTitleBaseEntity(
            int titlePage,
            double titleAttribute_t,
            string titleCode,
            string titleName,
            string titleSanteisu,
            string titleQuantityUnit
        )
        {
            this.TitlePage = titlePage;
            // TitleAttribute_t is kept as a double, the t coordinate of the category name, which
            // places the title within TitlePage.
            this.TitleAttribute_t = titleAttribute_t;
            this.TitleCode = titleCode;
            this.TitleName = titleName;
            this.TitleSanteisu = titleSanteisu;
            this.TitleQuantityUnit = titleQuantityUnit;
        }
    }
}
