/*
 * Reads, adds and removes the district rows of M_ERAMachineLossDistricts, each identified by year,
 * month, revision and district code, through Dapper on the connection given to the constructor.
 * Select hands back the enabled districts of one period. Insert appends a district and places it
 * after the period's current highest display order. Delete drops one district by its full key. SQL
 * text is assembled with a StringBuilder, and all values reach the server as named parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;

using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    public class ERAMachineLossDistrictDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// No fields here; the connection is kept by BaseDao and read through Connection.
        /// </summary>
        public ERAMachineLossDistrictDao(MySqlConnection connection) : base(connection)
        {
        }
        #endregion

        #region S E L E C T

        /// <summary>
        /// Returns the enabled districts for one year, month and revision, or an empty list when
        /// none are enabled or none exist. No ORDER BY is given, so row order is whatever the
        /// server returns.
        /// </summary>
        public List<ERAMachineLossDistrictDBEntity> Select
        (
            string eraMachineLossYear,
            string eraMachineLossMonth,
            Int16 eraMachineLossRevision
        )
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MERAMLD.ERAMachineLossYear AS ERAMachineLossYear,");
            sql.Append(" MERAMLD.ERAMachineLossMonth AS ERAMachineLossMonth,");
            sql.Append(" MERAMLD.ERAMachineLossRevision AS ERAMachineLossRevision,");
            sql.Append(" MERAMLD.ERAMachineLossDistrictCode AS ERAMachineLossDistrictCode,");
            sql.Append(" MERAMLD.ERAMachineLossDistrictName AS ERAMachineLossDistrictName,");
            sql.Append(" MERAMLD.DisplayOrder AS DisplayOrder,");
            sql.Append(" MERAMLD.Enabled AS Enabled,");
            sql.Append(" MERAMLD.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MERAMLD.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ERAMachineLossDistricts MERAMLD");
            sql.Append(" WHERE MERAMLD.Enabled = True");
            sql.Append(" AND MERAMLD.ERAMachineLossRevision = @ERAMachineLossRevision");
            sql.Append(" AND MERAMLD.ERAMachineLossMonth = @ERAMachineLossMonth");
            sql.Append(" AND MERAMLD.ERAMachineLossYear = @ERAMachineLossYear");

            // The anonymous object's property names are what Dapper matches against the @
            // parameters, so renaming either side alone breaks the binding.
            return Connection.Query<ERAMachineLossDistrictDBEntity>
            (
                sql.ToString(),
                new
                {
                    ERAMachineLossYear = eraMachineLossYear,
                    ERAMachineLossMonth = eraMachineLossMonth,
                    ERAMachineLossRevision = eraMachineLossRevision
                }
                // buffered #true represent that Dapper read all data from server once.
            ).ToList();
        }
        #endregion

        #region I N S E R T

        /// <summary>
        /// Inserts one district and returns Execute's count of affected rows. The VALUES list is
        /// positional with no column names, so it must follow the table's column order, with
        /// display order placed between the district name and Enabled.
        /// </summary>
        public int Insert(ERAMachineLossDistrictDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_ERAMachineLossDistricts");
            sql.Append(" VALUES(");
            sql.Append(" @ERAMachineLossYear,");
            sql.Append(" @ERAMachineLossMonth,");
            sql.Append(" @ERAMachineLossRevision,");
            sql.Append(" @ERAMachineLossDistrictCode,");
            sql.Append(" @ERAMachineLossDistrictName,");
            // The display order is derived rather than passed in: one past the largest
            // DisplayOrder already stored for the same year, month and revision, or 1 for a
            // period's first district. For example, orders 1 to 3 give 4. Disabled districts are
            // included in the maximum.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MERAMLD.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_ERAMachineLossDistricts MERAMLD");
            sql.Append(" WHERE MERAMLD.ERAMachineLossRevision = @ERAMachineLossRevision");
            sql.Append(" AND MERAMLD.ERAMachineLossMonth = @ERAMachineLossMonth");
            sql.Append(" AND MERAMLD.ERAMachineLossYear = @ERAMachineLossYear),");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            return Connection.Execute
            (
                sql.ToString(),
                new
                {
                    ERAMachineLossYear = entity.ERAMachineLossYear,
                    ERAMachineLossMonth = entity.ERAMachineLossMonth,
                    ERAMachineLossRevision = entity.ERAMachineLossRevision,
                    ERAMachineLossDistrictCode = entity.ERAMachineLossDistrictCode,
                    ERAMachineLossDistrictName = entity.ERAMachineLossDistrictName,
                    Enabled = entity.Enabled,
                    UpdateUserCode = entity.UpdateUserCode,
                    UpdateTimestamp = entity.UpdateTimestamp
                }
            );
        }
        #endregion

        #region D E L E T E
        /// <summary>
        /// Deletes the district that matches the code and the full period, ignoring Enabled, and
        /// returns the rows removed; 0 when no row matched.
        /// </summary>
        public int Delete
        (
            string eraMachineLossYear,
            string eraMachineLossMonth,
            Int16 eraMachineLossRevision,
            string eraMachineLossDistrictCode
        )
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM M_ERAMachineLossDistricts");
            sql.Append(" WHERE ERAMachineLossDistrictCode = @ERAMachineLossDistrictCode");
            sql.Append(" AND ERAMachineLossRevision = @ERAMachineLossRevision");
            sql.Append(" AND ERAMachineLossMonth = @ERAMachineLossMonth");
            sql.Append(" AND ERAMachineLossYear = @ERAMachineLossYear");

            return Connection.Execute
            (
                sql.ToString(),
                new
                {
                    ERAMachineLossYear = eraMachineLossYear,
                    ERAMachineLossMonth = eraMachineLossMonth,
                    ERAMachineLossRevision = eraMachineLossRevision,
                    ERAMachineLossDistrictCode = eraMachineLossDistrictCode
                }
            );
        }

        #endregion
    }
}
