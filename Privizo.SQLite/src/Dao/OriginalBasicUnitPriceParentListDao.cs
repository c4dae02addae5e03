/*
 * Finds the ancestor path of hierarchy rows in M_OriginalBasicUnitPriceHierarchies. A recursive
 * query starts from one or more rows and repeatedly joins each row to the row whose Node equals
 * its ParentNode. One overload starts from a node number, the other from every row carrying a
 * given basic unit price code. Both return the start rows and their ancestors, with category and
 * price code columns, sorted by ParentNode.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 基本単価の親ノード一覧
    /// </summary>
    public class OriginalBasicUnitPriceParentListDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLite接続</param>
        public OriginalBasicUnitPriceParentListDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 基本単価の親ノード一覧情報選択
        /// </summary>
        /// <param name="node">ノード</param>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceHierarchyDBEntity> Select(long node)
        {
            StringBuilder sql = new StringBuilder();

            // The anchor row is the node itself, so it is part of the result; a node that does not
            // exist gives an empty result.
            sql.Append("WITH RECURSIVE RMBUPH AS");
            sql.Append(" (SELECT");
            sql.Append(" MBUPH.Node AS Node,");
            sql.Append(" MBUPH.ParentNode AS ParentNode,");
            sql.Append(" MBUPH.ElementType AS ElementType,");
            sql.Append(" MBUPH.CategoryCode AS CategoryCode,");
            sql.Append(" MBUPH.CategoryName AS CategoryName,");
            sql.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" MBUPH.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_OriginalBasicUnitPriceHierarchies MBUPH");
            sql.Append(" WHERE MBUPH.Node = @Node");
            sql.Append(" UNION ALL");
            sql.Append(" SELECT");
            sql.Append(" MBUPH.Node AS Node,");
            sql.Append(" MBUPH.ParentNode AS ParentNode,");
            sql.Append(" MBUPH.ElementType AS ElementType,");
            sql.Append(" MBUPH.CategoryCode AS CategoryCode,");
            sql.Append(" MBUPH.CategoryName AS CategoryName,");
            sql.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" MBUPH.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_OriginalBasicUnitPriceHierarchies MBUPH, RMBUPH");
            sql.Append(" WHERE MBUPH.Node = RMBUPH.ParentNode");
            // The walk stops when no parent row exists or the parent's Node is not positive. For
            // node 15 with parent 7, node 7 with parent 2 and node 2 with parent 0, the rows are
            // 15, 7 and 2, and no row for node 0 is added.
            sql.Append(" AND MBUPH.Node > 0)");
            sql.Append(" SELECT");
            sql.Append(" RMBUPH.Node AS Node,");
            sql.Append(" RMBUPH.ParentNode AS ParentNode,");
            sql.Append(" RMBUPH.ElementType AS ElementType,");
            sql.Append(" RMBUPH.CategoryCode AS CategoryCode,");
            sql.Append(" RMBUPH.CategoryName AS CategoryName,");
            sql.Append(" RMBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" RMBUPH.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM RMBUPH RMBUPH");
            // In the example above, sorting by ParentNode (0, 2, 7) gives root-first order only
            // because parent numbers grow toward the leaf; it does not sort by depth.
            sql.Append(" ORDER BY RMBUPH.ParentNode;");

            var parameters = new
            {
                Node = node
            };

            return Connection.Query<BasicUnitPriceHierarchyDBEntity>(
                                    sql: sql.ToString(),
                                    param: parameters
                                    );
        }

        /// <summary>
        /// 基本単価の親ノード一覧情報選択
        /// </summary>
        /// <param name="bascUnitPriceCode">基本単価コード</param>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceHierarchyDBEntity> Select(string bascUnitPriceCode)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("WITH RECURSIVE RMBUPH AS");
            sql.Append(" (SELECT");
            sql.Append(" MBUPH.Node AS Node,");
            sql.Append(" MBUPH.ParentNode AS ParentNode,");
            sql.Append(" MBUPH.ElementType AS ElementType,");
            sql.Append(" MBUPH.CategoryCode AS CategoryCode,");
            sql.Append(" MBUPH.CategoryName AS CategoryName,");
            sql.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" MBUPH.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_OriginalBasicUnitPriceHierarchies MBUPH");
            // Every hierarchy row holding this price code is a starting point. A price placed
            // under several categories therefore yields several chains, and an ancestor they share
            // appears once per chain because UNION ALL keeps duplicates. A null code matches no
            // row.
            sql.Append(" WHERE MBUPH.BasicUnitPriceCode = @BasicUnitPriceCode");
            sql.Append(" UNION ALL");
            sql.Append(" SELECT");
            sql.Append(" MBUPH.Node AS Node,");
            sql.Append(" MBUPH.ParentNode AS ParentNode,");
            sql.Append(" MBUPH.ElementType AS ElementType,");
            sql.Append(" MBUPH.CategoryCode AS CategoryCode,");
            sql.Append(" MBUPH.CategoryName AS CategoryName,");
            sql.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" MBUPH.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_OriginalBasicUnitPriceHierarchies MBUPH, RMBUPH");
            sql.Append(" WHERE MBUPH.Node = RMBUPH.ParentNode");
            // Uses the same stopping rule as the node overload: recursion ends at a missing parent
            // or at one whose Node is not greater than 0.
            sql.Append(" AND MBUPH.Node > 0)");
            sql.Append(" SELECT");
            sql.Append(" RMBUPH.Node AS Node,");
            sql.Append(" RMBUPH.ParentNode AS ParentNode,");
            sql.Append(" RMBUPH.ElementType AS ElementType,");
            sql.Append(" RMBUPH.CategoryCode AS CategoryCode,");
            sql.Append(" RMBUPH.CategoryName AS CategoryName,");
            sql.Append(" RMBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" RMBUPH.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM RMBUPH RMBUPH");
            // Rows from several chains are interleaved by ParentNode rather than grouped per
            // chain.
            sql.Append(" ORDER BY RMBUPH.ParentNode;");

            var parameters = new
            {
                BasicUnitPriceCode = bascUnitPriceCode
            };

            return Connection.Query<BasicUnitPriceHierarchyDBEntity>(
                                    sql: sql.ToString(),
                                    param: parameters
                                    );
        }
    }
}
