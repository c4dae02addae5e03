/*
 * Walks the unit-price hierarchy upward from a starting row to the top of its parent chain and
 * returns every row found on the way. Both overloads run the same recursive query and differ only
 * in the seed. One starts from a single node number; the other starts from every row carrying a
 * given unit-price code. Results are mapped by column alias onto the hierarchy entity, so the
 * aliases must match its property names.
 */
namespace Privizo.SQLite.Dao
{
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using Dapper;
    using Privizo.SQLite.DBEntities;
    using Privizo.SQLite.Dao.Bases;

    /// <summary>
    /// 単価表・見積書親一覧テーブルデータアクセスクラス。
    /// </summary>
    public class BasicUnitPriceParentListDao : BaseDao
    {
        /// <summary>
        /// <see cref="BasicUnitPriceParentListDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLite接続。</param>
        public BasicUnitPriceParentListDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 単価表・見積書親一覧テーブルからデータを抽出します。
        /// </summary>
        /// <param name="node">子ノード。</param>
        /// <returns>単価表・見積書階層テーブルのエンティティリスト。</returns>
        public IEnumerable<BasicUnitPriceHierarchyDBEntity> Select(long node)
        {
            // The recursive CTE has two parts. The anchor selects the starting row, and the
            // recursive part joins each found row to the row whose Node equals its ParentNode, so
            // each pass climbs one level.
            var sql = new StringBuilder();
            sql.Append("WITH RECURSIVE RMBUPH AS");
            sql.Append(" (SELECT");
            sql.Append(" MBUPH.Node AS Node,");
            sql.Append(" MBUPH.ParentNode AS ParentNode,");
            sql.Append(" MBUPH.ElementType AS ElementType,");
            sql.Append(" MBUPH.CategoryCode AS CategoryCode,");
            sql.Append(" MBUPH.CategoryName AS CategoryName,");
            sql.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" MBUPH.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_BasicUnitPriceHierarchies MBUPH");
            // Only the row with this exact node seeds the walk; if no row has it, the whole result
            // is empty.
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
            sql.Append(" FROM M_BasicUnitPriceHierarchies MBUPH, RMBUPH");
            // The climb stops once a row's ParentNode matches no Node in the table. For example,
            // start at node 30, whose parent is 20, whose parent is 10, where 10's parent matches
            // nothing: the rows returned are 30, 20 and 10.
            sql.Append(" WHERE MBUPH.Node = RMBUPH.ParentNode)");
            sql.Append(" SELECT");
            sql.Append(" RMBUPH.Node AS Node,");
            sql.Append(" RMBUPH.ParentNode AS ParentNode,");
            sql.Append(" RMBUPH.ElementType AS ElementType,");
            sql.Append(" RMBUPH.CategoryCode AS CategoryCode,");
            sql.Append(" RMBUPH.CategoryName AS CategoryName,");
            sql.Append(" RMBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" RMBUPH.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM RMBUPH RMBUPH");
            // Rows are sorted by the ParentNode value, not by depth, so root-first order holds
            // only when parent numbers rise toward the leaf. In ascending order SQLite puts NULL
            // parents first.
            sql.Append(" ORDER BY RMBUPH.ParentNode;");

            var param = new
            {
                Node = node
            };

            // Dapper's Query buffers by default, so the list is fully read when this returns.
            return this.Connection.Query<BasicUnitPriceHierarchyDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// 単価表・見積書親一覧テーブルからデータを抽出します。
        /// </summary>
        /// <param name="bascUnitPriceCode">単価コード。</param>
        /// <returns>単価表・見積書階層テーブルのエンティティリスト。</returns>
        public IEnumerable<BasicUnitPriceHierarchyDBEntity> Select(string bascUnitPriceCode)
        {
            var sql = new StringBuilder();
            sql.Append("WITH RECURSIVE RMBUPH AS");
            sql.Append(" (SELECT");
            sql.Append(" MBUPH.Node AS Node,");
            sql.Append(" MBUPH.ParentNode AS ParentNode,");
            sql.Append(" MBUPH.ElementType AS ElementType,");
            sql.Append(" MBUPH.CategoryCode AS CategoryCode,");
            sql.Append(" MBUPH.CategoryName AS CategoryName,");
            sql.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" MBUPH.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_BasicUnitPriceHierarchies MBUPH");
            // Every row with this code seeds its own walk. UNION ALL keeps duplicates, so an
            // ancestor shared by two seeded rows appears once per chain.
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
            sql.Append(" FROM M_BasicUnitPriceHierarchies MBUPH, RMBUPH");
            sql.Append(" WHERE MBUPH.Node = RMBUPH.ParentNode)");
            sql.Append(" SELECT");
            sql.Append(" RMBUPH.Node AS Node,");
            sql.Append(" RMBUPH.ParentNode AS ParentNode,");
            sql.Append(" RMBUPH.ElementType AS ElementType,");
            sql.Append(" RMBUPH.CategoryCode AS CategoryCode,");
            sql.Append(" RMBUPH.CategoryName AS CategoryName,");
            sql.Append(" RMBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" RMBUPH.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM RMBUPH RMBUPH");
            sql.Append(" ORDER BY RMBUPH.ParentNode;");

            var param = new
            {
                BasicUnitPriceCode = bascUnitPriceCode
            };

            // Binding goes by the anonymous object's property name, which must match
            // @BasicUnitPriceCode in the SQL; the method's parameter name plays no part.
            return this.Connection.Query<BasicUnitPriceHierarchyDBEntity>(sql.ToString(), param);
        }
    }
}
