/*
 * Reads, adds and removes rows of M_YardstickUnitPriceTableConstitutionRates using the
 * MySqlConnection supplied to the constructor. Statements are built as text in a StringBuilder,
 * and Dapper binds the values by parameter name. Select lists every row matching a year, month,
 * revision, orderer category and standard category. Delete removes rows matching that key and one
 * YardstickCode. Insert handles one entity per call, while BulkInsert turns a list into one
 * multi-row INSERT with numbered parameter names. The methods start no transaction, so any atomic
 * grouping of calls must come from the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Commons;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 基準単価表構成品費率テーブルへのデータアクセスオブジェクトです
    /// </summary>
    public class YardstickUnitPriceTableConstitutionRateDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">データベースのコネクションクラス</param>
        public YardstickUnitPriceTableConstitutionRateDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 基準単価表構成品費率テーブルを検索します
        /// </summary>
        public List<YardstickUnitPriceTableConstitutionRateDBEntity> Select(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // Columns are aliased to their own names so that Dapper can match each one to the
            // entity property of the same name. A column with no matching property is dropped, and
            // the property keeps its default value.
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MYUPTCR.YardstickYear AS YardstickYear,");
            sb.Append(" MYUPTCR.YardstickMonth AS YardstickMonth,");
            sb.Append(" MYUPTCR.YardstickRevision AS YardstickRevision,");
            sb.Append(" MYUPTCR.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sb.Append(" MYUPTCR.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sb.Append(" MYUPTCR.YardstickCode AS YardstickCode,");
            sb.Append(" MYUPTCR.ConstitutionSequence AS ConstitutionSequence,");
            sb.Append(" MYUPTCR.InputType AS InputType,");
            sb.Append(" MYUPTCR.Formula AS Formula,");
            sb.Append(" MYUPTCR.RoundFormula AS RoundFormula,");
            sb.Append(" MYUPTCR.Enabled AS Enabled,");
            sb.Append(" MYUPTCR.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MYUPTCR.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_YardstickUnitPriceTableConstitutionRates MYUPTCR");
            // YardstickCode is not part of this filter, so every yardstick code and constitution
            // sequence under the five-column key is returned. There is no ORDER BY, so the row
            // order is left to the server.
            sb.Append(" WHERE MYUPTCR.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND MYUPTCR.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYUPTCR.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYUPTCR.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYUPTCR.YardstickYear = @YardstickYear");

            // Placeholder names in the SQL and property names here must agree, since Dapper binds
            // each value by name.
            var parameter = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
            };

            // With buffered: true, the whole result is read before the method returns. An
            // unmatched key gives an empty list, never null.
            return this.Connection.Query<YardstickUnitPriceTableConstitutionRateDBEntity>(
                sb.ToString(), parameter, null, buffered: true).ToList();
        }

        /// <summary>
        /// 基準単価表構成品費率テーブルへデータを追加します
        /// </summary>
        public int Insert(YardstickUnitPriceTableConstitutionRateDBEntity entity)
        {
            StringBuilder sb = new StringBuilder();
            // With no column list after the table name, the 13 placeholders map to columns by
            // position. Their order must follow the table definition, and any change in the column
            // count makes the insert fail.
            sb.Append("INSERT INTO M_YardstickUnitPriceTableConstitutionRates");
            sb.Append(" VALUES ");
            sb.Append("(@YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @ConstitutionSequence,");
            sb.Append(" @InputType,");
            sb.Append(" @Formula,");
            sb.Append(" @RoundFormula,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // Each member supplies the placeholder of the same name in the VALUES clause.
            var parameter = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                ConstitutionSequence = entity.ConstitutionSequence,
                InputType = entity.InputType,
                Formula = entity.Formula,
                RoundFormula = entity.RoundFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Execute yields the affected-row count, which is 1 when the row is inserted. A row
            // the server refuses raises a driver exception rather than returning 0.
            return this.Connection.Execute(sb.ToString(), parameter);
        }

        /// <summary>
        /// 基準単価表構成品費率テーブルへデータを追加します
        /// </summary>
        public int BulkInsert(List<YardstickUnitPriceTableConstitutionRateDBEntity> entityList)
        {
            // An empty list short-circuits to 0, because a VALUES clause with no row tuples would
            // be invalid SQL. A null list causes Any to throw ArgumentNullException.
            if (!entityList.Any())
            {
                return 0;
            }

            // One INSERT statement carries every entity, so the list is written by a single
            // Execute call.
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickUnitPriceTableConstitutionRates");
            sb.Append(" VALUES ");

            // DynamicParameters accepts names composed at run time, which an anonymous type with
            // fixed members cannot do.
            var parameters = new DynamicParameters();
            // Suffixing each placeholder with index keeps names distinct per row. With four
            // entities the statement uses Formula0 through Formula3 and 52 parameters overall.
            var index = 0;
            var isFirstRecord = true;
            foreach (YardstickUnitPriceTableConstitutionRateDBEntity entity in entityList)
            {
                // The comma precedes every tuple after the first, so the list never ends in a
                // comma. AppendLine's newline is harmless whitespace in SQL.
                if (!isFirstRecord)
                {
                    sb.AppendLine(",");
                }
                // These placeholders are positional, as in Insert, so they must follow the table's
                // column order.
                sb.Append("(");
                sb.Append("  @YardstickYear" + index);
                sb.Append(", @YardstickMonth" + index);
                sb.Append(", @YardstickRevision" + index);
                sb.Append(", @YardstickOrdererCategoryCode" + index);
                sb.Append(", @YardstickStandardCategoryCode" + index);
                sb.Append(", @YardstickCode" + index);
                sb.Append(", @ConstitutionSequence" + index);
                sb.Append(", @InputType" + index);
                sb.Append(", @Formula" + index);
                sb.Append(", @RoundFormula" + index);
                sb.Append(", @Enabled" + index);
                sb.Append(", @UpdateUserCode" + index);
                sb.Append(", @UpdateTimestamp" + index);
                sb.Append(")");

                // Each Add name has to equal its placeholder minus the @, or the placeholder goes
                // without a value.
                parameters.Add("YardstickYear" + index, entity.YardstickYear);
                parameters.Add("YardstickMonth" + index, entity.YardstickMonth);
                parameters.Add("YardstickRevision" + index, entity.YardstickRevision);
                parameters.Add("YardstickOrdererCategoryCode" + index, entity.YardstickOrdererCategoryCode);
                parameters.Add("YardstickStandardCategoryCode" + index, entity.YardstickStandardCategoryCode);
                parameters.Add("YardstickCode" + index, entity.YardstickCode);
                parameters.Add("ConstitutionSequence" + index, entity.ConstitutionSequence);
                parameters.Add("InputType" + index, entity.InputType);
                parameters.Add("Formula" + index, entity.Formula);
                parameters.Add("RoundFormula" + index, entity.RoundFormula);
                // Enabled is handed over through ConvertBoolToInt here instead of as the entity's
                // raw value.
                parameters.Add("Enabled" + index, entity.Enabled.ConvertBoolToInt());
                parameters.Add("UpdateUserCode" + index, entity.UpdateUserCode);
                parameters.Add("UpdateTimestamp" + index, entity.UpdateTimestamp);

                // Because the two counters change together, isFirstRecord is false exactly when
                // index is greater than 0.
                index++;
                isFirstRecord = false;
            }

            // The result is how many rows the single statement inserted, for example 4 for four
            // entities.
            return this.Connection.Execute(sb.ToString(), parameters);
        }

        /// <summary>
        /// 基準単価表構成品費率テーブルを削除します
        /// </summary>
        public int Delete(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string yardstickCode)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM M_YardstickUnitPriceTableConstitutionRates");
            // Adding YardstickCode to the key means only that one code's rows, across all its
            // constitution sequences, are deleted. Other codes under the same key remain. When no
            // row matches, the result is 0.
            sb.Append(" WHERE YardstickCode = @YardstickCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickYear = @YardstickYear");

            var parameter = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickCode = yardstickCode,
            };

            return this.Connection.Execute(sb.ToString(), parameter);
        }
    }
}
