/*
 * Reads, adds and removes the district rows of M_ERABasicUnitPriceDistricts through Dapper on the
 * MySqlConnection given to the constructor. Each row is keyed by a year and month string, a
 * revision number and a district code. Every method builds its SQL text with a StringBuilder and
 * binds caller values as named parameters, so no value is spliced into the statement text. Select
 * returns only enabled rows. Insert works out the new row's display order itself. Delete removes
 * one district by its full key.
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
    public class ERABasicUnitPriceDistrictDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// Holds no state of its own; the connection goes to BaseDao and every query below reaches
        /// it through Connection.
        /// </summary>
        public ERABasicUnitPriceDistrictDao(MySqlConnection connection) : base(connection)
        {
        }
        #endregion

        #region S E L E C T

        /// <summary>
        /// Returns the enabled districts of one year, month and revision as a list, or an empty
        /// list when none match. Disabled rows are never returned. Rows come in whatever order the
        /// server yields, because no ORDER BY is set.
        /// </summary>
        public List<ERABasicUnitPriceDistrictDBEntity> Select
        (
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            Int16 eraBasicUnitPriceRevision
        )
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MERABUPD.ERABasicUnitPriceYear AS ERABasicUnitPriceYear,");
            sql.Append(" MERABUPD.ERABasicUnitPriceMonth AS ERABasicUnitPriceMonth,");
            sql.Append(" MERABUPD.ERABasicUnitPriceRevision AS ERABasicUnitPriceRevision,");
            sql.Append(" MERABUPD.ERABasicUnitPriceDistrictCode AS ERABasicUnitPriceDistrictCode,");
            sql.Append(" MERABUPD.ERABasicUnitPriceDistrictName AS ERABasicUnitPriceDistrictName,");
            sql.Append(" MERABUPD.DisplayOrder AS DisplayOrder,");
            sql.Append(" MERABUPD.Enabled AS Enabled,");
            sql.Append(" MERABUPD.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MERABUPD.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ERABasicUnitPriceDistricts MERABUPD");
            sql.Append(" WHERE MERABUPD.Enabled = True");
            sql.Append(" AND MERABUPD.ERABasicUnitPriceRevision = @ERABasicUnitPriceRevision");
            sql.Append(" AND MERABUPD.ERABasicUnitPriceMonth = @ERABasicUnitPriceMonth");
            sql.Append(" AND MERABUPD.ERABasicUnitPriceYear = @ERABasicUnitPriceYear");

            // Dapper binds parameters by name, so each property name of the anonymous object must
            // match an @ name in the SQL text.
            return Connection.Query<ERABasicUnitPriceDistrictDBEntity>
            (
                sql.ToString(),
                new
                {
                    ERABasicUnitPriceYear = eraBasicUnitPriceYear,
                    ERABasicUnitPriceMonth = eraBasicUnitPriceMonth,
                    ERABasicUnitPriceRevision = eraBasicUnitPriceRevision
                }
                // buffered #true represent that Dapper read all data from server once.
            ).ToList();
        }
        #endregion

        #region I N S E R T

        /// <summary>
        /// Adds one district and returns the affected-row count from Execute. The VALUES list has
        /// no column names, so its order must match the table's column order exactly. Adding or
        /// reordering a table column means editing this list to match.
        /// </summary>
        public int Insert(ERABasicUnitPriceDistrictDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_ERABasicUnitPriceDistricts");
            sql.Append(" VALUES(");
            sql.Append(" @ERABasicUnitPriceYear,");
            sql.Append(" @ERABasicUnitPriceMonth,");
            sql.Append(" @ERABasicUnitPriceRevision,");
            sql.Append(" @ERABasicUnitPriceDistrictCode,");
            sql.Append(" @ERABasicUnitPriceDistrictName,");
            // DisplayOrder is never taken from the entity. The subquery picks one more than the
            // highest order already stored for the same year, month and revision, or 1 when that
            // period has no rows yet. For example, stored orders 1, 2 and 5 give the new row 6.
            // Disabled rows count toward the maximum.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MERABUPD.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_ERABasicUnitPriceDistricts MERABUPD");
            sql.Append(" WHERE MERABUPD.ERABasicUnitPriceRevision = @ERABasicUnitPriceRevision");
            sql.Append(" AND MERABUPD.ERABasicUnitPriceMonth = @ERABasicUnitPriceMonth");
            sql.Append(" AND MERABUPD.ERABasicUnitPriceYear = @ERABasicUnitPriceYear),");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            return Connection.Execute
            (
                sql.ToString(),
                new
                {
                    ERABasicUnitPriceYear = entity.ERABasicUnitPriceYear,
                    ERABasicUnitPriceMonth = entity.ERABasicUnitPriceMonth,
                    ERABasicUnitPriceRevision = entity.ERABasicUnitPriceRevision,
                    ERABasicUnitPriceDistrictCode = entity.ERABasicUnitPriceDistrictCode,
                    ERABasicUnitPriceDistrictName = entity.ERABasicUnitPriceDistrictName,
                    Enabled = entity.Enabled,
                    UpdateUserCode = entity.UpdateUserCode,
                    UpdateTimestamp = entity.UpdateTimestamp
                }
            );
        }
        #endregion

        #region D E L E T E
        /// <summary>
        /// Removes the district matching all four key parts, whether enabled or not, and returns
        /// the number of rows deleted. A result of 0 means nothing matched.
        /// </summary>
        public int Delete
        (
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            Int16 eraBasicUnitPriceRevision,
            string eraBasicUnitPriceDistrictCode
        )
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM M_ERABasicUnitPriceDistricts");
            sql.Append(" WHERE ERABasicUnitPriceDistrictCode = @ERABasicUnitPriceDistrictCode");
            sql.Append(" AND ERABasicUnitPriceRevision = @ERABasicUnitPriceRevision");
            sql.Append(" AND ERABasicUnitPriceMonth = @ERABasicUnitPriceMonth");
            sql.Append(" AND ERABasicUnitPriceYear = @ERABasicUnitPriceYear");

            return Connection.Execute
            (
                sql.ToString(),
                new
                {
                    ERABasicUnitPriceYear = eraBasicUnitPriceYear,
                    ERABasicUnitPriceMonth = eraBasicUnitPriceMonth,
                    ERABasicUnitPriceRevision = eraBasicUnitPriceRevision,
                    ERABasicUnitPriceDistrictCode = eraBasicUnitPriceDistrictCode
                }
            );
        }

        #endregion
    }
}
