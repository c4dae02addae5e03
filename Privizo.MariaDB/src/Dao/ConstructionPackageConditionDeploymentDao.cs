/*
 * Reads, inserts and deletes rows of M_ConstructionPackageConditionDeployments. Each row holds a
 * package code, a target price table code and type, target condition and choice codes, a text
 * input value, a basic unit price code, names, unit, quantity and unit price. Rows are keyed first
 * by year, month, revision, orderer category code and standard category code. Select returns every
 * package under that key, while Delete narrows to one ConstructionPackageCode. Each statement is
 * built as text, bound by name through Dapper and run on the connection kept by BaseDao.
 */
using Privizo.MariaDB.Commons;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using Dapper;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    // メンテナンスモードの特定工種工事パッケージ毎の条件配置のDao.
    public class ConstructionPackageConditionDeploymentDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao; Select, Insert and Delete all run on it.
        /// </summary>
        public ConstructionPackageConditionDeploymentDao(MySqlConnection connection) : base(connection)
        { }

        // 特定工種工事パッケージ毎の条件配置を取得する.
        public List<ConstructionPackageConditionDeploymentDBEntity> Select(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision,
                                                                           string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
        {
            // Returns the rows of every ConstructionPackageCode under the five-part key. The CPCD
            // alias only qualifies the column names; the result columns keep their plain names,
            // and Dapper matches those names to the entity's properties. There is no ORDER BY, so
            // this query does not fix the list order. An empty result gives an empty list.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CPCD.ConstructionPackageYear,");
            sql.Append(" CPCD.ConstructionPackageMonth,");
            sql.Append(" CPCD.ConstructionPackageRevision,");
            sql.Append(" CPCD.ConstructionPackageOrdererCategoryCode,");
            sql.Append(" CPCD.ConstructionPackageStandardCategoryCode,");
            sql.Append(" CPCD.ConstructionPackageCode,");
            sql.Append(" CPCD.TargetPriceTableCode,");
            sql.Append(" CPCD.TargetPriceTableType,");
            sql.Append(" CPCD.TargetConditionCode,");
            sql.Append(" CPCD.TargetConditionItemCode,");
            sql.Append(" CPCD.TextInputValue,");
            sql.Append(" CPCD.BasicUnitPriceCode,");
            sql.Append(" CPCD.Name,");
            sql.Append(" CPCD.StandardName,");
            sql.Append(" CPCD.Unit,");
            sql.Append(" CPCD.Quantity,");
            sql.Append(" CPCD.UnitPrice,");
            sql.Append(" CPCD.Enabled,");
            sql.Append(" CPCD.UpdateUserCode,");
            sql.Append(" CPCD.UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageConditionDeployments CPCD");
            // Only the five key columns filter the rows, so the package code, the target price
            // table and the condition codes are not used to narrow the result.
            sql.Append(" WHERE CPCD.ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND CPCD.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND CPCD.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND CPCD.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND CPCD.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,                  // 特定工種工事パッケージ作成物件_年
                ConstructionPackageMonth = constructionPackageMonth,                // 特定工種工事パッケージ作成物件_月
                ConstructionPackageRevision = constructionPackageRevision,          // 特定工種工事パッケージ作成物件_歴
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,        // 特定工種工事パッケージ発注者区分コード
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,      // 歩掛協会区分コード
            };

            return Connection.Query<ConstructionPackageConditionDeploymentDBEntity>(sql.ToString(), param).ToList();
        }

        // 特定工種工事パッケージ毎の条件配置を登録する.
        public int Insert(ConstructionPackageConditionDeploymentDBEntity entity)
        {
            var sql = new StringBuilder();
            // There is no column list, so the 20 values below fill the table's columns in their
            // defined order. The order here must follow the table definition.
            sql.Append("INSERT INTO M_ConstructionPackageConditionDeployments");
            sql.Append(" VALUES (");
            sql.Append(" @ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @TargetPriceTableCode,");
            sql.Append(" @TargetPriceTableType,");
            sql.Append(" @TargetConditionCode,");
            sql.Append(" @TargetConditionItemCode,");
            sql.Append(" @TextInputValue,");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @Name,");
            sql.Append(" @StandardName,");
            sql.Append(" @Unit,");
            // Quantity and UnitPrice are stored exactly as supplied; this method derives no amount
            // from them.
            sql.Append(" @Quantity,");
            sql.Append(" @UnitPrice,");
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
                TargetPriceTableCode = entity.TargetPriceTableCode,                                 // 特定工種工事パッケージ対象価格表コード
                TargetPriceTableType = entity.TargetPriceTableType,                                 // 特定工種工事パッケージ対象価格表種別
                TargetConditionCode = entity.TargetConditionCode,                                   // 特定工種工事パッケージ条件コード
                TargetConditionItemCode = entity.TargetConditionItemCode,                           // 特定工種工事パッケージ条件選択肢コード
                TextInputValue = entity.TextInputValue,                                             // テキスト入力値
                BasicUnitPriceCode = entity.BasicUnitPriceCode,                                     // 規格労務単価コード
                Name = entity.Name,                                                                 // 項目名
                StandardName = entity.StandardName,                                                 // 規格名
                Unit = entity.Unit,                                                                 // 単位
                Quantity = entity.Quantity,                                                         // 数量
                UnitPrice = entity.UnitPrice,                                                       // 単価
                Enabled = entity.Enabled,                                                           // 有効フラグ
                UpdateUserCode = entity.UpdateUserCode,                                             // 最終更新者
                UpdateTimestamp = entity.UpdateTimestamp,                                           // 最終更新日

            };

            // Execute returns the number of affected rows, which is 1 when this single row is
            // inserted.
            return Connection.Execute(sql.ToString(), param);
        }

        // 特定工種工事パッケージ毎の条件配置を削除する.
        public int Delete(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision,
                          string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode, string constructionPackageCode)
        {
            // Removes all deployment rows of one ConstructionPackageCode under the five-part key,
            // regardless of target price table or condition. The return value is the number of
            // rows deleted, or 0 when none matched.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_ConstructionPackageConditionDeployments");
            sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            // This extra term on ConstructionPackageCode is what keeps the other packages under
            // the same key, which Select would still return, untouched.
            sql.Append(" AND ConstructionPackageCode = @ConstructionPackageCode");
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,              // 特定工種工事パッケージ作成物件_年
                ConstructionPackageMonth = constructionPackageMonth,            // 特定工種工事パッケージ作成物件_月
                ConstructionPackageRevision = constructionPackageRevision,      // 特定工種工事パッケージ作成物件_歴
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,    // 特定工種工事パッケージ発注者区分コード
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,  // 歩掛協会区分コード
                ConstructionPackageCode = constructionPackageCode,              // 特定工種工事パッケージ番号
            };

            return Connection.Execute(sql.ToString(), param);
        }

    }
}
