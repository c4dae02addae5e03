/*
 * Reads, adds and removes rows of M_MachineOperationUnitPriceTableConstitutionUnitPrices through
 * Dapper, using a MySqlConnection that the caller supplies. Column references, result aliases and
 * parameter placeholders are generated with nameof from
 * MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity, so the SQL stays tied to that
 * entity's property names. Select returns every row for one year, month, revision, orderer
 * category and standard category. Delete removes the rows for those keys and one machine operation
 * code, and Insert writes a single thirteen-column row. With no fields of its own, the class
 * leaves callers free to use its methods in any order.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class MachineOperationUnitPriceTableConstitutionUnitPriceDao : BaseDao
    {
        /// <summary>
        /// Only hands the connection to BaseDao; every method here runs its SQL through the base's
        /// Connection member.
        /// </summary>
        public MachineOperationUnitPriceTableConstitutionUnitPriceDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Returns all rows whose five key columns equal the arguments; an empty list means none
        /// matched. Since each comparison is plain equality, a null argument matches no row at all.
        /// </summary>
        public List<MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity> Select(string machineOperationYear, 
            string machineOperationMonth, short machineOperationRevision, 
            string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode)
        {
            // The query text is built from fragments, and every fragment after "SELECT" begins
            // with a space so adjacent tokens stay separate.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            // This appends " MYUPTCUP.MachineOperationYear AS MachineOperationYear,". The alias
            // equals the property name, which is what lets Dapper populate the entity without
            // extra mapping.
            sql.Append($" MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationYear)} AS {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationYear)},");
            sql.Append($" MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationMonth)} AS {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationMonth)},");
            sql.Append($" MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationRevision)} AS {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationRevision)},");
            sql.Append($" MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationOrdererCategoryCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationOrdererCategoryCode)},");
            sql.Append($" MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationStandardCategoryCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationStandardCategoryCode)},");
            sql.Append($" MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationCode)},");
            sql.Append($" MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.ConstitutionSequence)} AS {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.ConstitutionSequence)},");
            sql.Append($" MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.InputType)} AS {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.InputType)},");
            sql.Append($" MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.Formula)} AS {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.Formula)},");
            sql.Append($" MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.RoundFormula)} AS {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.RoundFormula)},");
            sql.Append($" MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.Enabled)} AS {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.Enabled)},");
            sql.Append($" MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.UpdateUserCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.UpdateUserCode)},");
            // No comma after the last column, because FROM follows immediately.
            sql.Append($" MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.UpdateTimestamp)} AS {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.UpdateTimestamp)}");
            // MYUPTCUP is the alias that qualifies each column in both the select list and the
            // WHERE clause.
            sql.Append(" FROM M_MachineOperationUnitPriceTableConstitutionUnitPrices MYUPTCUP");
            // The five equality tests are ANDed, so only rows satisfying all of them are returned;
            // the order in which they are written does not matter.
            sql.Append($" WHERE MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationStandardCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationStandardCategoryCode)}");
            sql.Append($" AND MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationOrdererCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationOrdererCategoryCode)}");
            sql.Append($" AND MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationRevision)} = @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationRevision)}");
            sql.Append($" AND MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationMonth)} = @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationMonth)}");
            sql.Append($" AND MYUPTCUP.{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationYear)} = @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationYear)}");

            // The members here are named after the camelCase method parameters, while the
            // placeholders use PascalCase property names; binding relies on the two agreeing apart
            // from the case of the first letter. The short revision is bound as a 16-bit integer.
            var param = new
            {
                machineOperationYear,
                machineOperationMonth,
                machineOperationRevision,
                machineOperationOrdererCategoryCode,
                machineOperationStandardCategoryCode
            };

            // Each returned row becomes a new entity filled by alias-to-property matching, and
            // ToList hands back the full set. Row order is not fixed, since there is no ORDER BY.
            return Connection.Query<MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// Writes one row from entity and returns the affected-row count, 1 for the single row
        /// inserted.
        /// </summary>
        public int Insert(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationUnitPriceTableConstitutionUnitPrices");
            // Because no column list is given, the values are assigned to the table's columns by
            // position. The thirteen placeholders below must stay in table column order and match
            // its column count, or the insert fails or puts values into the wrong columns.
            sql.Append(" VALUES ");
            // Starts the value list with "(@MachineOperationYear,"; the list is closed by the
            // parenthesis after the final placeholder.
            sql.Append($"(@{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationYear)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationMonth)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationRevision)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationOrdererCategoryCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationStandardCategoryCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.ConstitutionSequence)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.InputType)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.Formula)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.RoundFormula)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.Enabled)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.UpdateUserCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.UpdateTimestamp)})");

            // Copies each entity property into a member of the same name, so every @Name
            // placeholder above finds its value. A new column requires both a member here and a
            // placeholder in the right position above.
            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                ConstitutionSequence = entity.ConstitutionSequence,
                InputType = entity.InputType,
                Formula = entity.Formula,
                RoundFormula = entity.RoundFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Runs the insert once and returns the number of rows Execute reports as affected.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Deletes the rows that match Select's five keys plus machineOperationCode and returns the
        /// number removed, 0 if none matched. Rows are not narrowed by ConstitutionSequence, so all
        /// sequences under that operation code disappear together.
        /// </summary>
        public int Delete(string machineOperationYear, 
            string machineOperationMonth, short machineOperationRevision, 
            string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode, string machineOperationCode)
        {
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_MachineOperationUnitPriceTableConstitutionUnitPrices");
            // Written without a table alias, so the columns appear bare. A row is deleted only
            // when all six ANDed conditions hold, so a null argument deletes nothing.
            sql.Append($" WHERE {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationCode)}"); 
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationStandardCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationStandardCategoryCode)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationOrdererCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationOrdererCategoryCode)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationRevision)} = @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationRevision)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationMonth)} = @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationMonth)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationYear)} = @{nameof(MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity.MachineOperationYear)}");

            // Uses the same camelCase naming as Select, with machineOperationCode added for the
            // operation-code condition.
            var param = new
            {
                machineOperationYear,
                machineOperationMonth,
                machineOperationRevision,
                machineOperationOrdererCategoryCode,
                machineOperationStandardCategoryCode,
                machineOperationCode
            };

            // Returns the rows-affected count, so a caller can check whether the delete found
            // anything.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
