/*
 * Holds, for each of the ten page categories the form splitter uses, the page numbers as int
 * arrays rather than page elements. The constructor stores each array as given, and the private
 * setters leave no way to change them afterwards.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：AH pdfのXMLページ用エンティティ
    /// </summary>
    class MimenixDobokuAHPDFXMLPagesEntity
    {
        /// <summary>
        /// 入札・契約関係書類ページ：ページ番号
        /// </summary>
        internal int[] BidPages { get; private set; }

        /// <summary>
        /// 要領書ページ：ページ番号
        /// </summary>
        internal int[] OverViewPages { get; private set; }

        /// <summary>
        /// 設計金額表ページ：ページ番号
        /// </summary>
        internal int[] DesignMoneyPages { get; private set; }

        /// <summary>
        /// 工事毎の経費⾦額情報：ページ番号
        /// </summary>
        internal int[] ExpenseInformationByConstructionSite { get; private set; }

        /// <summary>
        /// ツリーグリッド形式ページ：ページ番号
        /// </summary>
        internal int[] TreeGridPages { get; private set; }

        /// <summary>
        /// 一式工事代価表表紙ページ：ページ番号
        /// </summary>
        internal int[] PriceTablePages { get; private set; }

        /// <summary>
        /// 諸雑費個別単価グリッドページ：ページ番号
        /// </summary>
        internal int[] IndividualUnitPriceGridPages { get; private set; }

        /// <summary>
        /// 機械器具重さ計算グリッドページ：ページ番号
        /// </summary>
        internal int[] MachineBrazingMaterialSummaryGridPages { get; private set; }

        /// <summary>
        /// 経費内訳書ページ：ページ番号
        /// </summary>
        internal int[] ExpensesStatementPages { get; private set; }

        /// <summary>
        /// 管理費等按分計算式（機械経費）ページ：ページ番号
        /// </summary>
        internal int[] AdministrativeExpensesClassificationPages { get; private set; }

        /// <summary>
        /// Arrays are stored by reference, with no copying or checks. A null argument leaves that
        /// category null, and a caller that later edits its array changes what this entity reports.
        /// </summary>
        internal MimenixDobokuAHPDFXMLPagesEntity(
            int[] bidPages,
            int[] overViewPages,
            int[] designMoneyPages,
            int[] expenseInformationByConstructionSite,
            int[] treeGridPages,
            int[] priceTablePages,
            int[] individualUnitPriceGridPages,
            int[] machineBrazingMaterialSummaryGridPages,
            int[] expensesStatementPages,
            int[] administrativeExpensesClassificationPages
        )
        {
            // Parameter order follows the splitter's category order: bid, overview, design money,
            // expense by site, tree grid, price table, unit price, machinery, expense statement,
            // allocation. Swapping two int[] arguments compiles without error because they share a
            // type.
            this.BidPages = bidPages;
            this.OverViewPages = overViewPages;
            this.DesignMoneyPages = designMoneyPages;
            this.ExpenseInformationByConstructionSite = expenseInformationByConstructionSite;
            this.TreeGridPages = treeGridPages;
            this.PriceTablePages = priceTablePages;
            this.IndividualUnitPriceGridPages = individualUnitPriceGridPages;
            this.MachineBrazingMaterialSummaryGridPages = machineBrazingMaterialSummaryGridPages;
            this.ExpensesStatementPages = expensesStatementPages;
            this.AdministrativeExpensesClassificationPages = administrativeExpensesClassificationPages;
        }
    }
}
