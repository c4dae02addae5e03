/*
 * Records the page numbers found for each page kind as one int array per kind. The values are set
 * only through the internal constructor and are read-only to callers because the setters are
 * private. Each array is stored as given, so a null argument stays null.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Entities
{
    class MimenixDobokuItakuSuidoAHPDFXMLPagesEntity
    {
        /// <summary>
        /// Arrays are kept by reference and not copied, so later changes the caller makes to an
        /// array show through these properties. No argument is checked.
        /// </summary>
        internal MimenixDobokuItakuSuidoAHPDFXMLPagesEntity(int[] overViewPages, int[] designMoneyPages, int[] honitakuhiGridPages, int[] priceTablePages, int[] individualUnitPriceGridPage, int[] expensesStatementPages, int[] administrativeExpensesClassificationPages)
        {
            OverViewPages = overViewPages;
            DesignMoneyPages = designMoneyPages;
            HonitakuhiGridPages = honitakuhiGridPages;
            PriceTablePages = priceTablePages;
            IndividualUnitPriceGridPages = individualUnitPriceGridPage;
            ExpensesStatementPages = expensesStatementPages;
            AdministrativeExpensesClassificationPages = administrativeExpensesClassificationPages;
        }
        /// <summary>
        /// 設計書ページプロパティです。
        /// </summary>
        internal int[] OverViewPages { get; private set; } = null;

        /// <summary>
        /// 委託代金額ページプロパティです。
        /// </summary>
        internal int[] DesignMoneyPages { get; private set; } = null;

        /// <summary>
        /// 委託費内訳ページリストプロパティです。
        /// </summary>
        internal int[] HonitakuhiGridPages { get; private set; } = null;

        /// <summary>
        /// 物価資料、特別単価表ページプロパティです。
        /// </summary>
        internal int[] PriceTablePages { get; private set; } = null;

        /// <summary>
        /// 個別登録単価一覧表ページリストプロパティです。
        /// </summary>
        internal int[] IndividualUnitPriceGridPages { get; private set; } = null;

        /// <summary>
        /// 諸経費計算書ページリストプロパティです。
        /// </summary>
        internal int[] ExpensesStatementPages { get; private set; } = null;

        /// <summary>
        /// 管理費区分金額一覧ページリストプロパティです。
        /// </summary>
        internal int[] AdministrativeExpensesClassificationPages { get; private set; } = null;
    }
}
