/*
 * Maintains M_ConstructionPackageConditions, the rows holding the conditions and their choices for
 * each construction package. Rows are grouped by year, month, revision, orderer category code and
 * standard category code, and then by ConstructionPackageCode. Select reads every package of one
 * group at once, while Delete narrows to a single ConstructionPackageCode. The three insert paths
 * differ in how DisplayOrder is set and how many rows go into each statement. Insert computes
 * DisplayOrder in SQL from the rows already stored, CopyInsert writes the entity's value, and
 * BulkInsert writes many rows with their own values in one statement. Every statement runs through
 * Dapper on the connection kept by BaseDao.
 */
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Commons;
using Privizo.MariaDB.Dao.Bases;
using Dapper;
using System;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    // メンテナンスモードの特定工種工事パッケージ毎の条件選択肢のDao.
    public class ConstructionPackageConditionDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao; every statement in this class runs on it.
        /// </summary>
        public ConstructionPackageConditionDao(MySqlConnection connection) : base(connection)
        { }

        // 特定工種工事パッケージ毎の条件選択肢を全て取得する.
        public List<ConstructionPackageConditionDBEntity> Select(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision,
                                                                 string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
        {
            // Returns the condition rows of every ConstructionPackageCode under the five-part key.
            // The query has no ORDER BY, so the database decides the order of the returned list. A
            // caller that needs the rows in DisplayOrder or node order has to sort the list
            // itself.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" ConstructionPackageYear,");
            sql.Append(" ConstructionPackageMonth,");
            sql.Append(" ConstructionPackageRevision,");
            sql.Append(" ConstructionPackageOrdererCategoryCode,");
            sql.Append(" ConstructionPackageStandardCategoryCode,");
            sql.Append(" ConstructionPackageCode,");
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
            sql.Append(" FROM M_ConstructionPackageConditions");
            // The AND terms list the key columns in the reverse order of the parameter object.
            // This does not change the result, because the order of AND terms does not matter and
            // binding is by name, not by position.
            sql.Append(" WHERE ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,                  // 特定工種工事パッケージ作成物件_年
                ConstructionPackageMonth = constructionPackageMonth,                // 特定工種工事パッケージ作成物件_月
                ConstructionPackageRevision = constructionPackageRevision,          // 特定工種工事パッケージ作成物件_歴
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,        // 特定工種工事パッケージ発注者区分コード
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,      // 歩掛協会区分コード
            };

            // Each selected column is mapped onto the entity property with the same name. When
            // nothing matches, the result is an empty list rather than null.
            return Connection.Query<ConstructionPackageConditionDBEntity>(sql.ToString(), param).ToList();
        }

        // 指定した特定工種工事パッケージ毎の条件選択肢を登録する.
        public int Insert(ConstructionPackageConditionDBEntity entity)
        {
            var sql = new StringBuilder();
            // There is no column list, so the 22 values below fill the table's columns in their
            // defined order. Adding, removing or reordering a table column needs the same change
            // here, in CopyInsert and in BulkInsert.
            sql.Append("INSERT INTO M_ConstructionPackageConditions");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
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
            // DisplayOrder is computed in SQL as one past the largest DisplayOrder among the
            // matching rows, and ParentNode decides which rows match. When ParentNode is 0, every
            // row of the same package with ParentNode 0 counts, whatever its ConditionCode.
            // Otherwise only rows with the same ParentNode and the same ConditionCode count.
            if (entity.ParentNode == 0)
            {
                // For example, if the package already holds rows with ParentNode 0 and
                // DisplayOrder 1 and 2, the new row gets 3. For the first such row MAX is NULL,
                // and COALESCE gives 1.
                sql.Append(" (SELECT");
                sql.Append(" COALESCE(MAX(MCPC.DisplayOrder) + 1, 1) AS DisplayOrder");
                sql.Append(" FROM M_ConstructionPackageConditions MCPC");
                sql.Append(" WHERE MCPC.ParentNode = @ParentNode");
                sql.Append(" AND MCPC.ConstructionPackageCode = @ConstructionPackageCode");
                sql.Append(" AND MCPC.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
                sql.Append(" AND MCPC.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
                sql.Append(" AND MCPC.ConstructionPackageRevision = @ConstructionPackageRevision");
                sql.Append(" AND MCPC.ConstructionPackageMonth = @ConstructionPackageMonth");
                sql.Append(" AND MCPC.ConstructionPackageYear = @ConstructionPackageYear),");
            }
            else
            {
                // For example, a new row with ParentNode 5 and ConditionCode C gets 2 when the
                // only stored row with ParentNode 5 and ConditionCode C has DisplayOrder 1. This
                // holds even if rows of other condition codes under node 5 have higher orders.
                sql.Append(" (SELECT");
                sql.Append(" COALESCE(MAX(MCPC.DisplayOrder) + 1, 1) AS DisplayOrder");
                sql.Append(" FROM M_ConstructionPackageConditions MCPC");
                sql.Append(" WHERE MCPC.ParentNode = @ParentNode");
                sql.Append(" AND MCPC.ConditionCode = @ConditionCode");
                sql.Append(" AND MCPC.ConstructionPackageCode = @ConstructionPackageCode");
                sql.Append(" AND MCPC.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
                sql.Append(" AND MCPC.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
                sql.Append(" AND MCPC.ConstructionPackageRevision = @ConstructionPackageRevision");
                sql.Append(" AND MCPC.ConstructionPackageMonth = @ConstructionPackageMonth");
                sql.Append(" AND MCPC.ConstructionPackageYear = @ConstructionPackageYear),");
            }
            // Both branches end their subquery with a comma, so these last three values continue
            // the same VALUES list.
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,                           // 特定工種工事パッケージ作成物件_年
                ConstructionPackageMonth = entity.ConstructionPackageMonth,                         // 特定工種工事パッケージ作成物件_月
                ConstructionPackageRevision = entity.ConstructionPackageRevision,                   // 特定工種工事パッケージ作成物件_歴
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,     // 特定工種工事パッケージ発注者区分コード
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,   // 歩掛協会区分コード
                ConstructionPackageCode = entity.ConstructionPackageCode,                           // 特定工種工事パッケージ番号
                ConditionCode = entity.ConditionCode,                                               // 特定工種工事パッケージ条件コード
                Node = entity.Node,                                                                 // 特定工種工事パッケージ条件ノード番号
                ParentNode = entity.ParentNode,                                                     // 特定工種工事パッケージ条件親ノード番号
                ConditionItemDisplayCode = entity.ConditionItemDisplayCode,                         // 特定工種工事パッケージ条件選択肢表示コード
                ConditionItemCode = entity.ConditionItemCode,                                       // 特定工種工事パッケージ条件選択肢コード
                ConditionTitle = entity.ConditionTitle,                                             // 特定工種工事パッケージ条件選択肢表示条件名
                ConditionTitleAlias = entity.ConditionTitleAlias,                                   // 特定工種工事パッケージ条件選択肢参照条件名
                InputType = entity.InputType,                                                       // 条件選択肢入力種別
                ConditionConvertData = entity.ConditionConvertData,                                 // テーブルデータ参照条件
                RecommendFormula = entity.RecommendFormula,                                         // おすすめ算出式
                CanNotPDFMatching = entity.CanNotPDFMatching,                                       // PDF工事価格明細と突き合わせ不可？
                Annotation = entity.Annotation,                                                     // 注釈
                DisplayOrder = entity.DisplayOrder,                                                 // 表示順番
                Enabled = entity.Enabled,                                                           // 有効フラグ
                UpdateUserCode = entity.UpdateUserCode,                                             // 最終更新者
                UpdateTimestamp = entity.UpdateTimestamp,                                           // 最終更新日

            };

            return Connection.Execute(sql.ToString(), param);
        }

        // 指定した特定工種工事パッケージ毎の条件選択肢を登録する.(順番有り)
        public int CopyInsert(ConstructionPackageConditionDBEntity entity)
        {
            // Inserts one row with every value taken from the entity, including DisplayOrder, so a
            // copied set of conditions keeps the order it had. The value list matches Insert
            // position for position, except that the DisplayOrder slot is a placeholder instead of
            // a subquery.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_ConstructionPackageConditions");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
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
                ConstructionPackageYear = entity.ConstructionPackageYear,                           // 特定工種工事パッケージ作成物件_年
                ConstructionPackageMonth = entity.ConstructionPackageMonth,                         // 特定工種工事パッケージ作成物件_月
                ConstructionPackageRevision = entity.ConstructionPackageRevision,                   // 特定工種工事パッケージ作成物件_歴
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,     // 特定工種工事パッケージ発注者区分コード
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,   // 歩掛協会区分コード
                ConstructionPackageCode = entity.ConstructionPackageCode,                           // 特定工種工事パッケージ番号
                ConditionCode = entity.ConditionCode,                                               // 特定工種工事パッケージ条件コード
                Node = entity.Node,                                                                 // 特定工種工事パッケージ条件ノード番号
                ParentNode = entity.ParentNode,                                                     // 特定工種工事パッケージ条件親ノード番号
                ConditionItemDisplayCode = entity.ConditionItemDisplayCode,                         // 特定工種工事パッケージ条件選択肢表示コード
                ConditionItemCode = entity.ConditionItemCode,                                       // 特定工種工事パッケージ条件選択肢コード
                ConditionTitle = entity.ConditionTitle,                                             // 特定工種工事パッケージ条件選択肢表示条件名
                ConditionTitleAlias = entity.ConditionTitleAlias,                                   // 特定工種工事パッケージ条件選択肢参照条件名
                InputType = entity.InputType,                                                       // 条件選択肢入力種別
                ConditionConvertData = entity.ConditionConvertData,                                 // テーブルデータ参照条件
                RecommendFormula = entity.RecommendFormula,                                         // おすすめ算出式
                CanNotPDFMatching = entity.CanNotPDFMatching,                                       // PDF工事価格明細と突き合わせ不可？
                Annotation = entity.Annotation,                                                     // 注釈
                DisplayOrder = entity.DisplayOrder,                                                 // 表示順番
                Enabled = entity.Enabled,                                                           // 有効フラグ
                UpdateUserCode = entity.UpdateUserCode,                                             // 最終更新者
                UpdateTimestamp = entity.UpdateTimestamp,                                           // 最終更新日

            };

            return Connection.Execute(sql.ToString(), param);
        }

        // 指定した特定工種工事パッケージ毎の条件選択肢を一括登録する.
        public int BulkInsert(List<ConstructionPackageConditionDBEntity> entityList)
        {
            // An empty list returns 0 before any SQL is built, because an INSERT with no row
            // tuples after VALUES is not valid SQL. A null list makes Any throw
            // ArgumentNullException.
            if (!entityList.Any())
            {
                return 0;
            }

            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_ConstructionPackageConditions");
            sql.Append(" VALUES ");
            // Values go into a DynamicParameters bag under generated names instead of an anonymous
            // object, because every row needs its own distinct set of placeholders.
            var param = new DynamicParameters();
            var parameterIndex = 0;
            // bind stores one value under the next name (p0, p1, p2, and so on) and returns the
            // placeholder to put in the SQL. It captures parameterIndex, so the names keep
            // counting across rows. With 22 values per row, the first row uses p0 to p21 and the
            // second uses p22 to p43. The postfix ++ builds the name from the current index before
            // raising it.
            Func<object, string> bind = value =>
            {
                var name = "p" + parameterIndex++;
                param.Add(name, value);
                return "@" + name;
            };
            // isFirst puts the separating comma before every row tuple except the first, which
            // gives "(...),", a newline, then "(...)", with no trailing comma.
            var isFirst = true;
            foreach (var entity in entityList)
            {
                if (!isFirst)
                {
                    sql.AppendLine(",");
                }
                sql.Append("(");
                // The bind calls must stay in the same order as the table's columns, because there
                // is no column list and each tuple is filled by position.
                sql.Append("  " + bind(entity.ConstructionPackageYear));
                sql.Append(", " + bind(entity.ConstructionPackageMonth));
                sql.Append(", " + bind(entity.ConstructionPackageRevision));
                sql.Append(", " + bind(entity.ConstructionPackageOrdererCategoryCode));
                sql.Append(", " + bind(entity.ConstructionPackageStandardCategoryCode));
                sql.Append(", " + bind(entity.ConstructionPackageCode));
                sql.Append(", " + bind(entity.ConditionCode));
                sql.Append(", " + bind(entity.Node));
                sql.Append(", " + bind(entity.ParentNode));
                sql.Append(", " + bind(entity.ConditionItemDisplayCode));
                sql.Append(", " + bind(entity.ConditionItemCode));
                sql.Append(", " + bind(entity.ConditionTitle));
                sql.Append(", " + bind(entity.ConditionTitleAlias));
                sql.Append(", " + bind(entity.InputType));
                sql.Append(", " + bind(entity.ConditionConvertData));
                sql.Append(", " + bind(entity.RecommendFormula));
                // CanNotPDFMatching and Enabled are passed through QueryHelper.ConvertBoolToInt
                // before binding, whereas Insert and CopyInsert hand these two flags to Dapper as
                // they are.
                sql.Append(", " + bind(QueryHelper.ConvertBoolToInt(entity.CanNotPDFMatching)));
                sql.Append(", " + bind(entity.Annotation));
                // DisplayOrder is written as given, as in CopyInsert; nothing in this method
                // recomputes it.
                sql.Append(", " + bind(entity.DisplayOrder));
                sql.Append(", " + bind(QueryHelper.ConvertBoolToInt(entity.Enabled)));
                sql.Append(", " + bind(entity.UpdateUserCode));
                sql.Append(", " + bind(entity.UpdateTimestamp));
                sql.Append(")");
                isFirst = false;
            }

            // The whole list is sent as one statement in one round trip. The count returned is the
            // total number of rows inserted across all tuples.
            return Connection.Execute(sql.ToString(), param);
        }

        // 指定した特定工種工事パッケージ毎の条件選択肢を削除する.
        public int Delete(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode,
                          string constructionPackageStandardCategoryCode, string constructionPackageCode)
        {
            // Removes every condition row of one ConstructionPackageCode under the five-part key,
            // across all nodes and condition codes. The return value is the number of rows
            // removed, or 0 when nothing matched.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_ConstructionPackageConditions");
            sql.Append(" WHERE ConstructionPackageCode = @ConstructionPackageCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,                  // 特定工種工事パッケージ作成物件_年
                ConstructionPackageMonth = constructionPackageMonth,                // 特定工種工事パッケージ作成物件_月
                ConstructionPackageRevision = constructionPackageRevision,          // 特定工種工事パッケージ作成物件_歴
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,        // 特定工種工事パッケージ発注者区分コード
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,      // 歩掛協会区分コード
                ConstructionPackageCode = constructionPackageCode,                  // 特定工種工事パッケージ番号
            };

            return Connection.Execute(sql.ToString(), param);
        }

    }
}
