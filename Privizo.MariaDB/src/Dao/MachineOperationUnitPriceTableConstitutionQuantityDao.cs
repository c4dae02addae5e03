/*
 * Reads, adds and removes rows of M_MachineOperationUnitPriceTableConstitutionQuantities through
 * Dapper on the connection given at construction. Every column, alias and placeholder is produced
 * with nameof on MachineOperationUnitPriceTableConstitutionQuantityDBEntity, so the SQL follows
 * that entity's property names. This table carries a RoundSettingKind column between Formula and
 * RoundFormula, giving fourteen columns in both the select list and the insert. Select returns all
 * rows for a year, month, revision, orderer category and standard category. Delete removes the
 * rows for those keys and one machine operation code, and Insert adds one row. No fields are
 * declared, so the calls share no state and need no particular order.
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
    public class MachineOperationUnitPriceTableConstitutionQuantityDao : BaseDao
    {
        /// <summary>
        /// Passes the caller's connection straight to BaseDao; the methods here reach the database
        /// through the base's Connection member.
        /// </summary>
        public MachineOperationUnitPriceTableConstitutionQuantityDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Gives back every row whose five key columns equal the arguments, or an empty list when
        /// none do. A null argument never matches, because = NULL is not true in SQL, so it also
        /// yields an empty list.
        /// </summary>
        public List<MachineOperationUnitPriceTableConstitutionQuantityDBEntity> Select(string machineOperationYear, 
            string machineOperationMonth, short machineOperationRevision,
            string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode)
        {
            // The SQL text is concatenated piece by piece, with each piece after "SELECT" starting
            // with a space to keep tokens apart.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            // For example this appends " MYUPTCQ.MachineOperationYear AS MachineOperationYear,";
            // the alias lets Dapper place the value in the entity property of the same name.
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationYear)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationYear)},");
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationMonth)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationMonth)},");
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationRevision)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationRevision)},");
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationOrdererCategoryCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationOrdererCategoryCode)},");
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationStandardCategoryCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationStandardCategoryCode)},");
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationCode)},");
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.ConstitutionSequence)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.ConstitutionSequence)},");
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.InputType)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.InputType)},");
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.Formula)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.Formula)},");
            // RoundSettingKind sits between Formula and RoundFormula here just as it does in
            // Insert; only Insert depends on that position, because its value list is positional.
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.RoundSettingKind)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.RoundSettingKind)},");
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.RoundFormula)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.RoundFormula)},");
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.Enabled)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.Enabled)},");
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.UpdateUserCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.UpdateUserCode)},");
            // Last column of the list, so no comma follows it before FROM.
            sql.Append($" MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.UpdateTimestamp)} AS {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.UpdateTimestamp)}");
            // MYUPTCQ is the alias that qualifies every column in this statement.
            sql.Append(" FROM M_MachineOperationUnitPriceTableConstitutionQuantities MYUPTCQ");
            // All five equality tests must hold for a row to be returned. Their order, standard
            // category first and year last, does not change the result.
            sql.Append($" WHERE MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationStandardCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationStandardCategoryCode)}");
            sql.Append($" AND MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationOrdererCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationOrdererCategoryCode)}");
            sql.Append($" AND MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationRevision)} = @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationRevision)}");
            sql.Append($" AND MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationMonth)} = @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationMonth)}");
            sql.Append($" AND MYUPTCQ.{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationYear)} = @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationYear)}");

            // The member names are the method's camelCase parameters, while the placeholders use
            // the PascalCase property names; the binding depends on these staying the same apart
            // from the first letter's case. The revision is a short and binds as a 16-bit integer.
            var param = new
            {
                machineOperationYear,
                machineOperationMonth,
                machineOperationRevision,
                machineOperationOrdererCategoryCode,
                machineOperationStandardCategoryCode
            };

            // Each row is mapped onto a new entity by matching column aliases to property names,
            // and the whole result is returned as a List. With no ORDER BY, row order is whatever
            // the database produces.
            return Connection.Query<MachineOperationUnitPriceTableConstitutionQuantityDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// Inserts one row built from entity and returns the affected-row count, 1 for the single
        /// row.
        /// </summary>
        public int Insert(MachineOperationUnitPriceTableConstitutionQuantityDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationUnitPriceTableConstitutionQuantities");
            // No column list precedes VALUES, so the fourteen placeholders bind to the table's
            // columns by position. Their order and count must match the table definition; an extra
            // or missing value makes the insert fail, and a swapped pair stores values in the
            // wrong columns.
            sql.Append(" VALUES ");
            sql.Append($"(@{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationYear)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationMonth)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationRevision)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationOrdererCategoryCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationStandardCategoryCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.ConstitutionSequence)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.InputType)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.Formula)},");
            // RoundSettingKind is the tenth value, so in table order it must be the column right
            // after Formula.
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.RoundSettingKind)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.RoundFormula)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.Enabled)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.UpdateUserCode)},");
            // The last placeholder carries the closing parenthesis of the value list.
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.UpdateTimestamp)})");

            // Copies the fourteen entity properties one by one under names equal to the
            // placeholders. A new column needs an entry here as well as a placeholder above.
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
                RoundSettingKind = entity.RoundSettingKind,
                RoundFormula = entity.RoundFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Runs the insert once and returns what Execute reports as rows affected.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Deletes the rows matching Select's five keys plus machineOperationCode and returns the
        /// number removed, which is 0 when nothing matches. ConstitutionSequence is not filtered,
        /// so all sequences under that operation code are removed together.
        /// </summary>
        public int Delete(string machineOperationYear, 
            string machineOperationMonth, short machineOperationRevision, 
            string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode, string machineOperationCode)
        {
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_MachineOperationUnitPriceTableConstitutionQuantities");
            // This statement has no alias, so the columns are named bare. Six ANDed equality tests
            // decide which rows go, and a null argument deletes nothing.
            sql.Append($" WHERE {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationCode)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationStandardCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationStandardCategoryCode)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationOrdererCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationOrdererCategoryCode)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationRevision)} = @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationRevision)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationMonth)} = @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationMonth)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationYear)} = @{nameof(MachineOperationUnitPriceTableConstitutionQuantityDBEntity.MachineOperationYear)}");

            // Same naming pattern as Select, with machineOperationCode added for the
            // operation-code test.
            var param = new
            {
                machineOperationYear,
                machineOperationMonth,
                machineOperationRevision,
                machineOperationOrdererCategoryCode,
                machineOperationStandardCategoryCode,
                machineOperationCode
            };

            // Returns the affected-row count so the caller can see whether anything was removed.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
