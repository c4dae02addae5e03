/*
 * Reads and writes condition rows in M_YardstickConditions. Rows are grouped per yardstick code
 * within a scope of year, month, revision, orderer category code and standard category code, and
 * are linked to each other by Node and ParentNode. Select loads a scope's rows, and Insert adds
 * one row while numbering its DisplayOrder among rows sharing its parent. CopyInsert and
 * BulkInsert write rows with the DisplayOrder they already carry; BulkInsert packs many rows into
 * one statement, naming parameters through AddParameter. Delete removes all rows of one yardstick
 * code. All statements go through Dapper on the base class's connection.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Commons;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// YardstickConditionのDAOクラスです。
    /// </summary>
    public class YardstickConditionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="connection">コネクション</param>
        public YardstickConditionDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 条件設定を取得します。
        /// </summary>
        /// <param name="yardstickYear">目安額年度</param>
        /// <param name="yardstickMonth">目安額月</param>
        /// <param name="yardstickRevision">リビジョン</param>
        /// <param name="yardstickOrdererCategoryCode">目安額発注区分コード</param>
        /// <param name="yardstickStandardCategoryCode">目安額積算区分コード</param>
        /// <returns>YardstickConditionのリスト</returns>
        public List<YardstickConditionDBEntity> Select(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // The result holds the conditions of every yardstick code in the scope. The order in
            // which the five keys appear in WHERE does not change which rows match.
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" YardstickYear,");
            sql.Append(" YardstickMonth,");
            sql.Append(" YardstickRevision,");
            sql.Append(" YardstickOrdererCategoryCode,");
            sql.Append(" YardstickStandardCategoryCode,");
            sql.Append(" YardstickCode,");
            sql.Append(" ConditionCode,");
            sql.Append(" Node,");
            sql.Append(" ParentNode,");
            sql.Append(" ConditionItemDisplayCode,");
            sql.Append(" ConditionItemCode,");
            sql.Append(" ConditionTitle,");
            sql.Append(" ConditionTitleAlias,");
            sql.Append(" InputType,");
            sql.Append(" ConditionConvertData,");
            sql.Append(" RecommendFormula,");
            sql.Append(" CanNotPDFMatching,");
            sql.Append(" Annotation,");
            sql.Append(" DisplayOrder,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_YardstickConditions");
            sql.Append(" WHERE YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            // No ORDER BY follows, so the server decides the row order. A caller that needs
            // DisplayOrder or parent-child order has to sort the list itself.
            sql.Append(" AND YardstickYear = @YardstickYear");

            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
            };

            // Dapper maps each selected column to the entity property of the same name. An empty
            // scope gives an empty list.
            return Connection.Query<YardstickConditionDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 条件設定を登録します。
        /// </summary>
        /// <param name="entity">YardstickConditionDBEntity</param>
        /// <returns>戻り値</returns>
        public int Insert(YardstickConditionDBEntity entity)
        {
            // There are 22 positional values with no column list, so their order must follow the
            // table's column order. The DisplayOrder slot is filled by one of the two subqueries
            // below.
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_YardstickConditions");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @Node,");
            sql.Append(" @ParentNode,");
            sql.Append(" @ConditionItemDisplayCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @ConditionTitle,");
            sql.Append(" @ConditionTitleAlias,");
            sql.Append(" @InputType,");
            sql.Append(" @ConditionConvertData,");
            sql.Append(" @RecommendFormula,");
            sql.Append(" @CanNotPDFMatching,");
            sql.Append(" @Annotation,");

            // A ParentNode of 0 marks a top-level row. Such a row is numbered among other rows
            // with ParentNode 0 of the same yardstick code in the scope. There is no ConditionCode
            // filter, so top-level rows share one sequence across condition codes. Example: if the
            // yardstick code's top-level rows hold orders 1 and 2, a new top-level row gets 3,
            // whatever its ConditionCode.
            if (entity.ParentNode == 0)
            {
                sql.Append(" (SELECT");
                sql.Append(" COALESCE(MAX(MYC.DisplayOrder) + 1, 1) AS DisplayOrder");
                sql.Append(" FROM M_YardstickConditions MYC");
                sql.Append(" WHERE MYC.ParentNode = @ParentNode");
                sql.Append(" AND MYC.YardstickCode = @YardstickCode");
                sql.Append(" AND MYC.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
                sql.Append(" AND MYC.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
                sql.Append(" AND MYC.YardstickRevision = @YardstickRevision");
                sql.Append(" AND MYC.YardstickMonth = @YardstickMonth");
                sql.Append(" AND MYC.YardstickYear = @YardstickYear),");
            }
            else
            {
                // A child row is numbered among rows with the same ParentNode and the same
                // ConditionCode under the yardstick code in the scope. Example: if ParentNode 5 in
                // condition code X already has children ordered 1 and 2, the new child gets 3. The
                // first child under a parent gets 1 through COALESCE.
                sql.Append(" (SELECT");
                sql.Append(" COALESCE(MAX(MYC.DisplayOrder) + 1, 1) AS DisplayOrder");
                sql.Append(" FROM M_YardstickConditions MYC");
                sql.Append(" WHERE MYC.ParentNode = @ParentNode");
                sql.Append(" AND MYC.ConditionCode = @ConditionCode");
                sql.Append(" AND MYC.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
                sql.Append(" AND MYC.YardstickCode = @YardstickCode");
                sql.Append(" AND MYC.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
                sql.Append(" AND MYC.YardstickRevision = @YardstickRevision");
                sql.Append(" AND MYC.YardstickMonth = @YardstickMonth");
                sql.Append(" AND MYC.YardstickYear = @YardstickYear),");
            }

            // These three values close the VALUES list. Each subquery branch above ends with its
            // own comma, so neither branch may drop it.
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                ConditionCode = entity.ConditionCode,
                Node = entity.Node,
                ParentNode = entity.ParentNode,
                ConditionItemDisplayCode = entity.ConditionItemDisplayCode,
                ConditionItemCode = entity.ConditionItemCode,
                ConditionTitle = entity.ConditionTitle,
                ConditionTitleAlias = entity.ConditionTitleAlias,
                InputType = entity.InputType,
                ConditionConvertData = entity.ConditionConvertData,
                RecommendFormula = entity.RecommendFormula,
                CanNotPDFMatching = entity.CanNotPDFMatching,
                Annotation = entity.Annotation,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count Dapper reports, which is 1 when the row is added.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 条件設定を複製登録をします。
        /// </summary>
        /// <param name="entity">YardstickConditionDBEntity</param>
        /// <returns>戻り値</returns>
        public int CopyInsert(YardstickConditionDBEntity entity)
        {
            // Copies the row as given, including Node, ParentNode and DisplayOrder, so a copied
            // set keeps its links and order. There is no ON DUPLICATE KEY clause, so a row whose
            // key already exists is not merged.
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_YardstickConditions");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @Node,");
            sql.Append(" @ParentNode,");
            sql.Append(" @ConditionItemDisplayCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @ConditionTitle,");
            sql.Append(" @ConditionTitleAlias,");
            sql.Append(" @InputType,");
            sql.Append(" @ConditionConvertData,");
            sql.Append(" @RecommendFormula,");
            sql.Append(" @CanNotPDFMatching,");
            sql.Append(" @Annotation,");
            sql.Append(" @DisplayOrder,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                ConditionCode = entity.ConditionCode,
                Node = entity.Node,
                ParentNode = entity.ParentNode,
                ConditionItemDisplayCode = entity.ConditionItemDisplayCode,
                ConditionItemCode = entity.ConditionItemCode,
                ConditionTitle = entity.ConditionTitle,
                ConditionTitleAlias = entity.ConditionTitleAlias,
                InputType = entity.InputType,
                ConditionConvertData = entity.ConditionConvertData,
                RecommendFormula = entity.RecommendFormula,
                CanNotPDFMatching = entity.CanNotPDFMatching,
                Annotation = entity.Annotation,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 条件設定を一括登録を行います。
        /// </summary>
        /// <param name="entityList">YardstickConditionDBEntityのリスト</param>
        /// <returns>戻り値</returns>
        public int BulkInsert(List<YardstickConditionDBEntity> entityList)
        {
            // An empty list returns 0 before any SQL is built, because INSERT ... VALUES with no
            // row tuples is not valid SQL. A null list throws from Any.
            if (entityList.Any() == false)
            {
                return 0;
            }

            // All rows go into one INSERT with several VALUES tuples, so the whole list is written
            // in a single statement and a single Execute call.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickConditions");
            sql.Append(" VALUES ");

            // DynamicParameters collects every row's values under names made unique by the row
            // index, since one anonymous object cannot hold repeated names.
            var param = new DynamicParameters();
            var index = 0;
            // isFirst keeps the separator off the first tuple, so n rows get n-1 commas.
            var isFirst = true;
            foreach (var entity in entityList)
            {
                if (isFirst == false)
                {
                    // AppendLine adds the comma and a line break between tuples. The parser treats
                    // the line break as whitespace.
                    sql.AppendLine(",");
                }

                sql.Append("(");
                // Each call registers the value under the name plus the row index and returns the
                // placeholder. Example: for the third row (index 2), this adds YardstickYear2 and
                // writes @YardstickYear2. Each row binds 22 values in the same positional column
                // order as Insert, so 100 rows bind 2200 parameters.
                sql.Append("  " + AddParameter(param, "YardstickYear", index, entity.YardstickYear));
                sql.Append(", " + AddParameter(param, "YardstickMonth", index, entity.YardstickMonth));
                sql.Append(", " + AddParameter(param, "YardstickRevision", index, entity.YardstickRevision));
                sql.Append(", " + AddParameter(param, "YardstickOrdererCategoryCode", index, entity.YardstickOrdererCategoryCode));
                sql.Append(", " + AddParameter(param, "YardstickStandardCategoryCode", index, entity.YardstickStandardCategoryCode));
                sql.Append(", " + AddParameter(param, "YardstickCode", index, entity.YardstickCode));
                sql.Append(", " + AddParameter(param, "ConditionCode", index, entity.ConditionCode));
                sql.Append(", " + AddParameter(param, "Node", index, entity.Node));
                sql.Append(", " + AddParameter(param, "ParentNode", index, entity.ParentNode));
                sql.Append(", " + AddParameter(param, "ConditionItemDisplayCode", index, entity.ConditionItemDisplayCode));
                sql.Append(", " + AddParameter(param, "ConditionItemCode", index, entity.ConditionItemCode));
                sql.Append(", " + AddParameter(param, "ConditionTitle", index, entity.ConditionTitle));
                sql.Append(", " + AddParameter(param, "ConditionTitleAlias", index, entity.ConditionTitleAlias));
                sql.Append(", " + AddParameter(param, "InputType", index, entity.InputType));
                sql.Append(", " + AddParameter(param, "ConditionConvertData", index, entity.ConditionConvertData));
                sql.Append(", " + AddParameter(param, "RecommendFormula", index, entity.RecommendFormula));
                // CanNotPDFMatching and Enabled go through ConvertBoolToInt here. Insert and
                // CopyInsert bind the entity values directly.
                sql.Append(", " + AddParameter(param, "CanNotPDFMatching", index, entity.CanNotPDFMatching.ConvertBoolToInt()));
                sql.Append(", " + AddParameter(param, "Annotation", index, entity.Annotation));
                // DisplayOrder is taken from the entity. Unlike Insert, nothing is numbered in the
                // database, so the caller supplies each row's final order.
                sql.Append(", " + AddParameter(param, "DisplayOrder", index, entity.DisplayOrder));
                sql.Append(", " + AddParameter(param, "Enabled", index, entity.Enabled.ConvertBoolToInt()));
                sql.Append(", " + AddParameter(param, "UpdateUserCode", index, entity.UpdateUserCode));
                sql.Append(", " + AddParameter(param, "UpdateTimestamp", index, entity.UpdateTimestamp));
                sql.Append(")");

                isFirst = false;
                // index advances once per row so that the next row's parameter names differ from
                // this row's.
                index++;
            }

            // Returns the affected-row count Dapper reports for the whole multi-row statement.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 行番号付きのパラメータを追加し、SQL上のパラメータ名を返します。
        /// </summary>
        /// <param name="param">パラメータ</param>
        /// <param name="name">項目名</param>
        /// <param name="index">行番号</param>
        /// <param name="value">値</param>
        /// <returns>パラメータ名</returns>
        private static string AddParameter(DynamicParameters param, string name, int index, object value)
        {
            // Appends the index with no separator. Example: name Node with index 10 gives Node10,
            // and row 11 would use Node11.
            var parameterName = name + index.ToString();
            param.Add(parameterName, value);
            // The returned text carries the @ prefix used in the SQL, while the name stored in
            // param has none. Dapper matches the two.
            return "@" + parameterName;
        }

        /// <summary>
        /// 条件設定を削除をします。
        /// </summary>
        /// <param name="yardstickYear">目安額年度</param>
        /// <param name="yardstickMonth">目安額月</param>
        /// <param name="yardstickRevision">リビジョン</param>
        /// <param name="yardstickOrdererCategoryCode">目安額発注区分コード</param>
        /// <param name="yardstickStandardCategoryCode">目安額積算区分コード</param>
        /// <param name="yardstickCode">目安額区分コード</param>
        /// <returns>戻り値</returns>
        public int Delete(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string yardstickCode)
        {
            // There is no ConditionCode, Node or ParentNode filter, so every condition row of the
            // yardstick code in the scope is removed, top-level rows and children alike.
            var sql = new StringBuilder();

            sql.Append("DELETE FROM M_YardstickConditions");
            sql.Append(" WHERE YardstickCode = @YardstickCode");
            sql.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickYear = @YardstickYear");

            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickCode = yardstickCode
            };

            // Returns the number of rows removed; 0 means the yardstick code had no conditions in
            // that scope.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
