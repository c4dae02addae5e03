/*
 * Reads the master list of basic unit prices as a tree. Each query lists the children of one
 * parent node in M_OriginalBasicUnitPriceHierarchies and left-joins each child's price row. Prices
 * count only if their category code is an aggregate linked through
 * C_OriginalBasicUnitPricesToAggregates or an original category. The three Select overloads differ
 * only in filtering: none, one word matched against five columns, or separate display code, name
 * and standard name fields. Each attaches the aggregate database file as BUPA first and detaches
 * it before returning; the two searching overloads also bind a collation on the connection only
 * for the length of the query.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.SQLiteFuction;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 基本単価の原本・一覧
    /// </summary>
    public class OriginalBasicUnitPriceListDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLite接続</param>
        public OriginalBasicUnitPriceListDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 単位リスト選択
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> SelectUnitList()
        {
            // Returns each distinct Unit once across all prices, in no guaranteed order since
            // there is no ORDER BY; a NULL Unit, if present, comes back as a null string.
            StringBuilder sql = new StringBuilder();
            sql.Append(" SELECT DISTINCT Unit");
            sql.Append(" FROM M_OriginalBasicUnitPrices");

            return Connection.Query<string>(
                sql: sql.ToString());
        }
        /// <summary>
        /// 基本単価の原本・一覧選択
        /// </summary>
        /// <param name="basicUnitPriceAggregateDBFile">基本単価原本DBファイル</param>
        /// <param name="parentNode">親ノード</param>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceListDBEntity> Select(string basicUnitPriceAggregateDBFile, long parentNode)
        {
            // The attach must come before the query, because SQLite resolves unqualified table
            // names across attached databases and the joins below may read tables held in the BUPA
            // file; every path here pairs it with DetachDatabase.
            AttachDatabase(basicUnitPriceAggregateDBFile);
            StringBuilder sql = new StringBuilder();

            // BUAOC is the set of category codes a price may belong to: codes from
            // M_BasicUnitPriceAggregates that have a link row in
            // C_OriginalBasicUnitPricesToAggregates, plus every original category code. UNION ALL
            // keeps duplicates, so a code that appears twice (for example in two link rows) makes
            // the inner join below match that price once per appearance.
            sql.Append("WITH RECURSIVE BUAOC AS");
            sql.Append(" (SELECT");
            sql.Append(" MBUPA.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" MBUPA.BasicUnitPriceType AS BasicUnitPriceType");
            sql.Append(" FROM M_BasicUnitPriceAggregates MBUPA");
            sql.Append(" INNER JOIN C_OriginalBasicUnitPricesToAggregates COBUPTA");
            sql.Append(" ON MBUPA.BasicUnitPriceAggregateCategoryCode = COBUPTA.BasicUnitPriceAggregateCategoryCode");
            sql.Append(" UNION ALL");
            sql.Append(" SELECT ");
            sql.Append(" MBOC.BasicUnitPriceOriginalCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" MBOC.BasicUnitPriceType AS BasicUnitPriceType");
            sql.Append(" FROM M_OriginalBasicUnitPriceOriginalCategories MBOC)");
            sql.Append("SELECT");
            sql.Append(" MBUPH.Node AS Node,");
            sql.Append(" MBUPH.ParentNode AS ParentNode,");
            sql.Append(" MBUPH.ElementType AS ElementType,");
            sql.Append(" RBUPT.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" RBUPT.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
            sql.Append(" RBUPT.BasicUnitPriceName AS BasicUnitPriceName,");
            sql.Append(" RBUPT.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
            sql.Append(" RBUPT.Unit AS Unit,");
            sql.Append(" RBUPT.UnitPrice AS UnitPrice,");
            sql.Append(" RBUPT.UpdateDate AS UpdateDate,");
            sql.Append(" RBUPT.Remarks AS Remarks,");
            sql.Append(" RBUPT.BasicUnitPriceType AS BasicUnitPriceType,");
            sql.Append(" RBUPT.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" RBUPT.DisplayOrder AS DisplayOrder,");
            sql.Append(" RBUPT.IsNotSiteClosingCorrectionTarget AS IsNotSiteClosingCorrectionTarget");
            sql.Append(" FROM M_OriginalBasicUnitPriceHierarchies MBUPH");
            // The LEFT OUTER JOIN keeps every child node even when it has no price, or when its
            // price's category is not in BUAOC; the price columns are then NULL.
            sql.Append(" LEFT OUTER JOIN");
            sql.Append(" (SELECT *");
            sql.Append(" FROM M_OriginalBasicUnitPrices MBUP");
            sql.Append(" INNER JOIN BUAOC ");
            sql.Append(" ON MBUP.BasicUnitPriceAggregateCategoryCode = BUAOC.BasicUnitPriceAggregateCategoryCode");
            sql.Append(" ) RBUPT");
            sql.Append(" ON RBUPT.BasicUnitPriceCode = MBUPH.BasicUnitPriceCode");
            // Only direct children of parentNode are returned; deeper descendants need another
            // call with a child's Node as the parent.
            sql.Append(" WHERE MBUPH.ParentNode = @parentNode");
            // カテゴリが対象外
            sql.Append(" AND MBUPH.ElementType <> '1'");
            // All rows share one parent, so this effectively sorts the siblings by the hierarchy's
            // DisplayOrder.
            sql.Append(" ORDER BY MBUPH.ParentNode, MBUPH.DisplayOrder");

            var parameters = new
            {
                ParentNode = parentNode,
            };

            // Dapper buffers rows by default, so the query has fully run before the detach that
            // follows and the returned sequence no longer needs BUPA attached.
            IEnumerable<BasicUnitPriceListDBEntity> result;
            try
            {
                result = Connection.Query<BasicUnitPriceListDBEntity>(
                    sql: sql.ToString(),
                    param: parameters
                    );
            }
            finally
            {
                DetachDatabase();
            }

            return result;
        }

        /// <summary>
        /// 基本単価の原本・一覧選択
        /// </summary>
        /// <param name="basicUnitPriceAggregateDBFile">基本単価原本DBファイル</param>
        /// <param name="parentNode">親ノード</param>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceListDBEntity> Select(string basicUnitPriceAggregateDBFile, long parentNode, string searchWord)
        {
            // Runs the same child listing as the unfiltered overload, wrapped in a subquery so the
            // search filter applies to the already-joined columns; a null or empty searchWord adds
            // no WHERE and returns every child.
            AttachDatabase(basicUnitPriceAggregateDBFile);
            StringBuilder sql = new StringBuilder();

            var collationIgnoreCaseWidth = new CollationIgnoreCaseWidth();
            // The collation exists on this connection only until the UnbindFunction call below,
            // and the COLLATE clauses refer to it by its FunctionAttribute name, so binding, use
            // and unbinding must stay together.
            Connection.BindFunction(collationIgnoreCaseWidth.FunctionAttribute, collationIgnoreCaseWidth);

            sql.Append("WITH RECURSIVE BUAOC AS");
            sql.Append(" (SELECT");
            sql.Append(" MBUPA.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" MBUPA.BasicUnitPriceType AS BasicUnitPriceType");
            sql.Append(" FROM M_BasicUnitPriceAggregates MBUPA");
            sql.Append(" INNER JOIN C_OriginalBasicUnitPricesToAggregates COBUPTA");
            sql.Append(" ON MBUPA.BasicUnitPriceAggregateCategoryCode = COBUPTA.BasicUnitPriceAggregateCategoryCode");
            sql.Append(" UNION ALL");
            sql.Append(" SELECT ");
            sql.Append(" MBOC.BasicUnitPriceOriginalCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" MBOC.BasicUnitPriceType AS BasicUnitPriceType");
            sql.Append(" FROM M_OriginalBasicUnitPriceOriginalCategories MBOC)");

            sql.Append(" SELECT ");
            sql.Append(" RESULT.Node AS Node,");
            sql.Append(" RESULT.ParentNode AS ParentNode,");
            sql.Append(" RESULT.ElementType AS ElementType,");
            sql.Append(" RESULT.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" RESULT.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
            sql.Append(" RESULT.BasicUnitPriceName AS BasicUnitPriceName,");
            sql.Append(" RESULT.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
            sql.Append(" RESULT.Unit AS Unit,");
            sql.Append(" RESULT.UnitPrice AS UnitPrice,");
            sql.Append(" RESULT.UpdateDate AS UpdateDate,");
            sql.Append(" RESULT.Remarks AS Remarks,");
            sql.Append(" RESULT.BasicUnitPriceType AS BasicUnitPriceType,");
            sql.Append(" RESULT.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            // This column list omits IsNotSiteClosingCorrectionTarget, so entities from this
            // overload leave that property at its default value.
            sql.Append(" RESULT.DisplayOrder AS DisplayOrder");

            sql.Append(" FROM(");

            sql.Append(" SELECT");
            sql.Append(" MBUPH.Node AS Node,");
            sql.Append(" MBUPH.ParentNode AS ParentNode,");
            sql.Append(" MBUPH.ElementType AS ElementType,");
            sql.Append(" RBUPT.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" RBUPT.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
            sql.Append(" RBUPT.BasicUnitPriceName AS BasicUnitPriceName,");
            sql.Append(" RBUPT.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
            sql.Append(" RBUPT.Unit AS Unit,");
            sql.Append(" RBUPT.UnitPrice AS UnitPrice,");
            sql.Append(" RBUPT.UpdateDate AS UpdateDate,");
            sql.Append(" RBUPT.Remarks AS Remarks,");
            sql.Append(" RBUPT.BasicUnitPriceType AS BasicUnitPriceType,");
            sql.Append(" RBUPT.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" RBUPT.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_OriginalBasicUnitPriceHierarchies MBUPH");
            sql.Append(" LEFT OUTER JOIN");
            sql.Append(" (SELECT *");
            sql.Append(" FROM M_OriginalBasicUnitPrices MBUP");
            sql.Append(" INNER JOIN BUAOC ");
            sql.Append(" ON MBUP.BasicUnitPriceAggregateCategoryCode = BUAOC.BasicUnitPriceAggregateCategoryCode");
            sql.Append(" ) RBUPT");
            sql.Append(" ON RBUPT.BasicUnitPriceCode = MBUPH.BasicUnitPriceCode");
            sql.Append(" WHERE MBUPH.ParentNode = @parentNode");
            // カテゴリが対象外
            sql.Append(" AND MBUPH.ElementType <> '1'");
            sql.Append(" ) RESULT");

            if (!string.IsNullOrEmpty(searchWord))
            {
                // Matching is equality under the bound collation, not a substring test: a word
                // "abc" never matches a name "abcd". A row qualifies if any of the five columns
                // equals the word; nodes without a price have NULL in all five and never match.
                sql.Append(" WHERE RESULT.BasicUnitPriceName = @SearchWord COLLATE " + collationIgnoreCaseWidth.FunctionAttribute.Name);
                sql.Append(" OR RESULT.BasicUnitPriceDisplayCode = @SearchWord COLLATE " + collationIgnoreCaseWidth.FunctionAttribute.Name);
                sql.Append(" OR RESULT.BasicUnitPriceStandardName = @SearchWord COLLATE " + collationIgnoreCaseWidth.FunctionAttribute.Name);
                sql.Append(" OR RESULT.Unit = @SearchWord COLLATE " + collationIgnoreCaseWidth.FunctionAttribute.Name);
                sql.Append(" OR RESULT.Remarks = @SearchWord COLLATE " + collationIgnoreCaseWidth.FunctionAttribute.Name);
            }

            // Ordering uses the price row's DisplayOrder from the subquery, not the hierarchy's;
            // rows without a price have NULL there, which SQLite sorts first in ascending order.
            sql.Append(" ORDER BY RESULT.DisplayOrder;");

            var parameters = new
            {
                ParentNode = parentNode,
                SearchWord = searchWord,
            };

            // The rows are buffered, so they are read before the collation is unbound and the
            // database detached.
            IEnumerable<BasicUnitPriceListDBEntity> result;
            try
            {
                result = Connection.Query<BasicUnitPriceListDBEntity>(
                                sql: sql.ToString(),
                                param: parameters
                                );
            }
            finally
            {
                // Unbinding keeps the collation from staying on the shared connection, and the detach
                // frees the BUPA alias for the next attach.
                Connection.UnbindFunction(collationIgnoreCaseWidth.FunctionAttribute);
                DetachDatabase();
            }

            return result;
        }

        /// <summary>
        /// 基本単価の原本・一覧選択
        /// </summary>
        /// <param name="basicUnitPriceAggregateDBFile">基本単価原本DBファイル</param>
        /// <param name="parentNode">親ノード</param>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceListDBEntity> Select(string basicUnitPriceAggregateDBFile, long parentNode, string searchDisplayCode, string searchName, string searchStandardName)
        {
            // Works like the single-word overload, except each non-empty field is compared only
            // with its own column; empty fields are ignored, and with all three empty every child
            // is returned.
            AttachDatabase(basicUnitPriceAggregateDBFile);
            StringBuilder sql = new StringBuilder();

            var collationIgnoreCaseWidth = new CollationIgnoreCaseWidth();
            Connection.BindFunction(collationIgnoreCaseWidth.FunctionAttribute, collationIgnoreCaseWidth);

            sql.Append("WITH RECURSIVE BUAOC AS");
            sql.Append(" (SELECT");
            sql.Append(" MBUPA.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" MBUPA.BasicUnitPriceType AS BasicUnitPriceType");
            sql.Append(" FROM M_BasicUnitPriceAggregates MBUPA");
            sql.Append(" INNER JOIN C_OriginalBasicUnitPricesToAggregates COBUPTA");
            sql.Append(" ON MBUPA.BasicUnitPriceAggregateCategoryCode = COBUPTA.BasicUnitPriceAggregateCategoryCode");
            sql.Append(" UNION ALL");
            sql.Append(" SELECT ");
            sql.Append(" MBOC.BasicUnitPriceOriginalCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" MBOC.BasicUnitPriceType AS BasicUnitPriceType");
            sql.Append(" FROM M_OriginalBasicUnitPriceOriginalCategories MBOC)");

            sql.Append(" SELECT ");
            sql.Append(" RESULT.Node AS Node,");
            sql.Append(" RESULT.ParentNode AS ParentNode,");
            sql.Append(" RESULT.ElementType AS ElementType,");
            sql.Append(" RESULT.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" RESULT.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
            sql.Append(" RESULT.BasicUnitPriceName AS BasicUnitPriceName,");
            sql.Append(" RESULT.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
            sql.Append(" RESULT.Unit AS Unit,");
            sql.Append(" RESULT.UnitPrice AS UnitPrice,");
            sql.Append(" RESULT.UpdateDate AS UpdateDate,");
            sql.Append(" RESULT.Remarks AS Remarks,");
            sql.Append(" RESULT.BasicUnitPriceType AS BasicUnitPriceType,");
            sql.Append(" RESULT.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" RESULT.DisplayOrder AS DisplayOrder");

            sql.Append(" FROM(");

            sql.Append(" SELECT");
            sql.Append(" MBUPH.Node AS Node,");
            sql.Append(" MBUPH.ParentNode AS ParentNode,");
            sql.Append(" MBUPH.ElementType AS ElementType,");
            sql.Append(" RBUPT.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" RBUPT.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
            sql.Append(" RBUPT.BasicUnitPriceName AS BasicUnitPriceName,");
            sql.Append(" RBUPT.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
            sql.Append(" RBUPT.Unit AS Unit,");
            sql.Append(" RBUPT.UnitPrice AS UnitPrice,");
            sql.Append(" RBUPT.UpdateDate AS UpdateDate,");
            sql.Append(" RBUPT.Remarks AS Remarks,");
            sql.Append(" RBUPT.BasicUnitPriceType AS BasicUnitPriceType,");
            sql.Append(" RBUPT.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" RBUPT.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_OriginalBasicUnitPriceHierarchies MBUPH");
            sql.Append(" LEFT OUTER JOIN");
            sql.Append(" (SELECT *");
            sql.Append(" FROM M_OriginalBasicUnitPrices MBUP");
            sql.Append(" INNER JOIN BUAOC ");
            sql.Append(" ON MBUP.BasicUnitPriceAggregateCategoryCode = BUAOC.BasicUnitPriceAggregateCategoryCode");
            sql.Append(" ) RBUPT");
            sql.Append(" ON RBUPT.BasicUnitPriceCode = MBUPH.BasicUnitPriceCode");
            sql.Append(" WHERE MBUPH.ParentNode = @parentNode");
            // カテゴリが対象外
            sql.Append(" AND MBUPH.ElementType <> '1'");
            sql.Append(" ) RESULT");

            // isWhere records whether WHERE has been written, so the first non-empty field opens
            // the clause and later ones join with OR. Example: empty name, display code "A1" and
            // standard name "S" give WHERE ...DisplayCode = @SearchDisplayCode OR ...StandardName
            // = @SearchStandardName, and a row matching either is returned.
            bool isWhere = false;
            if (!string.IsNullOrEmpty(searchName))
            {
                sql.Append(" WHERE RESULT.BasicUnitPriceName = @SearchName COLLATE " + collationIgnoreCaseWidth.FunctionAttribute.Name);
                isWhere = true;
            }
            if (!string.IsNullOrEmpty(searchDisplayCode))
            {
                sql.Append(isWhere ? " OR " : " WHERE");
                sql.Append(" RESULT.BasicUnitPriceDisplayCode = @SearchDisplayCode COLLATE " + collationIgnoreCaseWidth.FunctionAttribute.Name);
                isWhere = true;
            }
            if (!string.IsNullOrEmpty(searchStandardName))
            {
                sql.Append(isWhere ? " OR " : " WHERE");
                sql.Append(" RESULT.BasicUnitPriceStandardName = @SearchStandardName COLLATE " + collationIgnoreCaseWidth.FunctionAttribute.Name);
                isWhere = true;
            }

            sql.Append(" ORDER BY RESULT.DisplayOrder;");

            // All three search values are passed; the SQL uses only those whose condition was
            // appended above.
            var parameters = new
            {
                ParentNode = parentNode,
                SearchName = searchName,
                SearchDisplayCode = searchDisplayCode,
                SearchStandardName = searchStandardName,
            };

            IEnumerable<BasicUnitPriceListDBEntity> result;
            try
            {
                result = Connection.Query<BasicUnitPriceListDBEntity>(
                                sql: sql.ToString(),
                                param: parameters
                                );
            }
            finally
            {
                Connection.UnbindFunction(collationIgnoreCaseWidth.FunctionAttribute);
                DetachDatabase();
            }

            return result;
        }

        /// <summary>
        /// 別のDBをアタッチする
        /// </summary>
        /// <param name="basicUnitPriceAggregateDBFile"></param>
        private void AttachDatabase(string basicUnitPriceAggregateDBFile)
        {
            // The file path is bound as a parameter, not concatenated into the statement. BUPA is
            // a fixed alias, and SQLite refuses to attach a second database under an alias already
            // in use, so each attach must be matched by DetachDatabase before the next one.
            StringBuilder sql = new StringBuilder();

            // 基本単価原本
            sql.Append("ATTACH DATABASE @DBFile AS BUPA;");

            // A null path is replaced so that a string value is always bound.
            var parameters = new
            {
                DBFile = basicUnitPriceAggregateDBFile ?? string.Empty
            };

            Connection.Execute(
                sql: sql.ToString(),
                param: parameters
            );

        }

        /// <summary>
        /// 別のDBをデタッチする
        /// </summary>
        private void DetachDatabase()
        {
            StringBuilder sql = new StringBuilder();

            // Removes the alias added by AttachDatabase; callers reach this only after the query
            // results have been read.
            sql.Append("DETACH BUPA;");

            Connection.Execute(
                sql: sql.ToString()
            );
        }
    }
}
