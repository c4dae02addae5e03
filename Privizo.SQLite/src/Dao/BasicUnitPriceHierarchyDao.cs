/*
 * Reads and writes the category tree in M_BasicUnitPriceHierarchies, where each row is a node that
 * points at its ParentNode and carries category and price code columns. SelectAll returns the
 * whole table unordered, so callers must build the tree themselves from Node and ParentNode.
 * Insert writes nodes on Connection with the Transaction given to the second constructor.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
	// 基本単価階層DAO
	public class BasicUnitPriceHierarchyDao : BaseDao
	{
		//▼===================================================================================

		// 接続文字列を初期化する
		public BasicUnitPriceHierarchyDao(SQLiteConnection connection) : base(connection)
		{ 
		}

		// 接続文字列を初期化する
		// ※トランザクション付き
		public BasicUnitPriceHierarchyDao(SQLiteConnection connection, SQLiteTransaction transaction)
			: base(connection, transaction)
		{
		}

		//▲===================================================================================

		//▼===================================================================================

		// 基本単価階層DBを取得する
		public IEnumerable<BasicUnitPriceHierarchyDBEntity> SelectAll()
		{
			#region SQL

			// No ORDER BY is given, so callers that need sibling order must sort by DisplayOrder
			// themselves.
			var query = new StringBuilder();

			query.Append("SELECT");
			query.Append(" MBUPH.Node AS Node,");
			query.Append(" MBUPH.ParentNode AS ParentNode,");
			query.Append(" MBUPH.ElementType AS ElementType,");
			query.Append(" MBUPH.CategoryCode AS CategoryCode,");
			query.Append(" MBUPH.CategoryName AS CategoryName,");
			query.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUPH.DisplayOrder AS DisplayOrder");
			query.Append(" FROM M_BasicUnitPriceHierarchies MBUPH");

			#endregion

			return Connection.Query<BasicUnitPriceHierarchyDBEntity>(query.ToString());
		}

		// 挿入を行う
		public Task<int> Insert(IList<BasicUnitPriceHierarchyDBEntity> entities, CancellationToken cancellationToken)
		{
			#region SQL

			var query = new StringBuilder();

			// Columns are not named, so the seven parameters must follow the table's column order.
			// Entities are passed unchanged: Dapper reads the values from properties of the same
			// names and runs the insert once per entity.
			query.Append("INSERT INTO M_BasicUnitPriceHierarchies");
			query.Append(" VALUES(");
			query.Append(" @Node,");
			query.Append(" @ParentNode,");
			query.Append(" @ElementType,");
			query.Append(" @CategoryCode,");
			query.Append(" @CategoryName,");
			query.Append(" @BasicUnitPriceCode,");
			query.Append(" @DisplayOrder)");

			#endregion

			return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
		}

		//▲===================================================================================
	}
}
