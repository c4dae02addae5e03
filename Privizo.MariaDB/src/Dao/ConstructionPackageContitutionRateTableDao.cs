/*
 * Reads, writes and deletes rows of the M_ConstructionPackageContitutionRateTables table through
 * Dapper, on the connection passed to the base class. Select returns all package codes under one
 * year, month, revision, orderer code and standard code, and Delete narrows that group to one
 * package code. Insert places a row after the group's highest DisplayOrder, CopyInsert keeps the
 * entity's own DisplayOrder, and BulkInsert writes many rows in one statement using numbered
 * parameters. No insert names its columns, so value order must follow the table's column order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Commons;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 予定価格構成比率表 テーブルへのデータアクセスクラス
    /// </summary>
    public class ConstructionPackageContitutionRateTableDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public ConstructionPackageContitutionRateTableDao(MySqlConnection connection) : base(connection)
        {
        }

        #endregion

        #region Selectメソッド

        /// <summary>
        /// SELECTクエリ発行メソッド
        /// </summary>
        /// <param name="constructionPackageYear">整備パッケージ年度</param>
        /// <param name="constructionPackageMonth">整備パッケージ月</param>
        /// <param name="constructionPackageRevision">整備パッケージ数値</param>
        /// <param name="constructionPackageOrdererCategoryCode">整備パッケージ発注区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">整備パッケージ標準区分コード</param>
        /// <returns>検索結果の集合</returns>
        public List<ConstructionPackageContitutionRateTableDBEntity> Select(
                                                      string constructionPackageYear,
                                                      string constructionPackageMonth,
                                                      Int16 constructionPackageRevision,
                                                      string constructionPackageOrdererCategoryCode,
                                                      string constructionPackageStandardCategoryCode
                                                      )
        {
            // Filters on five key columns but not on ConstructionPackageCode, so rows for every
            // package code in the group are returned, in no stated order.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MCPCRT.ConstructionPackageYear AS ConstructionPackageYear,");
            sql.Append(" MCPCRT.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sql.Append(" MCPCRT.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sql.Append(" MCPCRT.ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");
            sql.Append(" MCPCRT.ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");
            sql.Append(" MCPCRT.ConstructionPackageCode AS ConstructionPackageCode,");
            sql.Append(" MCPCRT.ConstitutionSequence AS ConstitutionSequence,");
            sql.Append(" MCPCRT.StandardUnitPrice AS StandardUnitPrice,");
            sql.Append(" MCPCRT.AdjustmentNumerator AS AdjustmentNumerator,");
            sql.Append(" MCPCRT.AdjustmentDenominator AS AdjustmentDenominator,");
            sql.Append(" MCPCRT.Remarks AS Remarks,");
            sql.Append(" MCPCRT.DisplayOrder AS DisplayOrder,");
            sql.Append(" MCPCRT.Enabled AS Enabled,");
            sql.Append(" MCPCRT.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MCPCRT.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageContitutionRateTables MCPCRT");
            sql.Append(" WHERE MCPCRT.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND MCPCRT.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND MCPCRT.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND MCPCRT.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND MCPCRT.ConstructionPackageYear = @ConstructionPackageYear");

            // Each argument binds by name to the matching @ placeholder in the WHERE clause.
            var parameter = new
            {
                constructionPackageYear,
                constructionPackageMonth,
                constructionPackageRevision,
                constructionPackageOrdererCategoryCode,
                constructionPackageStandardCategoryCode
            };

            // The aliases match the entity property names that Dapper maps onto; when no row
            // matches, the result is an empty list.
            return this.Connection.Query<ConstructionPackageContitutionRateTableDBEntity>(sql.ToString(), parameter).ToList();
        }

        #endregion

        #region Insertメソッド

        /// <summary>
        /// INSERTクエリ発行メソッド
        /// </summary>
        /// <param name="entity">登録するEntity</param>
        /// <returns>処理件数</returns>
        public int Insert(ConstructionPackageContitutionRateTableDBEntity entity)
        {
            // Unlike CopyInsert, the DisplayOrder value comes from the subquery below rather than
            // from the entity.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_ConstructionPackageContitutionRateTables");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @StandardUnitPrice,");
            sql.Append(" @AdjustmentNumerator,");
            sql.Append(" @AdjustmentDenominator,");
            sql.Append(" @Remarks,");
            // The subquery takes the largest DisplayOrder among rows sharing all six keys and adds
            // 1. COALESCE covers an empty group, where MAX is NULL, so the first row gets 1; with
            // existing orders 1, 2 and 5, the new row gets 6.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MCPCRT.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_ConstructionPackageContitutionRateTables MCPCRT");
            sql.Append(" WHERE MCPCRT.ConstructionPackageCode = @ConstructionPackageCode");
            sql.Append(" AND MCPCRT.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND MCPCRT.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND MCPCRT.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND MCPCRT.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND MCPCRT.ConstructionPackageYear = @ConstructionPackageYear),");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // The subquery reuses the key placeholders, so each key value is bound once and read
            // both in the VALUES tuple and in the WHERE clause.
            var parameter = new
            {
                entity.ConstructionPackageYear,
                entity.ConstructionPackageMonth,
                entity.ConstructionPackageRevision,
                entity.ConstructionPackageOrdererCategoryCode,
                entity.ConstructionPackageStandardCategoryCode,
                entity.ConstructionPackageCode,
                entity.ConstitutionSequence,
                entity.StandardUnitPrice,
                entity.AdjustmentNumerator,
                entity.AdjustmentDenominator,
                entity.Remarks,
                entity.DisplayOrder,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Returns the affected row count, which is 1 for a successful single-row insert.
            return this.Connection.Execute(sql.ToString(), parameter);
        }

        /// <summary>
        /// INSERTクエリ発行メソッド
        /// </summary>
        /// <param name="entity">登録するEntity</param>
        /// <returns>処理件数</returns>
        public int CopyInsert(ConstructionPackageContitutionRateTableDBEntity entity)
        {
            // Writes the entity exactly as it stands, DisplayOrder included, so the caller rather
            // than the database decides the row's position.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_ConstructionPackageContitutionRateTables");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @StandardUnitPrice,");
            sql.Append(" @AdjustmentNumerator,");
            sql.Append(" @AdjustmentDenominator,");
            sql.Append(" @Remarks,");
            sql.Append(" @DisplayOrder,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Every column, DisplayOrder included, is bound from the entity under the placeholder
            // of the same name.
            var parameter = new
            {
                entity.ConstructionPackageYear,
                entity.ConstructionPackageMonth,
                entity.ConstructionPackageRevision,
                entity.ConstructionPackageOrdererCategoryCode,
                entity.ConstructionPackageStandardCategoryCode,
                entity.ConstructionPackageCode,
                entity.ConstitutionSequence,
                entity.StandardUnitPrice,
                entity.AdjustmentNumerator,
                entity.AdjustmentDenominator,
                entity.Remarks,
                entity.DisplayOrder,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            return this.Connection.Execute(sql.ToString(), parameter);
        }

        /// <summary>
        /// Writes all entities in one INSERT whose cells are numbered parameters for each row.
        /// </summary>
        public int BulkInsert(List<ConstructionPackageContitutionRateTableDBEntity> entityList)
        {
            // An empty list returns 0 without a database call, since an INSERT with no tuples
            // would not be valid SQL; a null list makes Any throw ArgumentNullException.
            if (!entityList.Any())
            {
                return 0;
            }

            var sql = new StringBuilder();
            var parameters = new DynamicParameters();

            sql.Append("INSERT INTO M_ConstructionPackageContitutionRateTables");
            sql.Append(" VALUES ");
            bool first = true;
            int index = 0;

            foreach (var entity in entityList)
            {
                // A comma and a line break go before every tuple except the first.
                if (!first)
                {
                    sql.AppendLine(",");
                }
                
                sql.Append("(");
                // The 15 cells are appended in table column order because the INSERT names no
                // columns, so 10 entities bind 150 parameters.
                sql.Append("  " + AddBulkParameter(parameters, "ConstructionPackageYear", index, entity.ConstructionPackageYear));
                sql.Append(", " + AddBulkParameter(parameters, "ConstructionPackageMonth", index, entity.ConstructionPackageMonth));
                sql.Append(", " + AddBulkParameter(parameters, "ConstructionPackageRevision", index, entity.ConstructionPackageRevision));
                sql.Append(", " + AddBulkParameter(parameters, "ConstructionPackageOrdererCategoryCode", index, entity.ConstructionPackageOrdererCategoryCode));
                sql.Append(", " + AddBulkParameter(parameters, "ConstructionPackageStandardCategoryCode", index, entity.ConstructionPackageStandardCategoryCode));
                sql.Append(", " + AddBulkParameter(parameters, "ConstructionPackageCode", index, entity.ConstructionPackageCode));
                sql.Append(", " + AddBulkParameter(parameters, "ConstitutionSequence", index, entity.ConstitutionSequence));
                sql.Append(", " + AddBulkParameter(parameters, "StandardUnitPrice", index, entity.StandardUnitPrice));
                sql.Append(", " + AddBulkParameter(parameters, "AdjustmentNumerator", index, entity.AdjustmentNumerator));
                sql.Append(", " + AddBulkParameter(parameters, "AdjustmentDenominator", index, entity.AdjustmentDenominator));
                sql.Append(", " + AddBulkParameter(parameters, "Remarks", index, entity.Remarks));
                sql.Append(", " + AddBulkParameter(parameters, "DisplayOrder", index, entity.DisplayOrder));
                // Enabled goes through QueryHelper.ConvertBoolToInt before it is bound.
                sql.Append(", " + AddBulkParameter(parameters, "Enabled", index, QueryHelper.ConvertBoolToInt(entity.Enabled)));
                sql.Append(", " + AddBulkParameter(parameters, "UpdateUserCode", index, entity.UpdateUserCode));
                sql.Append(", " + AddBulkParameter(parameters, "UpdateTimestamp", index, entity.UpdateTimestamp));
                sql.Append(")");
                first = false;
                // The index numbers each row's parameters, so the first row uses @Remarks0 and the
                // second @Remarks1.
                index++;
            }

            // Dapper sends the whole statement with all collected parameters in one call and
            // returns the affected row count.
            return this.Connection.Execute(sql.ToString(), parameters);
        }

        /// <summary>
        /// Adds the value under @ plus the name plus the row index and returns that name for the
        /// SQL text, so each row's parameters stay distinct.
        /// </summary>
        private static string AddBulkParameter(DynamicParameters parameters, string name, int index, object value)
        {
            var parameterName = "@" + name + index.ToString();
            parameters.Add(parameterName, value);
            return parameterName;
        }
        #endregion

        #region Deleteメソッド

        /// <summary>
        /// DELETEクエリ発行メソッド
        /// </summary>
        /// <param name="constructionPackageYear">整備パッケージ年度</param>
        /// <param name="constructionPackageMonth">整備パッケージ月</param>
        /// <param name="constructionPackageRevision">整備パッケージ数値</param>
        /// <param name="constructionPackageOrdererCategoryCode">整備パッケージ発注区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">整備パッケージ標準区分コード</param>
        /// <param name="constructionPackageCode">整備パッケージコード</param>
        /// <returns>処理件数</returns>
        public int Delete(
                                   string constructionPackageYear,
                                   string constructionPackageMonth,
                                   Int16 constructionPackageRevision,
                                   string constructionPackageOrdererCategoryCode,
                                   string constructionPackageStandardCategoryCode,
                                   string constructionPackageCode
                                   )
        {
            // Removes the rows of one package code within the five-key group; when nothing
            // matches, the result is 0.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_ConstructionPackageContitutionRateTables");
            sql.Append(" WHERE ConstructionPackageCode = @ConstructionPackageCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");

            var parameter = new
            {
                constructionPackageYear,
                constructionPackageMonth,
                constructionPackageRevision,
                constructionPackageOrdererCategoryCode,
                constructionPackageStandardCategoryCode,
                constructionPackageCode
            };

            return this.Connection.Execute(sql.ToString(), parameter);
        }
        #endregion
    }
}
