/*
 * Reads, adds and clears the whole M_SiteClosingCorrectionAccomplishCodes table through Dapper,
 * with no key filtering in any of its methods.
 */
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;

namespace Privizo.MariaDB.Dao
{
    public class SiteClosingCorrectionAccomplishCodeDao : BaseDao
    {
        public SiteClosingCorrectionAccomplishCodeDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// Returns every row in the table as a List, in no set order. If the table is empty, the
        /// List is empty.
        /// </summary>
        public List<SiteClosingCorrectionAccomplishCodeDBEntity> Select()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" AccomplishCode,");
            sql.Append(" AccomplishName,");
            sql.Append(" Remarks,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_SiteClosingCorrectionAccomplishCodes");
            return this.Connection.Query<SiteClosingCorrectionAccomplishCodeDBEntity>(sql.ToString()).ToList();
        }

        public int Insert(SiteClosingCorrectionAccomplishCodeDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            // No column list is given, so values bind by position. The six placeholders must
            // follow the table's own column order and column count, or the insert fails or stores
            // values in the wrong columns.
            sql.Append("INSERT INTO M_SiteClosingCorrectionAccomplishCodes");
            sql.Append(" VALUES(");
            sql.Append(" @AccomplishCode,");
            sql.Append(" @AccomplishName,");
            sql.Append(" @Remarks,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            return this.Connection.Execute(sql.ToString(), new
            {
                AccomplishCode = entity.AccomplishCode,
                AccomplishName = entity.AccomplishName,
                Remarks = entity.Remarks,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            });
        }

        /// <summary>
        /// Deletes every row in the table, because there is no WHERE clause. It returns the number
        /// of rows removed.
        /// </summary>
        public int Delete()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM M_SiteClosingCorrectionAccomplishCodes");
            return this.Connection.Execute(sql.ToString());
        }
    }
}
