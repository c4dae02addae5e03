/*
 * Reads the estimate table hierarchy stored in M_PriceTableHierarchies, where each row points to
 * its parent through ParentNode, and inserts its rows in batches. SelectList goes one level down
 * from a given node, SelectAll loads every node for the caller to assemble, and Insert writes a
 * batch asynchronously within the base class's Transaction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 積算体系階層マスタテーブルのデータアクセスを担います。
    /// </summary>
    public class PriceTableHierarchyDao : Bases.BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public PriceTableHierarchyDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public PriceTableHierarchyDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 積算体系階層マスタテーブルから積算体系コードリストを、表示順で取得します。
        /// 表示されるのは積算体系のみ
        /// </summary>
        /// <param name="parentNode">親ノード</param>
        /// <returns>積算体系コードリスト</returns>
        public IEnumerable<PriceTableHierarchyDBEntity> SelectList(long parentNode)
        {
            // Returns only the direct children of parentNode and no deeper descendants, and leaves
            // out children of any other element type, so a node whose children are all of another
            // type gives an empty result.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MPTH.Node AS Node,");
            sql.Append(" MPTH.ParentNode AS ParentNode,");
            sql.Append(" MPTH.ElementType AS ElementType,");
            sql.Append(" MPTH.CategoryCode AS CategoryCode,");
            sql.Append(" MPTH.CategoryName AS CategoryName,");
            sql.Append(" MPTH.PriceTableCode AS PriceTableCode,");
            sql.Append(" MPTH.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_PriceTableHierarchies MPTH");
            sql.Append(" WHERE MPTH.ParentNode = @ParentNode");
            sql.Append(" AND MPTH.ElementType = 1"); // 1は積算体系
            sql.Append(" ORDER BY MPTH.DisplayOrder");
            var parameter = new { ParentNode = parentNode };

            return this.Connection.Query<PriceTableHierarchyDBEntity>(sql.ToString(), parameter);
        }

        /// <summary>
        /// 積算体系階層マスタテーブルから積算体系階層レコードを、表示順で取得します。
        /// </summary>
        /// <returns>全積算体系リスト</returns>
        public IEnumerable<PriceTableHierarchyDBEntity> SelectAll()
        {
            // There is no WHERE and no ORDER BY, so every row from every level comes back in
            // whatever order SQLite returns; a caller that needs display order must sort by
            // DisplayOrder itself.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MPTH.Node AS Node,");
            sql.Append(" MPTH.ParentNode AS ParentNode,");
            sql.Append(" MPTH.ElementType AS ElementType,");
            sql.Append(" MPTH.CategoryCode AS CategoryCode,");
            sql.Append(" MPTH.CategoryName AS CategoryName,");
            sql.Append(" MPTH.PriceTableCode AS PriceTableCode,");
            sql.Append(" MPTH.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_PriceTableHierarchies MPTH");

            return this.Connection.Query<PriceTableHierarchyDBEntity>(sql.ToString());
        }

        /// <summary>
        /// 積算体系マスタテーブルにインサートを行います。
        /// </summary>
        public Task<int> Insert(IList<PriceTableHierarchyDBEntity> entities, CancellationToken cancellationToken)
        {
            // The VALUES list is positional, so the table's columns must be in the order Node,
            // ParentNode, ElementType, CategoryCode, CategoryName, PriceTableCode, DisplayOrder.
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_PriceTableHierarchies");
            builder.Append(" VALUES(");
            builder.Append(" @Node,");
            builder.Append(" @ParentNode,");
            builder.Append(" @ElementType,");
            builder.Append(" @CategoryCode,");
            builder.Append(" @CategoryName,");
            builder.Append(" @PriceTableCode,");
            builder.Append(" @DisplayOrder)");
            var sql = builder.ToString();

            // Passing the list as the parameter makes Dapper run the insert once per entity and
            // return the total row count, and an empty list inserts nothing; the returned task
            // must finish before the transaction is committed.
            return this.Connection.ExecuteAsync(sql, entities, this.Transaction, cancellationToken);
        }
    }
}
