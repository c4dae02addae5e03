/*
 * Reads, writes and deletes rows of the M_ConstructionPackageContitutionRateItems table through
 * Dapper, on the MySqlConnection handed to the base class. Select returns every package code under
 * one year, month, revision, orderer code and standard code, and Delete narrows that group to one
 * package code. Rows are added three ways: CopyInsert binds one entity, the entity BulkInsert
 * builds one multi-row statement with a numbered parameter per cell, and the string BulkInsert
 * joins tuples that GetSqlBulkValues has already rendered as literals. No insert names its
 * columns, so values must follow the table's column order.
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
    /// 予定価格構成比率表品目情報 テーブルへのデータアクセスクラス
    /// </summary>
    public class ConstructionPackageContitutionRateItemDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public ConstructionPackageContitutionRateItemDao(MySqlConnection connection) : base(connection)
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
        public List<ConstructionPackageContitutionRateItemDBEntity> Select(
                                                      string constructionPackageYear,
                                                      string constructionPackageMonth,
                                                      Int16 constructionPackageRevision,
                                                      string constructionPackageOrdererCategoryCode,
                                                      string constructionPackageStandardCategoryCode
                                                      )
        {
            // The filter uses five key columns but not ConstructionPackageCode, so the list holds
            // the items of every package code in that group. No ORDER BY is given, so the rows
            // come back in whatever order the database returns them.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MCPCRI.ConstructionPackageYear AS ConstructionPackageYear,");
            sql.Append(" MCPCRI.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sql.Append(" MCPCRI.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sql.Append(" MCPCRI.ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");
            sql.Append(" MCPCRI.ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");
            sql.Append(" MCPCRI.ConstructionPackageCode AS ConstructionPackageCode,");
            sql.Append(" MCPCRI.ConstitutionSequence AS ConstitutionSequence,");
            sql.Append(" MCPCRI.ConstitutionItemKey AS ConstitutionItemKey,");
            sql.Append(" MCPCRI.MachineLaborMaterialConstitutionRate AS MachineLaborMaterialConstitutionRate,");
            sql.Append(" MCPCRI.ReferenceType AS ReferenceType,");
            sql.Append(" MCPCRI.StandardAreaReferenceCodeFormula AS StandardAreaReferenceCodeFormula,");
            sql.Append(" MCPCRI.StandardAreaUnitPriceFormula AS StandardAreaUnitPriceFormula,");
            sql.Append(" MCPCRI.StandardAreaUnitPriceRoundFormula AS StandardAreaUnitPriceRoundFormula,");
            sql.Append(" MCPCRI.EstimateAreaReferenceCodeFormula AS EstimateAreaReferenceCodeFormula,");
            sql.Append(" MCPCRI.EstimateAreaUnitPriceFormula AS EstimateAreaUnitPriceFormula,");
            sql.Append(" MCPCRI.EstimateAreaUnitPriceRoundFormula AS EstimateAreaUnitPriceRoundFormula,");
            sql.Append(" MCPCRI.RepresentativeMachineLaborMaterialStandardName AS RepresentativeMachineLaborMaterialStandardName,");
            sql.Append(" MCPCRI.AdjustmentNumerator AS AdjustmentNumerator,");
            sql.Append(" MCPCRI.AdjustmentDenominator AS AdjustmentDenominator,");
            sql.Append(" MCPCRI.DisplayOrder AS DisplayOrder,");
            sql.Append(" MCPCRI.Enabled AS Enabled,");
            sql.Append(" MCPCRI.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MCPCRI.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageContitutionRateItems MCPCRI");
            sql.Append(" WHERE MCPCRI.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND MCPCRI.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND MCPCRI.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND MCPCRI.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND MCPCRI.ConstructionPackageYear = @ConstructionPackageYear");

            // Each argument binds by name to its @ placeholder, so no argument text is spliced
            // into the SQL string.
            var parameter = new
            {
                constructionPackageYear,
                constructionPackageMonth,
                constructionPackageRevision,
                constructionPackageOrdererCategoryCode,
                constructionPackageStandardCategoryCode
            };

            // Query maps each result column to the entity property that matches its alias; when no
            // row matches, the result is an empty list rather than null.
            return this.Connection.Query<ConstructionPackageContitutionRateItemDBEntity>(sql.ToString(), parameter).ToList();
        }

        #endregion

        #region Insertメソッド

        /// <summary>
        /// 一括INSERT用のVALUES句生成メソッド
        /// </summary>
        /// <param name="entity">登録するEntity</param>
        /// <returns>VALUES句の文字列</returns>
        public string GetSqlBulkValues(ConstructionPackageContitutionRateItemDBEntity entity)
        {
            // Builds a template tuple in table column order, then overwrites its placeholders by
            // plain text replacement, so the result carries inlined literals rather than
            // parameters. Quoted placeholders become string literals and bare ones become numbers.
            // @Enabled, @UpdateUserCode and @UpdateTimestamp are left untouched, so the string
            // BulkInsert can bind them once for all rows.
            var sql = new StringBuilder();
            sql.Append("('@ConstructionPackageYear',");
            sql.Append(" '@ConstructionPackageMonth',");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" '@ConstructionPackageOrdererCategoryCode',");
            sql.Append(" '@ConstructionPackageStandardCategoryCode',");
            sql.Append(" '@ConstructionPackageCode',");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" '@ConstitutionItemKey',");
            sql.Append(" '@MachineLaborMaterialConstitutionRate',");
            sql.Append(" '@ReferenceType',");
            sql.Append(" '@StandardAreaReferenceCodeFormula',");
            sql.Append(" '@StandardAreaUnitPriceFormula',");
            sql.Append(" '@StandardAreaUnitPriceRoundFormula',");
            sql.Append(" '@EstimateAreaReferenceCodeFormula',");
            sql.Append(" '@EstimateAreaUnitPriceFormula',");
            sql.Append(" '@EstimateAreaUnitPriceRoundFormula',");
            sql.Append(" '@RepresentativeMachineLaborMaterialStandardName',");
            sql.Append(" '@AdjustmentNumerator',");
            sql.Append(" '@AdjustmentDenominator',");
            sql.Append(" @DisplayOrder,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // These replacements match only the name inside its quotes, so the surrounding quotes
            // stay and wrap the escaped text; a year value of 2024 turns
            // '@ConstructionPackageYear' into '2024'.
            sql.Replace("@ConstructionPackageYear", EscapeStringLiteral(entity.ConstructionPackageYear));
            sql.Replace("@ConstructionPackageMonth", EscapeStringLiteral(entity.ConstructionPackageMonth));
            // Revision and ConstitutionSequence have unquoted placeholders in the template, so
            // their ToString output lands as a bare number.
            sql.Replace("@ConstructionPackageRevision", entity.ConstructionPackageRevision.ToString());
            sql.Replace("@ConstructionPackageOrdererCategoryCode", EscapeStringLiteral(entity.ConstructionPackageOrdererCategoryCode));
            sql.Replace("@ConstructionPackageStandardCategoryCode", EscapeStringLiteral(entity.ConstructionPackageStandardCategoryCode));
            sql.Replace("@ConstructionPackageCode", EscapeStringLiteral(entity.ConstructionPackageCode));
            sql.Replace("@ConstitutionSequence", entity.ConstitutionSequence.ToString());
            sql.Replace("@ConstitutionItemKey", EscapeStringLiteral(entity.ConstitutionItemKey));
            // These nine replacements match the placeholder together with its quotes. That lets
            // ToNullableLiteral emit an unquoted NULL for a null property, or a freshly quoted and
            // escaped string otherwise.
            sql.Replace("'@MachineLaborMaterialConstitutionRate'", ToNullableLiteral(entity.MachineLaborMaterialConstitutionRate));
            sql.Replace("'@ReferenceType'", ToNullableLiteral(entity.ReferenceType));
            sql.Replace("'@StandardAreaReferenceCodeFormula'", ToNullableLiteral(entity.StandardAreaReferenceCodeFormula));
            sql.Replace("'@StandardAreaUnitPriceFormula'", ToNullableLiteral(entity.StandardAreaUnitPriceFormula));
            sql.Replace("'@StandardAreaUnitPriceRoundFormula'", ToNullableLiteral(entity.StandardAreaUnitPriceRoundFormula));
            sql.Replace("'@EstimateAreaReferenceCodeFormula'", ToNullableLiteral(entity.EstimateAreaReferenceCodeFormula));
            sql.Replace("'@EstimateAreaUnitPriceFormula'", ToNullableLiteral(entity.EstimateAreaUnitPriceFormula));
            sql.Replace("'@EstimateAreaUnitPriceRoundFormula'", ToNullableLiteral(entity.EstimateAreaUnitPriceRoundFormula));
            sql.Replace("'@RepresentativeMachineLaborMaterialStandardName'", ToNullableLiteral(entity.RepresentativeMachineLaborMaterialStandardName));
            // The two adjustment placeholders keep their quotes, so these numbers are written as
            // quoted text, while the DisplayOrder placeholder is bare and its number goes in
            // unquoted.
            sql.Replace("@AdjustmentNumerator", entity.AdjustmentNumerator.ToString());
            sql.Replace("@AdjustmentDenominator", entity.AdjustmentDenominator.ToString());
            sql.Replace("@DisplayOrder", entity.DisplayOrder.ToString());

            // The tuple has no leading or trailing comma; the string BulkInsert adds the
            // separators between tuples.
            return sql.ToString();
        }

        /// <summary>
        /// Doubles each backslash before handing the text to QueryHelper.EscapeSingleQuote, because
        /// MySQL string literals treat a backslash as an escape character by default. A null value
        /// skips the doubling through ?. and is passed on as null.
        /// </summary>
        private static string EscapeStringLiteral(string value)
        {
            return QueryHelper.EscapeSingleQuote(value?.Replace("\\", "\\\\"));
        }

        /// <summary>
        /// A null value becomes the bare word NULL. Any other value, an empty string included,
        /// becomes a single-quoted escaped literal, so "" is written as ''.
        /// </summary>
        private static string ToNullableLiteral(string value)
        {
            return value == null ? "NULL" : "'" + EscapeStringLiteral(value) + "'";
        }

        private static string AddBulkParameter(DynamicParameters parameters, string name, int index, object value)
        {
            var parameterName = "@" + name + index.ToString();
            parameters.Add(parameterName, value);
            return parameterName;
        }

        /// <summary>
        /// Joins tuples rendered by GetSqlBulkValues into one multi-row INSERT and binds the three
        /// audit placeholders those tuples leave open, so every row gets the same enabled flag,
        /// update user and timestamp.
        /// </summary>
        public int BulkInsert(List<string> values, bool enabled, int updateUserCode, DateTime updateTimestamp)
        {
            // An empty list returns 0 without touching the database, since an INSERT with no
            // tuples would not be valid SQL. A null list makes Any throw ArgumentNullException.
            if (!values.Any())
            {
                return 0;
            }

            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_ConstructionPackageContitutionRateItems");
            sql.Append(" VALUES ");

            // The first flag puts commas only between tuples, so three tuples a, b and c join as
            // a, b, c with no trailing comma.
            bool first = true;

            foreach (var value in values)
            {
                if (first)
                {
                    first = false;
                    sql.Append(value);
                }
                else
                {
                    sql.Append(", ");
                    sql.Append(value);
                }
            }

            // Only these three values are bound, and every tuple refers to the same @Enabled,
            // @UpdateUserCode and @UpdateTimestamp, so one value of each serves all rows.
            var parameter = new
            {
                enabled,
                updateUserCode,
                updateTimestamp
            };

            // Execute returns the affected row count, which for this plain INSERT is one per tuple
            // written.
            return this.Connection.Execute(sql.ToString(), parameter);
        }

        /// <summary>
        /// INSERTクエリ発行メソッド
        /// </summary>
        /// <param name="entity">登録するEntity</param>
        /// <returns>処理件数</returns>
        public int CopyInsert(ConstructionPackageContitutionRateItemDBEntity entity)
        {
            // Inserts one row with every column, DisplayOrder included, taken from the entity as
            // given. The VALUES order must match the table's column order because no column list
            // is named.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_ConstructionPackageContitutionRateItems");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @ConstitutionItemKey,");
            sql.Append(" @MachineLaborMaterialConstitutionRate,");
            sql.Append(" @ReferenceType,");
            sql.Append(" @StandardAreaReferenceCodeFormula,");
            sql.Append(" @StandardAreaUnitPriceFormula,");
            sql.Append(" @StandardAreaUnitPriceRoundFormula,");
            sql.Append(" @EstimateAreaReferenceCodeFormula,");
            sql.Append(" @EstimateAreaUnitPriceFormula,");
            sql.Append(" @EstimateAreaUnitPriceRoundFormula,");
            sql.Append(" @RepresentativeMachineLaborMaterialStandardName,");
            sql.Append(" @AdjustmentNumerator,");
            sql.Append(" @AdjustmentDenominator,");
            sql.Append(" @DisplayOrder,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Each anonymous property binds to the placeholder of the same name in the statement
            // above.
            var parameter = new
            {
                entity.ConstructionPackageYear,
                entity.ConstructionPackageMonth,
                entity.ConstructionPackageRevision,
                entity.ConstructionPackageOrdererCategoryCode,
                entity.ConstructionPackageStandardCategoryCode,
                entity.ConstructionPackageCode,
                entity.ConstitutionSequence,
                entity.ConstitutionItemKey,
                entity.MachineLaborMaterialConstitutionRate,
                entity.ReferenceType,
                entity.StandardAreaReferenceCodeFormula,
                entity.StandardAreaUnitPriceFormula,
                entity.StandardAreaUnitPriceRoundFormula,
                entity.EstimateAreaReferenceCodeFormula,
                entity.EstimateAreaUnitPriceFormula,
                entity.EstimateAreaUnitPriceRoundFormula,
                entity.RepresentativeMachineLaborMaterialStandardName,
                entity.AdjustmentNumerator,
                entity.AdjustmentDenominator,
                entity.DisplayOrder,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            return this.Connection.Execute(sql.ToString(), parameter);
        }

        /// <summary>
        /// Builds a single INSERT whose tuples reference numbered parameters for each row, so every
        /// value travels as a parameter instead of inlined text. An empty list returns 0 without a
        /// database call.
        /// </summary>
        public int BulkInsert(List<ConstructionPackageContitutionRateItemDBEntity> entityList)
        {
            if (!entityList.Any())
            {
                return 0;
            }

            var sql = new StringBuilder();
            // One DynamicParameters bag collects the parameters of every row, and AddBulkParameter
            // keeps their names apart by suffixing the row index.
            var parameters = new DynamicParameters();

            sql.Append("INSERT INTO M_ConstructionPackageContitutionRateItems");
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
                // The 23 cells are appended in table column order because the INSERT names no
                // columns, so 100 entities bind 2300 parameters in one call.
                sql.Append("  " + AddBulkParameter(parameters, "ConstructionPackageYear", index, entity.ConstructionPackageYear));
                sql.Append(", " + AddBulkParameter(parameters, "ConstructionPackageMonth", index, entity.ConstructionPackageMonth));
                sql.Append(", " + AddBulkParameter(parameters, "ConstructionPackageRevision", index, entity.ConstructionPackageRevision));
                sql.Append(", " + AddBulkParameter(parameters, "ConstructionPackageOrdererCategoryCode", index, entity.ConstructionPackageOrdererCategoryCode));
                sql.Append(", " + AddBulkParameter(parameters, "ConstructionPackageStandardCategoryCode", index, entity.ConstructionPackageStandardCategoryCode));
                sql.Append(", " + AddBulkParameter(parameters, "ConstructionPackageCode", index, entity.ConstructionPackageCode));
                sql.Append(", " + AddBulkParameter(parameters, "ConstitutionSequence", index, entity.ConstitutionSequence));
                sql.Append(", " + AddBulkParameter(parameters, "ConstitutionItemKey", index, entity.ConstitutionItemKey));
                sql.Append(", " + AddBulkParameter(parameters, "MachineLaborMaterialConstitutionRate", index, entity.MachineLaborMaterialConstitutionRate));
                sql.Append(", " + AddBulkParameter(parameters, "ReferenceType", index, entity.ReferenceType));
                sql.Append(", " + AddBulkParameter(parameters, "StandardAreaReferenceCodeFormula", index, entity.StandardAreaReferenceCodeFormula));
                sql.Append(", " + AddBulkParameter(parameters, "StandardAreaUnitPriceFormula", index, entity.StandardAreaUnitPriceFormula));
                sql.Append(", " + AddBulkParameter(parameters, "StandardAreaUnitPriceRoundFormula", index, entity.StandardAreaUnitPriceRoundFormula));
                sql.Append(", " + AddBulkParameter(parameters, "EstimateAreaReferenceCodeFormula", index, entity.EstimateAreaReferenceCodeFormula));
                sql.Append(", " + AddBulkParameter(parameters, "EstimateAreaUnitPriceFormula", index, entity.EstimateAreaUnitPriceFormula));
                sql.Append(", " + AddBulkParameter(parameters, "EstimateAreaUnitPriceRoundFormula", index, entity.EstimateAreaUnitPriceRoundFormula));
                sql.Append(", " + AddBulkParameter(parameters, "RepresentativeMachineLaborMaterialStandardName", index, entity.RepresentativeMachineLaborMaterialStandardName));
                sql.Append(", " + AddBulkParameter(parameters, "AdjustmentNumerator", index, entity.AdjustmentNumerator));
                sql.Append(", " + AddBulkParameter(parameters, "AdjustmentDenominator", index, entity.AdjustmentDenominator));
                sql.Append(", " + AddBulkParameter(parameters, "DisplayOrder", index, entity.DisplayOrder));
                // Enabled is passed through QueryHelper.ConvertBoolToInt before it is bound,
                // rather than going in as the bool itself.
                sql.Append(", " + AddBulkParameter(parameters, "Enabled", index, QueryHelper.ConvertBoolToInt(entity.Enabled)));
                sql.Append(", " + AddBulkParameter(parameters, "UpdateUserCode", index, entity.UpdateUserCode));
                sql.Append(", " + AddBulkParameter(parameters, "UpdateTimestamp", index, entity.UpdateTimestamp));
                sql.Append(")");
                first = false;
                // The index advances once per entity, so the second row's names end in 1, as in
                // @ConstitutionSequence1.
                index++;
            }

            // The whole statement and all collected parameters are sent in one call, and the
            // affected row count is returned.
            return this.Connection.Execute(sql.ToString(), parameters);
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
            // Filters on the same five columns as Select plus ConstructionPackageCode, so only one
            // package's items in that group are removed; when nothing matches, the result is 0.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_ConstructionPackageContitutionRateItems");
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

            // Execute returns the number of rows deleted.
            return this.Connection.Execute(sql.ToString(), parameter);
        }
        #endregion
    }
}
