/*
 * Reads, inserts and deletes rows of M_YardstickUnitPriceTableConstitutionUnitPrices, whose
 * columns include year, month, revision, orderer and standard category codes, yardstick code and
 * constitution sequence. Each method builds its SQL with a StringBuilder and passes values to
 * Dapper as named parameters, so caller values are never spliced into the SQL text. Select fetches
 * every row under one year, month, revision and category pair, and Delete narrows that to one
 * yardstick code. Insert adds one row, and BulkInsert adds many rows in a single statement. The
 * class is built only from a connection, so its statements run without the base Transaction.
 */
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
    public class YardstickUnitPriceTableConstitutionUnitPriceDao : BaseDao
    {
        public YardstickUnitPriceTableConstitutionUnitPriceDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// The WHERE uses five columns and leaves out YardstickCode, so one call returns rows of
        /// all yardstick codes and sequences for that combination. The rows come in no set order,
        /// and the list is empty when nothing matches.
        /// </summary>
        public List<YardstickUnitPriceTableConstitutionUnitPriceDBEntity> Select(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
        {
            var sb = new StringBuilder();
            //値取得
            sb.Append("SELECT");
            // Each column is aliased to its own name so that Dapper, which maps by column name,
            // fills the entity property of the same name.
            sb.Append(" MYUPTCUP.YardstickYear AS YardstickYear,");
            sb.Append(" MYUPTCUP.YardstickMonth AS YardstickMonth,");
            sb.Append(" MYUPTCUP.YardstickRevision AS YardstickRevision,");
            sb.Append(" MYUPTCUP.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sb.Append(" MYUPTCUP.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sb.Append(" MYUPTCUP.YardstickCode AS YardstickCode,");
            sb.Append(" MYUPTCUP.ConstitutionSequence AS ConstitutionSequence,");
            sb.Append(" MYUPTCUP.InputType AS InputType,");
            sb.Append(" MYUPTCUP.Formula AS Formula,");
            sb.Append(" MYUPTCUP.RoundFormula AS RoundFormula,");
            sb.Append(" MYUPTCUP.Enabled AS Enabled,");
            sb.Append(" MYUPTCUP.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MYUPTCUP.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_YardstickUnitPriceTableConstitutionUnitPrices MYUPTCUP");
            //条件取得
            sb.Append(" WHERE MYUPTCUP.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND MYUPTCUP.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYUPTCUP.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYUPTCUP.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYUPTCUP.YardstickYear = @YardstickYear");
            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
            };
            // Dapper binds the anonymous object's properties to the @ placeholders by name, so the
            // WHERE terms may appear in any order.
            return Connection.Query<YardstickUnitPriceTableConstitutionUnitPriceDBEntity>(sb.ToString(), param).ToList();
        }

        /// <summary>
        /// VALUES without a column list binds the thirteen placeholders by position, so their order
        /// must follow the table's column order. A column added to the table needs a placeholder
        /// here too. Returns the affected-row count, 1 for the inserted row.
        /// </summary>
        public int Insert(YardstickUnitPriceTableConstitutionUnitPriceDBEntity entity)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickUnitPriceTableConstitutionUnitPrices");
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
            var param = new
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
                UpdateTimestamp = entity.UpdateTimestamp,
            };
            // Enabled is passed as the entity holds it, whereas BulkInsert sends it through
            // QueryHelper.ConvertBoolToInt.
            return Connection.Execute(sb.ToString(), param);
        }

        public int BulkInsert(List<YardstickUnitPriceTableConstitutionUnitPriceDBEntity> entityList)
        {
            // An empty list returns 0 without contacting the database, because VALUES with no
            // tuple is not valid SQL. A null list throws from Any().
            if (entityList.Any() == false) { return 0; }
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickUnitPriceTableConstitutionUnitPrices");
            sb.Append(" VALUES ");
            var param = new DynamicParameters();
            var flg = true;
            var index = 0;
            foreach (var entity in entityList)
            {
                // flg is true only before the first tuple, so the separator goes between tuples
                // and never before the first one.
                if (flg == false)
                {
                    sb.AppendLine(",");
                }

                sb.Append("(");
                // Each placeholder's suffix must match the name given to the matching param.Add
                // call below, or that placeholder has no value.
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
                param.Add("YardstickYear" + index, entity.YardstickYear);
                param.Add("YardstickMonth" + index, entity.YardstickMonth);
                param.Add("YardstickRevision" + index, entity.YardstickRevision);
                param.Add("YardstickOrdererCategoryCode" + index, entity.YardstickOrdererCategoryCode);
                param.Add("YardstickStandardCategoryCode" + index, entity.YardstickStandardCategoryCode);
                param.Add("YardstickCode" + index, entity.YardstickCode);
                param.Add("ConstitutionSequence" + index, entity.ConstitutionSequence);
                param.Add("InputType" + index, entity.InputType);
                param.Add("Formula" + index, entity.Formula);
                param.Add("RoundFormula" + index, entity.RoundFormula);
                param.Add("Enabled" + index, QueryHelper.ConvertBoolToInt(entity.Enabled));
                param.Add("UpdateUserCode" + index, entity.UpdateUserCode);
                param.Add("UpdateTimestamp" + index, entity.UpdateTimestamp);
                flg = false;
                index++;
            }
            // Returns the affected-row count for the whole statement, for example 2 for two rows.
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// Matches all six arguments, so it removes every constitution row of one yardstick code
        /// under that year, month, revision and category pair, whatever its sequence. Returns the
        /// number of rows removed, 0 when none matched.
        /// </summary>
        public int Delete(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode,
            string yardstickCode
            )
        {
            var sb = new StringBuilder();
            sb.Append("DELETE FROM M_YardstickUnitPriceTableConstitutionUnitPrices");
            sb.Append(" WHERE YardstickCode = @YardstickCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickYear = @YardstickYear");
            var param = new
            {
                YardstickCode = yardstickCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickRevision = yardstickRevision,
                YardstickMonth = yardstickMonth,
                YardstickYear = yardstickYear
            };
            return Connection.Execute(sb.ToString(), param);
        }
    }
}
