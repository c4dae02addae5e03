/*
 * Manages the tree of rows in M_OriginalBasicUnitPriceHierarchies: it creates the table, inserts
 * and updates rows, reads rows by category code, by parent or all at once, and deletes rows by
 * code. Each row points to its parent through ParentNode and is keyed by Node, and GetMaxNode
 * reports the current highest Node. ElementType separates row kinds, and value 1 is the kind the
 * category code lookup selects. CreateTable must run before the other methods, and Regist inserts
 * values in the column order that CreateTable declares.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Data.SQLite;

using Dapper;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 独自単価集計区分階層情報の検索を行うDao。
    /// </summary>
    public class OriginalBasicUnitPriceHierarchyDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">単価地区DBの接続コネクション</param>
        public OriginalBasicUnitPriceHierarchyDao(SQLiteConnection connection) : base(connection)
        {

        }

        /// <summary>
        /// ノードの最大値を取得する。
        /// </summary>
        /// <returns>ノードの最大値</returns>
        public int GetMaxNode()
        {
            // MAX always yields exactly one row, so First never runs out of rows; on an empty
            // table that row holds NULL.
            var query = new StringBuilder();
            query.Append(@"SELECT");
            query.Append(@" MAX(MBUPH.Node)");
            query.Append(@" FROM M_OriginalBasicUnitPriceHierarchies MBUPH");

            return Connection.Query<int?>(query.ToString()).First() ?? 0;
            
        }

        /// <summary>
        /// 単価集計区分の階層情報テーブル作成。
        /// </summary>
        internal void CreateTable()
        {
            var query = new StringBuilder();
            // There is no IF NOT EXISTS, so this fails when the table is already present and is
            // meant for a database that lacks it.
            query.Append(@" CREATE TABLE  M_OriginalBasicUnitPriceHierarchies(");
            // The type name INTERGER contains INT, so SQLite gives these columns integer affinity.
            // Because the name is not exactly INTEGER, Node does not become an alias of the rowid
            // and is an ordinary unique primary key.
            query.Append(@" Node INTERGER NOT NULL PRIMARY KEY,");
            query.Append(@" ParentNode INTERGER NOT NULL,");
            query.Append(@" ElementType INTERGER NOT NULL,");
            query.Append(@" CategoryCode TEXT ,");
            query.Append(@" CategoryName TEXT ,");
            query.Append(@" BasicUnitPriceCode TEXT,");
            query.Append(@" DisplayOrder INTERGER NOT NULL);");

            Connection.Execute(query.ToString());

        }

        /// <summary>
        /// 単価集計区分の階層テーブルデータ登録を行う。
        /// </summary>
        /// <param name="registData">登録を行うデータ</param>
        internal void Regist(IEnumerable<BasicUnitPriceHierarchyDBEntity> registData)
        {
            // VALUES is positional with no column list, so the seven parameters must stay in the
            // same order as the columns in CreateTable.
            var query = @"INSERT INTO M_OriginalBasicUnitPriceHierarchies VALUES(" +
                @"@Node, " +
                @"@ParentNode, " +
                @"@ElementType, " +
                @"@CategoryCode, " +
                @"@CategoryName, " +
                @"@BasicUnitPriceCode, " +
                @"@DisplayOrder); ";

            // Each record is its own INSERT. A duplicate Node breaks the primary key and throws,
            // and rows inserted before it stay unless the caller wraps the call in a transaction.
            foreach (var insertRecord in registData)
            {
                var parameters = new
                {
                    Node = insertRecord.Node,
                    ParentNode = insertRecord.ParentNode,
                    ElementType = insertRecord.ElementType,
                    CategoryCode = insertRecord.CategoryCode,
                    CategoryName = insertRecord.CategoryName,
                    BasicUnitPriceCode = insertRecord.BasicUnitPriceCode,
                    DisplayOrder = insertRecord.DisplayOrder,
                };
                Connection.Execute(query, parameters);
            }
        }

        /// <summary>
        /// 単価集計区分の階層テーブルのデータを更新する。
        /// </summary>
        /// <param name="registData">更新を行うデータ</param>
        internal void UpdateRecord(IEnumerable<BasicUnitPriceHierarchyDBEntity> registData)
        {
            // Only ParentNode and CategoryName change; Node, ElementType, both codes and
            // DisplayOrder keep their values.
            var queryString = new StringBuilder();
            queryString.Append(@"UPDATE M_OriginalBasicUnitPriceHierarchies");
            queryString.Append(@" SET");
            queryString.Append(@" ParentNode = @ParentNode,");
            queryString.Append(@" CategoryName = @CategoryName");
            // A row matches on either code. For a record with BasicUnitPriceCode A and
            // CategoryCode null, CategoryCode = NULL is never true, so only rows whose
            // BasicUnitPriceCode is A are updated. If both codes are set, rows matching either one
            // are updated. When nothing matches, nothing is updated and no error is raised.
            queryString.Append(@" WHERE BasicUnitPriceCode = @BasicUnitPriceCode");
            queryString.Append(@" OR CategoryCode = @CategoryCode");
            var query = queryString.ToString();

            foreach (var updateRecord in registData)
            {
                var parameters = new
                {
                    ParentNode = updateRecord.ParentNode,
                    CategoryName = updateRecord.CategoryName,
                    BasicUnitPriceCode = updateRecord.BasicUnitPriceCode,
                    CategoryCode = updateRecord.CategoryCode,
                };
                Connection.Execute(query, parameters);
            }
        }

        /// <summary>
        /// 単価集計区分の階層情報を区分コードから取得する。
        /// </summary>
        /// <param name="categoryCode">取得対象の区分コード</param>
        /// <returns>単価集計区分の階層情報</returns>
        public BasicUnitPriceHierarchyDBEntity SelectFromCategoryCode(string categoryCode)
        {
            var query = new StringBuilder();
            query.Append(@"SELECT");
            query.Append(@" MBUPH.Node AS Node,");
            query.Append(@" MBUPH.ParentNode AS ParentNode,");
            query.Append(@" MBUPH.ElementType AS ElementType,");
            query.Append(@" MBUPH.CategoryCode AS CategoryCode,");
            query.Append(@" MBUPH.CategoryName AS CategoryName,");
            query.Append(@" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            query.Append(@" MBUPH.DisplayOrder AS DisplayOrder");
            query.Append(@" FROM M_OriginalBasicUnitPriceHierarchies MBUPH");
            query.Append(@" WHERE MBUPH.CategoryCode = @categoryCode");
            // The literal '1' is text, but the column has integer affinity, so SQLite converts the
            // literal to a number before comparing and rows stored with ElementType 1 match.
            query.Append(@" AND MBUPH.ElementType = '1'");
            query.Append(@" ORDER BY MBUPH.DisplayOrder");

            var parameters = new
            {
                categoryCode = categoryCode,
            };

            // Several rows can share a code. The one with the smallest DisplayOrder is returned,
            // or null when none match.
            return Connection.Query<BasicUnitPriceHierarchyDBEntity>(query.ToString(), parameters).FirstOrDefault();
        }

        /// <summary>
        /// 単価集計区分の階層情報をリストで取得する。
        /// </summary>
        /// <param name="parentNode">親ノード</param>
        /// <param name="elementType">要素タイプ</param>
        /// <returns>単価集計区分の階層情報リスト</returns>
        public IEnumerable<BasicUnitPriceHierarchyDBEntity> SelectList(long parentNode, short elementType)
        {
            var query = new StringBuilder();
            query.Append(@"SELECT");
            query.Append(@" MBUPH.Node AS Node,");
            query.Append(@" MBUPH.ParentNode AS ParentNode,");
            query.Append(@" MBUPH.ElementType AS ElementType,");
            query.Append(@" MBUPH.CategoryCode AS CategoryCode,");
            query.Append(@" MBUPH.CategoryName AS CategoryName,");
            query.Append(@" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            query.Append(@" MBUPH.DisplayOrder AS DisplayOrder");
            query.Append(@" FROM M_OriginalBasicUnitPriceHierarchies MBUPH");
            query.Append(@" WHERE MBUPH.ParentNode = @ParentNode");
            query.Append(@" AND MBUPH.ElementType = @elementType");
            // The condition Node > ParentNode drops any row whose Node is not above its parent,
            // including a row that points at itself. For parentNode 0, a row with Node 0 and
            // ParentNode 0 is skipped, while a row with Node 5 and ParentNode 0 is returned.
            query.Append(@" AND MBUPH.Node > @ParentNode");
            query.Append(@" ORDER BY MBUPH.DisplayOrder");

            var parameters = new
            {
                ParentNode = parentNode,
                elementType = elementType,
            };

            return Connection.Query<BasicUnitPriceHierarchyDBEntity>(query.ToString(), parameters);
        }

        /// <summary>
        /// 単価集計区分の階層情報リストを取得する。
        /// </summary>
        /// <returns>単価集計区分の階層情報リスト</returns>
        public IEnumerable<BasicUnitPriceHierarchyDBEntity> SelectAll()
        {
            var query = new StringBuilder();
            query.Append(@"SELECT");
            query.Append(@" MBUPH.Node AS Node,");
            query.Append(@" MBUPH.ParentNode AS ParentNode,");
            query.Append(@" MBUPH.ElementType AS ElementType,");
            query.Append(@" MBUPH.CategoryCode AS CategoryCode,");
            query.Append(@" MBUPH.CategoryName AS CategoryName,");
            query.Append(@" MBUPH.BasicUnitPriceCode AS BasicUnitPriceCode,");
            query.Append(@" MBUPH.DisplayOrder AS DisplayOrder");
            query.Append(@" FROM M_OriginalBasicUnitPriceHierarchies MBUPH");
            // Sorting by ParentNode first groups siblings together, and each group is in display
            // order.
            query.Append(@" ORDER BY MBUPH.ParentNode, MBUPH.DisplayOrder");
            return Connection.Query<BasicUnitPriceHierarchyDBEntity>(query.ToString());
        }

        /// <summary>
        /// 独自単価名称IDを指定して、単価集計区分の階層情報テーブルのデータを削除する。
        /// </summary>
        /// <param name="deleteCodeList">削除対象コードリスト</param>
        public void DeleteRecord(IEnumerable<string> deleteCodeList)
        {
            var query = new StringBuilder();
            query.Append(@" DELETE");
            query.Append(@" FROM M_OriginalBasicUnitPriceHierarchies");
            // Dapper expands the array into one parameter per code for each IN list. An empty list
            // matches no rows, and a null list throws in ToArray before any SQL runs.
            query.Append(@" WHERE BasicUnitPriceCode in @parameters");
            // Each code is checked against both columns, so it removes price rows and category
            // rows that carry it. Rows under a removed category are not touched by this statement.
            query.Append(@" OR CategoryCode in @parameters");

            var parameters = new
            {
                parameters = deleteCodeList.ToArray()
            };

            Connection.Execute(query.ToString(), parameters);
        }
    }
}
