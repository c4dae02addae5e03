/*
 * Reads, adds and removes rows of the M_MachineOperationUnitPriceTableConstitutionPrices table
 * through Dapper, on a MySqlConnection supplied by the caller. Each statement is built in a
 * StringBuilder from nameof of the entity's properties, so SQL column names, result aliases and
 * placeholder names all equal the property names of
 * MachineOperationUnitPriceTableConstitutionPriceDBEntity. Select fetches every row for one year,
 * month, revision, orderer category and standard category. Delete narrows those same five keys by
 * one machine operation code, and Insert writes a single row. The class declares no fields, so its
 * methods can be called in any order, and each one issues a single statement of its own.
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
    public class MachineOperationUnitPriceTableConstitutionPriceDao : BaseDao
    {
        /// <summary>
        /// The connection is handed to BaseDao unchanged, and the methods below reach the database
        /// only through the base's Connection member.
        /// </summary>
        public MachineOperationUnitPriceTableConstitutionPriceDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Returns the rows whose five key columns equal the five arguments, as a list that is
        /// empty when nothing matches. Each test is plain equality, so a null argument compares as
        /// SQL NULL and matches no row: a null code yields an empty list, not every row.
        /// </summary>
        public List<MachineOperationUnitPriceTableConstitutionPriceDBEntity> Select(string machineOperationYear, 
            string machineOperationMonth, short machineOperationRevision, 
            string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode)
        {
            // Each piece after the first begins with a space because StringBuilder adds nothing
            // between appended strings; without it, keywords and names would fuse, as in
            // "SELECTMYUPTCP".
            var sql = new StringBuilder();
            sql.Append("SELECT");
            // nameof yields the bare property name, so this appends " MYUPTCP.MachineOperationYear
            // AS MachineOperationYear,". The alias is the name Dapper matches to the entity
            // property, and renaming the property also renames the column the query asks for.
            sql.Append($" MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationYear)} AS {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationYear)},");
            sql.Append($" MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationMonth)} AS {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationMonth)},");
            sql.Append($" MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationRevision)} AS {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationRevision)},");
            sql.Append($" MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationOrdererCategoryCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationOrdererCategoryCode)},");
            sql.Append($" MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationStandardCategoryCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationStandardCategoryCode)},");
            sql.Append($" MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationCode)},");
            sql.Append($" MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.ConstitutionSequence)} AS {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.ConstitutionSequence)},");
            sql.Append($" MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.InputType)} AS {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.InputType)},");
            sql.Append($" MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.Formula)} AS {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.Formula)},");
            sql.Append($" MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.RoundFormula)} AS {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.RoundFormula)},");
            sql.Append($" MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.Enabled)} AS {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.Enabled)},");
            sql.Append($" MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.UpdateUserCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.UpdateUserCode)},");
            // The last selected column has no trailing comma because FROM comes next; a column
            // added after it must take over the comma.
            sql.Append($" MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.UpdateTimestamp)} AS {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.UpdateTimestamp)}");
            // MYUPTCP is an alias valid only inside this statement, and every column reference in
            // the select list and the WHERE clause is qualified with it.
            sql.Append(" FROM M_MachineOperationUnitPriceTableConstitutionPrices MYUPTCP");
            // The five conditions are joined with AND, so a row comes back only when all five
            // hold. Listing standard category first and year last has no effect on which rows
            // match.
            sql.Append($" WHERE MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationStandardCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationStandardCategoryCode)}"); 
            sql.Append($" AND MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationOrdererCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationOrdererCategoryCode)}");
            sql.Append($" AND MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationRevision)} = @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationRevision)}");
            sql.Append($" AND MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationMonth)} = @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationMonth)}");
            sql.Append($" AND MYUPTCP.{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationYear)} = @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationYear)}");

            // Supplies the parameter values. Its members carry the method's camelCase parameter
            // names, while the placeholders above carry the PascalCase property names, so binding
            // relies on the two spellings agreeing apart from the case of the first letter.
            // machineOperationRevision is a short, so it is bound as a 16-bit integer.
            var param = new
            {
                machineOperationYear,
                machineOperationMonth,
                machineOperationRevision,
                machineOperationOrdererCategoryCode,
                machineOperationStandardCategoryCode
            };

            // Query maps each result row onto a new entity by column alias, and ToList gathers
            // them into a List. The statement has no ORDER BY, so the rows arrive in whatever
            // order the database returns them.
            return Connection.Query<MachineOperationUnitPriceTableConstitutionPriceDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// Writes one row taken from entity and returns the affected-row count the database
        /// reports, which is 1 for a single inserted row.
        /// </summary>
        public int Insert(MachineOperationUnitPriceTableConstitutionPriceDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationUnitPriceTableConstitutionPrices");
            // The statement names no columns, so the thirteen placeholders are matched to the
            // table's columns by position. Their order must follow the table's column order and
            // their count must equal its column count; otherwise the insert fails or values land
            // in the wrong columns.
            sql.Append(" VALUES ");
            // The value list opens here with "(@MachineOperationYear,"; the closing parenthesis is
            // appended together with the last placeholder, UpdateTimestamp.
            sql.Append($"(@{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationYear)},"); 
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationMonth)},"); 
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationRevision)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationOrdererCategoryCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationStandardCategoryCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.ConstitutionSequence)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.InputType)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.Formula)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.RoundFormula)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.Enabled)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.UpdateUserCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.UpdateTimestamp)})");

            // Each member is named like a placeholder above, so each @Name receives the entity
            // property of the same name. A column added to the table needs a member here and a
            // placeholder above, in the matching position.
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

            // Execute runs the statement once with these values and returns the affected-row
            // count.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Removes the rows that match Select's five keys plus machineOperationCode and returns how
        /// many were deleted, with 0 when none match. ConstitutionSequence is not part of the
        /// filter, so every sequence stored under that code is removed in one call.
        /// </summary>
        public int Delete(string machineOperationYear, 
            string machineOperationMonth, short machineOperationRevision, 
            string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode, string machineOperationCode)
        {
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_MachineOperationUnitPriceTableConstitutionPrices");
            // Unlike Select, this statement uses no table alias, so the column names stand bare.
            // All six conditions are ANDed, and a null argument matches nothing, so nothing is
            // deleted.
            sql.Append($" WHERE {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationCode)}"); 
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationStandardCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationStandardCategoryCode)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationOrdererCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationOrdererCategoryCode)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationRevision)} = @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationRevision)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationMonth)} = @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationMonth)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationYear)} = @{nameof(MachineOperationUnitPriceTableConstitutionPriceDBEntity.MachineOperationYear)}");

            // The same camelCase-to-placeholder naming as in Select, with machineOperationCode
            // added to feed the sixth condition.
            var param = new
            {
                machineOperationYear,
                machineOperationMonth,
                machineOperationRevision,
                machineOperationOrdererCategoryCode,
                machineOperationStandardCategoryCode,
                machineOperationCode
            };

            // The returned count lets the caller tell whether any row was actually removed.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
