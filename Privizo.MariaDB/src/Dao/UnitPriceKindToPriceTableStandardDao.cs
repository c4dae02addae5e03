/*
 * Reads and writes rows of C_UnitPriceKindsToPriceTableStandards, each tying a unit price key
 * (district code, year, month, revision) to a price table standard key (year, month, revision)
 * with an IsDefault flag. Select lists the standards of one unit price key without joins or
 * ordering. SelectMaxRevision returns the next free standard revision for a given standard year
 * and month, a value a caller can put on the entity before Insert. The Delete overloads remove
 * either all standards of a unit price key or a single one. Nothing here touches
 * C_UnitPriceKindsToPriceTables, so links under a deleted standard stay unless removed through
 * that table's DAO.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class UnitPriceKindToPriceTableStandardDao : BaseDao
    {
        /// <summary>
        /// The connection goes to BaseDao and is used through its Connection member; this class
        /// never opens, closes or disposes it.
        /// </summary>
        public UnitPriceKindToPriceTableStandardDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Select
        /// </summary>
        /// <param name="unitPriceDistrictCode">Unit price district code</param>
        /// <param name="unitPriceYear">Unit price year</param>
        /// <param name="unitPriceMonth">Unit price month</param>
        /// <param name="unitPriceRevision">Unit price revision</param>
        /// <returns>IEnumerable UnitPriceKindToPriceTableStandardDBEntity</returns>
        public IEnumerable<UnitPriceKindToPriceTableStandardDBEntity> Select(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
        {
            // There is no ORDER BY, so the order of the returned standards is whatever the
            // database yields and must not be relied upon.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" UnitPriceDistrictCode,");
            sql.Append(" UnitPriceYear,");
            sql.Append(" UnitPriceMonth,");
            sql.Append(" UnitPriceRevision,");
            sql.Append(" PriceTableStandardYear,");
            sql.Append(" PriceTableStandardMonth,");
            sql.Append(" PriceTableStandardRevision,");
            // Columns are unaliased because they already carry the entity's property names, which
            // Dapper matches by name.
            sql.Append(" IsDefault");
            sql.Append(" FROM C_UnitPriceKindsToPriceTableStandards");
            sql.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            // All four unit price key parts must match; an unknown key yields an empty sequence,
            // not null.
            sql.Append(" AND UnitPriceRevision = @UnitPriceRevision");

            var param = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision
            };

            // Each row maps to a new entity; IsDefault is returned as stored and not checked for
            // uniqueness here.
            return Connection.Query<UnitPriceKindToPriceTableStandardDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// Check max revision
        /// </summary>
        /// <param name="unitPriceDistrictCode">Unit price district code</param>
        /// <param name="unitPriceYear">Unit price year</param>
        /// <param name="unitPriceMonth">Unit price month</param>
        /// <param name="unitPriceRevision">Unit price revision</param>
        /// <param name="priceTableStandardYear">Price table standard year</param>
        /// <param name="priceTableStandardMonth">Price table standard month</param>
        /// <returns>Next price table standard revision</returns>
        public short SelectMaxRevision(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision,
            string priceTableStandardYear,
            string priceTableStandardMonth)
        {
            // Despite the summary, the query yields the next revision to use, not the current
            // maximum.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            // MAX without GROUP BY makes this an aggregate over the filtered rows, so exactly one
            // row comes back. With no matching rows the bare column is NULL and the value is 0;
            // otherwise it is the largest revision plus one. Example: stored revisions 0, 1 and 2
            // give 3.
            sql.Append(" IF(PriceTableStandardRevision IS NULL, 0, MAX(PriceTableStandardRevision) + 1) AS PriceTableStandardRevision");
            sql.Append(" FROM C_UnitPriceKindsToPriceTableStandards");
            sql.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND UnitPriceRevision = @UnitPriceRevision");
            // Revisions are counted per unit price key plus standard year and month; the standard
            // revision is not filtered, since it is the value being computed.
            sql.Append(" AND PriceTableStandardYear = @PriceTableStandardYear");
            sql.Append(" AND PriceTableStandardMonth = @PriceTableStandardMonth");

            var param = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision,
                PriceTableStandardYear = priceTableStandardYear,
                PriceTableStandardMonth = priceTableStandardMonth
            };

            // The result is read into the entity type only to reach its PriceTableStandardRevision
            // property, which the alias above fills.
            var result = Connection.Query<UnitPriceKindToPriceTableStandardDBEntity>(sql.ToString(), param);
            // The aggregate returns one row, so this branch serves as a fallback that treats any
            // other row count like an empty set and starts numbering at 0.
            if (result.Count() != 1)
            {
                return 0;
            }

            // The revision is returned as a short to match the parameter type the other methods
            // take for standard revisions.
            return result.ElementAt(0).PriceTableStandardRevision;
        }

        /// <summary>
        /// Insert
        /// </summary>
        /// <param name="entity">UnitPriceKindToPriceTableStandardDBEntity</param>
        /// <returns>Execution result</returns>
        public int Insert(UnitPriceKindToPriceTableStandardDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            // VALUES lists no column names, so the eight values must follow the table's column
            // order exactly.
            sql.Append("INSERT INTO C_UnitPriceKindsToPriceTableStandards");
            sql.Append(" VALUES ");
            sql.Append("(@UnitPriceDistrictCode,");
            sql.Append(" @UnitPriceYear,");
            sql.Append(" @UnitPriceMonth,");
            sql.Append(" @UnitPriceRevision,");
            sql.Append(" @PriceTableStandardYear,");
            sql.Append(" @PriceTableStandardMonth,");
            // The revision is taken from the entity as given; Insert does not call
            // SelectMaxRevision itself, so a duplicate key is possible unless the caller obtained
            // it first.
            sql.Append(" @PriceTableStandardRevision,");
            // IsDefault is stored as passed; nothing here clears the flag on the unit price key's
            // other standards.
            sql.Append(" @IsDefault)");

            var param = new
            {
                UnitPriceDistrictCode = entity.UnitPriceDistrictCode,
                UnitPriceYear = entity.UnitPriceYear,
                UnitPriceMonth = entity.UnitPriceMonth,
                UnitPriceRevision = entity.UnitPriceRevision,
                PriceTableStandardYear = entity.PriceTableStandardYear,
                PriceTableStandardMonth = entity.PriceTableStandardMonth,
                PriceTableStandardRevision = entity.PriceTableStandardRevision,
                IsDefault = entity.IsDefault
            };

            // Dapper's Execute returns the number of inserted rows.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="unitPriceDistrictCode">Unit price district code</param>
        /// <param name="unitPriceYear">Unit price year</param>
        /// <param name="unitPriceMonth">Unit price month</param>
        /// <param name="unitPriceRevision">Unit price revision</param>
        /// <returns>Execution result</returns>
        public int Delete(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
        {
            // Removes every standard of the unit price key, whatever its year, month or revision.
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM C_UnitPriceKindsToPriceTableStandards");
            sql.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND UnitPriceRevision = @UnitPriceRevision");

            var param = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision
            };

            // Returns the deleted row count, which is 0 when the key has no standards.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="unitPriceDistrictCode">Unit price district code</param>
        /// <param name="unitPriceYear">Unit price year</param>
        /// <param name="unitPriceMonth">Unit price month</param>
        /// <param name="unitPriceRevision">Unit price revision</param>
        /// <param name="priceTableStandardYear">Price table standard year</param>
        /// <param name="priceTableStandardMonth">Price table standard month</param>
        /// <param name="priceTableStandardRevision">Price table standard revision</param>
        /// <returns>Execution result</returns>
        public int Delete(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision,
            string priceTableStandardYear,
            string priceTableStandardMonth,
            short priceTableStandardRevision)
        {
            // Removes exactly one standard, identified by the full unit price key and the full
            // standard key.
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM C_UnitPriceKindsToPriceTableStandards");
            sql.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND UnitPriceRevision = @UnitPriceRevision");
            sql.Append(" AND PriceTableStandardYear = @PriceTableStandardYear");
            sql.Append(" AND PriceTableStandardMonth = @PriceTableStandardMonth");
            // The revision is included, so other revisions of the same standard year and month are
            // kept and SelectMaxRevision still counts them.
            sql.Append(" AND PriceTableStandardRevision = @PriceTableStandardRevision");

            var param = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision,
                PriceTableStandardYear = priceTableStandardYear,
                PriceTableStandardMonth = priceTableStandardMonth,
                PriceTableStandardRevision = priceTableStandardRevision
            };

            // Returns the deleted row count: 0 or 1 if the seven columns form a unique key.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
