/*
 * Lists the basic unit prices found anywhere below a given node of the category tree, and lists
 * the units in use. Each Select walks M_BasicUnitPriceHierarchies with a recursive common table
 * expression that starts from the children of parentNode. It drops nodes whose ElementType is '1'
 * and left-joins each node's price header and sequence-1 detail row. The one-argument Select
 * returns the whole subtree; the two-argument one filters it by exact word under a bound
 * collation; the four-argument one filters by partial LIKE matches on up to three terms. The
 * searching versions wrap the walk as a subquery, so their filter and ordering apply to its
 * output.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.SQLiteFuction;

namespace Privizo.SQLite.Dao
{
	/// <summary>
	/// 基本単価一覧DAO
	/// </summary>
	public class BasicUnitPriceListDao : BaseDao
	{
		//▼===================================================================================

		/// <summary>
		/// 基本単価一覧DAOのコンストラクタ
		/// </summary>
		/// <param name="connection">接続</param>
		public BasicUnitPriceListDao(SQLiteConnection connection) : base(connection)
		{
		}

		//▲===================================================================================

		//▼===================================================================================

		/// <summary>
		/// 単位一覧を取得する
		/// </summary>
		/// <returns>単位DB列挙</returns>
		public IEnumerable<string> SelectUnitList()
		{
			#region SQL

			// DISTINCT gives each unit text once across the detail rows of every sequence, in no
			// set order; if any stored Unit is null, it appears as a single null entry.
			var query = new StringBuilder();

			query.Append(" SELECT DISTINCT Unit");
			query.Append(" FROM M_BasicUnitPriceDetails");

			#endregion

			return Connection.Query<string>(query.ToString());
		}

		/// <summary>
		/// 選択を行う
		/// </summary>
		/// <param name="parentNode">親ノード</param>
		/// <returns>基本単価一覧DB</returns>
		public IEnumerable<BasicUnitPriceListDBEntity> Select(long parentNode)
		{
			#region SQL

			// SQLiteには再帰関数が付いているのでそれを用いる
			// 「WITH RECURSIVE 」はRECURSIVEが無いと少し動作が変わることに注意すること
			var query = new StringBuilder();

			// The anchor takes the direct children of @ParentNode, and the recursive part keeps
			// adding the children of nodes already found. This collects every descendant at any
			// depth, but never the start node itself; e.g. with 0→5→9, Select(0) returns 5 and 9.
			// UNION ALL keeps no record of visited nodes, so the tree must have no cycles or the
			// walk does not end.
			query.Append("WITH RECURSIVE RMBUPH AS");
			query.Append(" (SELECT");
			query.Append(" MBUPH.Node AS Node,");
			query.Append(" MBUPH.ParentNode AS ParentNode,");
			query.Append(" MBUPH.ElementType AS ElementType,");
			query.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUPH.DisplayOrder AS DisplayOrder");
			query.Append(" FROM M_BasicUnitPriceHierarchies MBUPH");
			query.Append(" WHERE MBUPH.ParentNode = @ParentNode");
			query.Append(" UNION ALL");
			query.Append(" SELECT");
			query.Append(" MBUPH.Node AS Node,");
			query.Append(" MBUPH.ParentNode AS ParentNode,");
			query.Append(" MBUPH.ElementType AS ElementType,");
			query.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUPH.DisplayOrder AS DisplayOrder");
			query.Append(" FROM M_BasicUnitPriceHierarchies MBUPH, RMBUPH");
			query.Append(" WHERE MBUPH.ParentNode = RMBUPH.Node)");
			query.Append(" SELECT");
			query.Append(" RMBUPH.Node AS Node,");
			query.Append(" RMBUPH.ParentNode AS ParentNode,");
			query.Append(" RMBUPH.ElementType AS ElementType,");
			query.Append(" RMBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUP.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
			query.Append(" MBUP.BasicUnitPriceName AS BasicUnitPriceName,");
			query.Append(" MBUP.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
			query.Append(" MBUP.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
			query.Append(" MBUPD.BasicUnitPriceType AS BasicUnitPriceType,");
			query.Append(" MBUPD.Unit AS Unit,");
			query.Append(" MBUPD.UnitPrice AS UnitPrice,");
			query.Append(" MBUPD.UpdateDate AS UpdateDate,");
			query.Append(" MBUPD.Remarks AS Remarks,");
			query.Append(" RMBUPH.DisplayOrder AS DisplayOrder");
			// Both joins are LEFT OUTER, so a node stays in the result even when it has no price
			// or no sequence-1 detail; its price columns are then null.
			query.Append(" FROM RMBUPH RMBUPH");
			query.Append(" LEFT OUTER JOIN M_BasicUnitPrices MBUP");
			query.Append(" ON MBUP.BasicUnitPriceCode = RMBUPH.BasicUnitPriceCode");
			query.Append(" LEFT OUTER JOIN M_BasicUnitPriceDetails MBUPD");
			query.Append(" ON MBUPD.BasicUnitPriceSequence = 1");
			query.Append(" AND MBUPD.BasicUnitPriceCode = MBUP.BasicUnitPriceCode");
			// Rows with ElementType '1' are removed only after the walk, so their descendants are
			// still reached and listed.
			query.Append(" WHERE RMBUPH.ElementType <> '1'");
			// Rows are grouped by parent id and then sorted by the hierarchy's DisplayOrder within
			// each parent.
			query.Append(" ORDER BY RMBUPH.ParentNode, RMBUPH.DisplayOrder;");

			#endregion

			var param = new
			{
				ParentNode = parentNode
			};

			return Connection.Query<BasicUnitPriceListDBEntity>(query.ToString(), param);
		}

		#region Select 通常検索版

		/// <summary>
		/// 選択を行う
		/// </summary>
		/// <param name="parentNode">親ノード</param>
		/// <param name="searchWord">検索単語</param>
		/// <returns>基本単価一覧DB</returns>
		public IEnumerable<BasicUnitPriceListDBEntity> Select(long parentNode, string searchWord)
		{
			// 照合順のおまじない
			var collation = new CollationIgnoreCaseWidth();
			// The collation must be registered on this connection before the query runs, because
			// the WHERE clause refers to it by collation.FunctionAttribute.Name; UnbindFunction
			// removes it again afterwards.
			Connection.BindFunction(collation.FunctionAttribute, collation);

			#region SQL

			// SQLiteには再帰関数が付いているのでそれを用いる
			// 「WITH RECURSIVE 」はRECURSIVEが無いと少し動作が変わることに注意すること
			var query = new StringBuilder();

			// The walk is wrapped as a subquery aliased MBUP so that the optional WHERE can test
			// its output columns. This includes BasicUnitPriceNameKana, which the outer select
			// does not return.
			query.Append(" SELECT");
			query.Append(" MBUP.Node AS Node,");
			query.Append(" MBUP.ParentNode AS ParentNode,");
			query.Append(" MBUP.ElementType AS ElementType,");
			query.Append(" MBUP.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUP.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
			query.Append(" MBUP.BasicUnitPriceName AS BasicUnitPriceName,");
			query.Append(" MBUP.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
			query.Append(" MBUP.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
			query.Append(" MBUP.BasicUnitPriceType AS BasicUnitPriceType,");
			query.Append(" MBUP.Unit AS Unit,");
			query.Append(" MBUP.UnitPrice AS UnitPrice,");
			query.Append(" MBUP.UpdateDate AS UpdateDate,");
			query.Append(" MBUP.Remarks AS Remarks,");
			query.Append(" MBUP.DisplayOrder AS DisplayOrder");
			query.Append(" FROM (");
			query.Append("WITH RECURSIVE RMBUPH AS");
			query.Append(" (SELECT");
			query.Append(" MBUPH.Node AS Node,");
			query.Append(" MBUPH.ParentNode AS ParentNode,");
			query.Append(" MBUPH.ElementType AS ElementType,");
			query.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUPH.DisplayOrder AS DisplayOrder");
			query.Append(" FROM M_BasicUnitPriceHierarchies MBUPH");
			query.Append(" WHERE MBUPH.ParentNode = @ParentNode");
			query.Append(" UNION ALL");
			query.Append(" SELECT");
			query.Append(" MBUPH.Node AS Node,");
			query.Append(" MBUPH.ParentNode AS ParentNode,");
			query.Append(" MBUPH.ElementType AS ElementType,");
			query.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUPH.DisplayOrder AS DisplayOrder");
			query.Append(" FROM M_BasicUnitPriceHierarchies MBUPH, RMBUPH");
			query.Append(" WHERE MBUPH.ParentNode = RMBUPH.Node)");
			query.Append(" SELECT");
			query.Append(" RMBUPH.Node AS Node,");
			query.Append(" RMBUPH.ParentNode AS ParentNode,");
			query.Append(" RMBUPH.ElementType AS ElementType,");
			query.Append(" RMBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUP.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
			query.Append(" MBUP.BasicUnitPriceName AS BasicUnitPriceName,");
			query.Append(" MBUP.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
			query.Append(" MBUP.BasicUnitPriceNameKana AS BasicUnitPriceNameKana,");
			query.Append(" MBUP.BasicUnitPriceNameAlias AS BasicUnitPriceNameAlias,");
			query.Append(" MBUP.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
			query.Append(" MBUPD.BasicUnitPriceType AS BasicUnitPriceType,");
			query.Append(" MBUPD.Unit AS Unit,");
			query.Append(" MBUPD.UnitPrice AS UnitPrice,");
			query.Append(" MBUPD.UpdateDate AS UpdateDate,");
			query.Append(" MBUPD.Remarks AS Remarks,");
			// Unlike the one-argument Select, DisplayOrder here comes from M_BasicUnitPrices, not
			// from the hierarchy. Nodes with no price row therefore get null, and SQLite sorts
			// nulls first in ascending order.
			query.Append(" MBUP.DisplayOrder AS DisplayOrder");
			query.Append(" FROM RMBUPH RMBUPH");
			query.Append(" LEFT OUTER JOIN M_BasicUnitPrices MBUP");
			query.Append(" ON MBUP.BasicUnitPriceCode = RMBUPH.BasicUnitPriceCode");
			query.Append(" LEFT OUTER JOIN M_BasicUnitPriceDetails MBUPD");
			query.Append(" ON MBUPD.BasicUnitPriceSequence = 1");
			query.Append(" AND MBUPD.BasicUnitPriceCode = MBUP.BasicUnitPriceCode");
			query.Append(" WHERE RMBUPH.ElementType <> '1'");
			query.Append(" ) MBUP");

			// 検索
			if (!string.IsNullOrEmpty(searchWord))
			{
				// Only a non-empty word adds this WHERE; null or empty returns every descendant. A
				// row matches when any one of the six columns equals the word under the bound
				// collation.
				query.Append(" WHERE MBUP.BasicUnitPriceName = @SearchWord COLLATE " + collation.FunctionAttribute.Name);
				query.Append(" OR MBUP.BasicUnitPriceDisplayCode = @SearchWord COLLATE " + collation.FunctionAttribute.Name);
				query.Append(" OR MBUP.BasicUnitPriceStandardName = @SearchWord COLLATE " + collation.FunctionAttribute.Name);
				query.Append(" OR MBUP.BasicUnitPriceNameKana = @SearchWord COLLATE " + collation.FunctionAttribute.Name);
				query.Append(" OR MBUP.Unit = @SearchWord COLLATE " + collation.FunctionAttribute.Name);
				query.Append(" OR MBUP.Remarks = @SearchWord COLLATE " + collation.FunctionAttribute.Name);
			}

			query.Append(" ORDER BY MBUP.DisplayOrder;");

			#endregion

			var param = new
			{
				ParentNode = parentNode,
				SearchWord = searchWord
			};

			// Dapper buffers all rows by default before returning, so the results are complete
			// before UnbindFunction removes the collation they depend on.
			var results = Connection.Query<BasicUnitPriceListDBEntity>(query.ToString(), param);

			Connection.UnbindFunction(collation.FunctionAttribute);

			return results;
		}

		#endregion

		#region Select 詳細検索版

		/// <summary>
		/// 選択を行う
		/// </summary>
		/// <param name="parentNode">親ノード</param>
		/// <param name="searchDisplayCode">検索対象 : 表示コード</param>
		/// <param name="searchName">検索対象 : 名称</param>
		/// <param name="searchStandardName">検索対象 : 規格名称</param>
		/// <returns>基本単価一覧DB</returns>
		public IEnumerable<BasicUnitPriceListDBEntity> Select(long parentNode, string searchDisplayCode, string searchName,
			string searchStandardName)
		{
			#region SQL

			// SQLiteには再帰関数が付いているのでそれを用いる
			// 「WITH RECURSIVE 」はRECURSIVEが無いと少し動作が変わることに注意すること
			var query = new StringBuilder();

			// Like the exact-word Select, this outer list returns
			// BasicUnitPriceAggregateCategoryCode from the subquery.
			query.Append(" SELECT");
			query.Append(" MBUP.Node AS Node,");
			query.Append(" MBUP.ParentNode AS ParentNode,");
			query.Append(" MBUP.ElementType AS ElementType,");
			query.Append(" MBUP.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUP.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
			query.Append(" MBUP.BasicUnitPriceName AS BasicUnitPriceName,");
			query.Append(" MBUP.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
			query.Append(" MBUP.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
			query.Append(" MBUP.BasicUnitPriceType AS BasicUnitPriceType,");
			query.Append(" MBUP.Unit AS Unit,");
			query.Append(" MBUP.UnitPrice AS UnitPrice,");
			query.Append(" MBUP.UpdateDate AS UpdateDate,");
			query.Append(" MBUP.Remarks AS Remarks,");
			query.Append(" MBUP.DisplayOrder AS DisplayOrder");
			query.Append(" FROM (");
			query.Append("WITH RECURSIVE RMBUPH AS");
			query.Append(" (SELECT");
			query.Append(" MBUPH.Node AS Node,");
			query.Append(" MBUPH.ParentNode AS ParentNode,");
			query.Append(" MBUPH.ElementType AS ElementType,");
			query.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUPH.DisplayOrder AS DisplayOrder");
			query.Append(" FROM M_BasicUnitPriceHierarchies MBUPH");
			query.Append(" WHERE MBUPH.ParentNode = @ParentNode");
			query.Append(" UNION ALL");
			query.Append(" SELECT");
			query.Append(" MBUPH.Node AS Node,");
			query.Append(" MBUPH.ParentNode AS ParentNode,");
			query.Append(" MBUPH.ElementType AS ElementType,");
			query.Append(" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUPH.DisplayOrder AS DisplayOrder");
			query.Append(" FROM M_BasicUnitPriceHierarchies MBUPH, RMBUPH");
			query.Append(" WHERE MBUPH.ParentNode = RMBUPH.Node)");
			query.Append(" SELECT");
			query.Append(" RMBUPH.Node AS Node,");
			query.Append(" RMBUPH.ParentNode AS ParentNode,");
			query.Append(" RMBUPH.ElementType AS ElementType,");
			query.Append(" RMBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUP.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
			query.Append(" MBUP.BasicUnitPriceName AS BasicUnitPriceName,");
			query.Append(" MBUP.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
			query.Append(" MBUP.BasicUnitPriceNameKana AS BasicUnitPriceNameKana,");
			query.Append(" MBUP.BasicUnitPriceNameAlias AS BasicUnitPriceNameAlias,");
			query.Append(" MBUP.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
			query.Append(" MBUPD.BasicUnitPriceType AS BasicUnitPriceType,");
			query.Append(" MBUPD.Unit AS Unit,");
			query.Append(" MBUPD.UnitPrice AS UnitPrice,");
			query.Append(" MBUPD.UpdateDate AS UpdateDate,");
			query.Append(" MBUPD.Remarks AS Remarks,");
			query.Append(" MBUP.DisplayOrder AS DisplayOrder");
			query.Append(" FROM RMBUPH RMBUPH");
			query.Append(" LEFT OUTER JOIN M_BasicUnitPrices MBUP");
			query.Append(" ON MBUP.BasicUnitPriceCode = RMBUPH.BasicUnitPriceCode");
			query.Append(" LEFT OUTER JOIN M_BasicUnitPriceDetails MBUPD");
			query.Append(" ON MBUPD.BasicUnitPriceSequence = 1");
			query.Append(" AND MBUPD.BasicUnitPriceCode = MBUP.BasicUnitPriceCode");
			query.Append(" WHERE RMBUPH.ElementType <> '1'");
			// ElementType '1' rows are dropped inside the subquery, before any search term is
			// applied.
			query.Append(" ) MBUP ");

			// 検索
			if (!string.IsNullOrEmpty(searchDisplayCode))
			{
				// Each non-empty term adds four LIKE tests, on name, display code, standard name
				// and kana, and the terms are joined with OR. A row therefore matches when any
				// term appears inside any of these columns; e.g. searchName pipe alone produces
				// WHERE followed by its four tests. When all three terms are null or empty, no
				// WHERE is added and the whole subtree is returned.
				query.Append(" WHERE MBUP.BasicUnitPriceName LIKE @SearchDisplayCode ESCAPE '$'");
				query.Append(" OR MBUP.BasicUnitPriceDisplayCode LIKE @SearchDisplayCode ESCAPE '$'");
				query.Append(" OR MBUP.BasicUnitPriceStandardName LIKE @SearchDisplayCode ESCAPE '$'");
				query.Append(" OR MBUP.BasicUnitPriceNameKana LIKE @SearchDisplayCode ESCAPE '$'");
			}

			if (!string.IsNullOrEmpty(searchName))
			{
				// The keyword depends on whether an earlier term already opened the WHERE clause,
				// so this check must match the condition of the block above.
				if (!string.IsNullOrEmpty(searchDisplayCode))
				{
					query.Append(" OR");
				}
				else
				{
					query.Append(" WHERE");
				}

				query.Append(" MBUP.BasicUnitPriceName LIKE @SearchName ESCAPE '$'");
				query.Append(" OR MBUP.BasicUnitPriceDisplayCode LIKE @SearchName ESCAPE '$'");
				query.Append(" OR MBUP.BasicUnitPriceStandardName LIKE @SearchName ESCAPE '$'");
				query.Append(" OR MBUP.BasicUnitPriceNameKana LIKE @SearchName ESCAPE '$'");
			}

			if (!string.IsNullOrEmpty(searchStandardName))
			{
				// WHERE is opened only when neither earlier term was non-empty.
				if (!string.IsNullOrEmpty(searchDisplayCode) || !string.IsNullOrEmpty(searchName))
				{
					query.Append(" OR");
				}
				else
				{
					query.Append(" WHERE");
				}

				query.Append(" MBUP.BasicUnitPriceName LIKE @SearchStandardName ESCAPE '$'");
				query.Append(" OR MBUP.BasicUnitPriceDisplayCode LIKE @SearchStandardName ESCAPE '$'");
				query.Append(" OR MBUP.BasicUnitPriceStandardName LIKE @SearchStandardName ESCAPE '$'");
				query.Append(" OR MBUP.BasicUnitPriceNameKana LIKE @SearchStandardName ESCAPE '$'");
			}

			query.Append(" ORDER BY MBUP.DisplayOrder;");

			#endregion

			// Each term is escaped for LIKE with '$', to match ESCAPE '$' above. '$' is doubled
			// first so that the escapes added next are not doubled again; then '%' and '_' are
			// prefixed, and the result is wrapped in '%' for a substring match. E.g. 10%_a becomes
			// %10$%$_a%. A null term becomes %%, but it is unused because its block was skipped.
			var param = new
			{
				ParentNode = parentNode,
				SearchDisplayCode = "%" + (searchDisplayCode ?? string.Empty).Replace("$", "$$").Replace("%", "$%").Replace("_", "$_") + "%",
				SearchName = "%" + (searchName ?? string.Empty).Replace("$", "$$").Replace("%", "$%").Replace("_", "$_") + "%",
				SearchStandardName = "%" + (searchStandardName ?? string.Empty).Replace("$", "$$").Replace("%", "$%").Replace("_", "$_") + "%"
			};

			// SQLite's LIKE ignores case only for ASCII letters by default, and this search does
			// not use the collation bound by the exact-word Select.
			return Connection.Query<BasicUnitPriceListDBEntity>(query.ToString(), param);
		}

		#endregion

		//▲===================================================================================
	}
}
