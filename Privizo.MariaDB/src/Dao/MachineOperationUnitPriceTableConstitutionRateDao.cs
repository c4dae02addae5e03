/*
 * Reads, adds and removes rows of M_MachineOperationUnitPriceTableConstitutionRates through Dapper
 * on the MySqlConnection passed in at construction. The SQL is assembled from nameof of
 * MachineOperationUnitPriceTableConstitutionRateDBEntity's properties, so columns, aliases and
 * placeholders share those property names. Select loads all rows for one year, month, revision,
 * orderer category and standard category. Delete removes the rows for those keys and one machine
 * operation code, and Insert stores one row of thirteen values. The class declares no fields, so
 * each call stands alone and any call order works.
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
    public class MachineOperationUnitPriceTableConstitutionRateDao : BaseDao
    {
        /// <summary>
        /// Forwards the connection to BaseDao; every statement below goes through the base's
        /// Connection member.
        /// </summary>
        public MachineOperationUnitPriceTableConstitutionRateDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Returns the rows whose year, month, revision, orderer category and standard category all
        /// equal the arguments, or an empty list if none do. A null argument compares as NULL and
        /// matches nothing.
        /// </summary>
        public List<MachineOperationUnitPriceTableConstitutionRateDBEntity> Select(string machineOperationYear,
            string machineOperationMonth, short machineOperationRevision,
            string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode)
        {
            // The leading space on each appended piece is what separates it from the previous one;
            // StringBuilder adds no separators of its own.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            // nameof turns this into " MMOUPTCR.MachineOperationYear AS MachineOperationYear,",
            // and Dapper fills the entity property whose name equals the alias.
            sql.Append($" MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationYear)} AS {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationYear)},");
            sql.Append($" MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationMonth)} AS {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationMonth)},");
            sql.Append($" MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationRevision)} AS {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationRevision)},");
            sql.Append($" MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationOrdererCategoryCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationOrdererCategoryCode)},");
            sql.Append($" MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationStandardCategoryCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationStandardCategoryCode)},");
            sql.Append($" MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationCode)},");
            sql.Append($" MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.ConstitutionSequence)} AS {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.ConstitutionSequence)},");
            sql.Append($" MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.InputType)} AS {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.InputType)},");
            sql.Append($" MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.Formula)} AS {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.Formula)},");
            sql.Append($" MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.RoundFormula)} AS {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.RoundFormula)},");
            sql.Append($" MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.Enabled)} AS {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.Enabled)},");
            sql.Append($" MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.UpdateUserCode)} AS {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.UpdateUserCode)},");
            // Final column, so no comma precedes FROM; a column appended after it needs the comma
            // moved.
            sql.Append($" MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.UpdateTimestamp)} AS {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.UpdateTimestamp)}");
            // MMOUPTCR is the alias used to qualify every column in this query.
            sql.Append(" FROM M_MachineOperationUnitPriceTableConstitutionRates MMOUPTCR");
            // A row is returned only if all five ANDed equality tests hold. Their order does not
            // affect which rows match.
            sql.Append($" WHERE MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationStandardCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationStandardCategoryCode)}");
            sql.Append($" AND MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationOrdererCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationOrdererCategoryCode)}");
            sql.Append($" AND MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationRevision)} = @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationRevision)}");
            sql.Append($" AND MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationMonth)} = @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationMonth)}");
            sql.Append($" AND MMOUPTCR.{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationYear)} = @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationYear)}");

            // The camelCase member names must agree, apart from the first letter's case, with the
            // PascalCase placeholders above for each value to reach its parameter. The revision
            // binds as a 16-bit integer because it is a short.
            var param = new
            {
                machineOperationYear,
                machineOperationMonth,
                machineOperationRevision,
                machineOperationOrdererCategoryCode,
                machineOperationStandardCategoryCode
            };

            // Query builds one entity per row by matching aliases to property names, and ToList
            // returns them together. No ORDER BY is given, so order is up to the database.
            return Connection.Query<MachineOperationUnitPriceTableConstitutionRateDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// Inserts a single row taken from entity and returns the rows-affected count, which is 1
        /// for that row.
        /// </summary>
        public int Insert(MachineOperationUnitPriceTableConstitutionRateDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationUnitPriceTableConstitutionRates");
            // VALUES without a column list binds the thirteen placeholders to the table's columns
            // in table order. The sequence below must track that order and count exactly, or the
            // statement is rejected or values are stored in the wrong columns.
            sql.Append(" VALUES ");
            // The opening parenthesis of the value list is attached to the first placeholder, and
            // the closing one to the last.
            sql.Append($"(@{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationYear)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationMonth)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationRevision)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationOrdererCategoryCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationStandardCategoryCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.ConstitutionSequence)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.InputType)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.Formula)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.RoundFormula)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.Enabled)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.UpdateUserCode)},");
            sql.Append($" @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.UpdateTimestamp)})");

            // Each member copies the entity property of the same name, so it lines up with the
            // matching placeholder. Adding a column means adding both a member and a placeholder,
            // the placeholder in the position the table expects.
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

            // Executes the insert once and returns its affected-row count.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Removes the rows that match Select's five keys plus machineOperationCode and returns how
        /// many went, 0 when nothing matched. ConstitutionSequence is not tested, so every sequence
        /// under the given operation code is deleted at once.
        /// </summary>
        public int Delete(string machineOperationYear,
            string machineOperationMonth, short machineOperationRevision,
            string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode, string machineOperationCode)
        {
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_MachineOperationUnitPriceTableConstitutionRates");
            // This statement uses no alias, so the column names stand bare. All six tests are
            // ANDed, so a row is removed only when every one holds, and a null argument removes
            // nothing.
            sql.Append($" WHERE {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationCode)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationStandardCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationStandardCategoryCode)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationOrdererCategoryCode)} = @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationOrdererCategoryCode)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationRevision)} = @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationRevision)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationMonth)} = @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationMonth)}");
            sql.Append($" AND {nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationYear)} = @{nameof(MachineOperationUnitPriceTableConstitutionRateDBEntity.MachineOperationYear)}");

            // Follows Select's naming, with machineOperationCode added for the first condition of
            // this WHERE clause.
            var param = new
            {
                machineOperationYear,
                machineOperationMonth,
                machineOperationRevision,
                machineOperationOrdererCategoryCode,
                machineOperationStandardCategoryCode,
                machineOperationCode
            };

            // The count returned tells the caller whether the delete touched any row.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
