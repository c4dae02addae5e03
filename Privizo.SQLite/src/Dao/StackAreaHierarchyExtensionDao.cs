/*
 * Reads the aggregation area hierarchy joined to its areas, giving each node its parent, area
 * code, name, type and display order in one row. This type has only a connection constructor and
 * never passes a transaction.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    ///     集計区分階層(拡張)データアクセスオブジェクト
    /// </summary>
    public class StackAreaHierarchyExtensionDao : BaseDao
    {
        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public StackAreaHierarchyExtensionDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        ///     全件取得(拡張用)
        /// </summary>
        /// <returns>エンティティのリスト</returns>
        public IEnumerable<StackAreaHierarchyExtensionDBEntity> Select()
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MSAH.Node AS Node,");
            builder.Append(" MSAH.ParentNode AS ParentNode,");
            builder.Append(" MSA.StackAreaCode AS StackAreaCode,");
            builder.Append(" MSA.StackAreaName AS StackAreaName,");
            builder.Append(" MSA.StackAreaType AS StackAreaType,");
            builder.Append(" MSAH.DisplayOrder AS DisplayOrder");
            // The MSAH and MSA aliases keep the joined column names apart, and each AS gives the
            // plain property name that Dapper maps onto StackAreaHierarchyExtensionDBEntity.
            builder.Append(" FROM M_StackAreaHierarchies MSAH");
            // Because this is an INNER JOIN, a hierarchy node whose StackAreaCode has no matching
            // row in M_StackAreas is left out of the result. An area code used by two nodes
            // appears once per node.
            builder.Append(" INNER JOIN M_StackAreas MSA");
            builder.Append(" ON MSA.StackAreaCode = MSAH.StackAreaCode");

            // No ORDER BY is applied, so row order is not fixed. DisplayOrder is returned so that
            // callers can sort siblings themselves.
            return Connection.Query<StackAreaHierarchyExtensionDBEntity>(builder.ToString());
        }

    }
}
