/*
 * Reads, adds and removes rows of M_YardstickUnitPriceTableConstitutionQuantities over a
 * MySqlConnection handed in at construction. SQL text is assembled in a StringBuilder, and Dapper
 * supplies the values by parameter name. Select fetches all rows that share a year, month,
 * revision, orderer category and standard category. Delete targets the same key plus one
 * YardstickCode. Insert adds a single entity, while BulkInsert sends an entire list as one
 * multi-row INSERT. No transaction is started or committed here, so making a sequence of calls
 * atomic is the caller's responsibility.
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
    /// 基準単価表構成品数量テーブルへのデータアクセスオブジェクトです
    /// </summary>
    public class YardstickUnitPriceTableConstitutionQuantityDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">データベースのコネクションクラス</param>
        public YardstickUnitPriceTableConstitutionQuantityDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 基準単価表構成品数量テーブルを検索します
        /// </summary>
        public List<YardstickUnitPriceTableConstitutionQuantityDBEntity> Select(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // Every selected column is aliased to the matching entity property name, because
            // Dapper fills properties by name. An unmatched column is silently skipped, and the
            // property stays at its default.
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MYUPTCQ.YardstickYear AS YardstickYear,");
            sb.Append(" MYUPTCQ.YardstickMonth AS YardstickMonth,");
            sb.Append(" MYUPTCQ.YardstickRevision AS YardstickRevision,");
            sb.Append(" MYUPTCQ.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sb.Append(" MYUPTCQ.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sb.Append(" MYUPTCQ.YardstickCode AS YardstickCode,");
            sb.Append(" MYUPTCQ.ConstitutionSequence AS ConstitutionSequence,");
            sb.Append(" MYUPTCQ.InputType AS InputType,");
            sb.Append(" MYUPTCQ.Formula AS Formula,");
            sb.Append(" MYUPTCQ.RoundFormula AS RoundFormula,");
            sb.Append(" MYUPTCQ.Enabled AS Enabled,");
            sb.Append(" MYUPTCQ.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MYUPTCQ.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_YardstickUnitPriceTableConstitutionQuantities MYUPTCQ");
            // Only five key columns are filtered, so rows of all yardstick codes and all
            // constitution sequences under that key come back together. Without ORDER BY, their
            // order is whatever the server returns.
            sb.Append(" WHERE MYUPTCQ.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND MYUPTCQ.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYUPTCQ.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYUPTCQ.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYUPTCQ.YardstickYear = @YardstickYear");

            // The property names of this anonymous object must match the @ placeholders above,
            // since Dapper pairs values with placeholders by name.
            var parameter = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
            };

            // buffered: true makes Dapper read the full result before returning. No matching row
            // yields an empty list, not null.
            return this.Connection.Query<YardstickUnitPriceTableConstitutionQuantityDBEntity>(
                sb.ToString(), parameter, null, buffered: true).ToList();
        }

        /// <summary>
        /// 基準単価表構成品数量テーブルへデータを追加します
        /// </summary>
        public int Insert(YardstickUnitPriceTableConstitutionQuantityDBEntity entity)
        {
            StringBuilder sb = new StringBuilder();
            // The statement has no column list, so the 13 values are assigned to the table's
            // columns by position. Their order must track the table definition, and the insert
            // fails if the table's column count changes.
            sb.Append("INSERT INTO M_YardstickUnitPriceTableConstitutionQuantities");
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

            // Each property feeds the placeholder of the same name in the VALUES clause.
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

            // The return value is the affected-row count, normally 1. A rejected row raises an
            // exception from the driver instead of returning 0.
            return this.Connection.Execute(sb.ToString(), parameter);
        }

        /// <summary>
        /// 基準単価表構成品数量テーブルへデータを追加します
        /// </summary>
        public int BulkInsert(List<YardstickUnitPriceTableConstitutionQuantityDBEntity> entityList)
        {
            // An empty list returns 0 without touching the database, since a VALUES clause with no
            // tuples would be invalid SQL. A null list throws ArgumentNullException from Any.
            if (!entityList.Any())
            {
                return 0;
            }

            // All entities are written by one statement, so a single Execute call inserts the
            // whole list.
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickUnitPriceTableConstitutionQuantities");
            sb.Append(" VALUES ");

            // DynamicParameters holds names that are built at run time, which a fixed anonymous
            // type cannot express.
            var parameters = new DynamicParameters();
            // index is appended to every placeholder so names stay unique across rows. With two
            // entities the statement uses YardstickCode0 and YardstickCode1, 26 parameters in all.
            var index = 0;
            var isFirstRecord = true;
            foreach (YardstickUnitPriceTableConstitutionQuantityDBEntity entity in entityList)
            {
                // The comma is written ahead of each tuple after the first, which avoids a
                // trailing comma. The newline from AppendLine is only whitespace to SQL.
                if (!isFirstRecord)
                {
                    sb.AppendLine(",");
                }
                // These placeholders are positional, as in Insert, so their order must match the
                // table's columns.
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

                // Each Add name must equal the placeholder text without the @, or that placeholder
                // gets no value.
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
                // Enabled goes through ConvertBoolToInt here rather than being passed as the raw
                // entity value.
                parameters.Add("Enabled" + index, entity.Enabled.ConvertBoolToInt());
                parameters.Add("UpdateUserCode" + index, entity.UpdateUserCode);
                parameters.Add("UpdateTimestamp" + index, entity.UpdateTimestamp);

                // Both counters move together, so isFirstRecord turns false after the first
                // entity, at the same moment index passes 0.
                index++;
                isFirstRecord = false;
            }

            // The return value is the row count inserted by the one statement, for example 2 for
            // two entities.
            return this.Connection.Execute(sb.ToString(), parameters);
        }

        /// <summary>
        /// 基準単価表構成品数量テーブルを削除します
        /// </summary>
        public int Delete(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string yardstickCode)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM M_YardstickUnitPriceTableConstitutionQuantities");
            // This filter adds YardstickCode, which Select does not use. It therefore removes all
            // constitution-sequence rows of that single code under the key and leaves rows of
            // other codes alone. When nothing matches, it returns 0.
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
