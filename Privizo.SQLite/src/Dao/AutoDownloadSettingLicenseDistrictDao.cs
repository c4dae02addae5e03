/*
 * Manages the table of license districts chosen for automatic download, on the SQLite connection
 * passed to the base. CreateTable builds the table, DeleteInsert replaces its whole contents, and
 * SelectAll reads every row back. The table declares no key, so rows are stored exactly as given,
 * duplicates included.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using Privizo.SQLite.DBEntities;
using Dapper;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    public class AutoDownloadSettingLicenseDistrictDao : BaseDao
    {
        public AutoDownloadSettingLicenseDistrictDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Plain CREATE TABLE with no existence check, so SQLite raises an error if the table is
        /// already there.
        /// </summary>
        internal void CreateTable()
        {
            var sql = new StringBuilder();
            sql.Append("CREATE TABLE M_AutoDownloadSettingLicenseDistrict(");
            sql.Append(" LicenseDistrictCode TEXT NOT NULL,");
            sql.Append(" LicenseDistrictName TEXT NOT NULL);");

            Connection.Execute(sql.ToString());
        }

        /// <summary>
        /// Deletes every row first, then inserts one row per entity, each with its own command. An
        /// empty sequence leaves the table empty.
        /// </summary>
        internal void DeleteInsert(IEnumerable<AutoDownloadSettingLicenseDistrictDBEntity> registData)
        {
            var deleteSql = new StringBuilder();
            deleteSql.Append("DELETE");
            deleteSql.Append(" FROM M_AutoDownloadSettingLicenseDistrict;");
            Connection.Execute(deleteSql.ToString());

            var insertSql = new StringBuilder();
            insertSql.Append("INSERT INTO M_AutoDownloadSettingLicenseDistrict VALUES(@LicenseDistrictCode,@LicenseDistrictName);");
            foreach(var param in registData)
            {
                // Both columns are NOT NULL, so a null code or name makes this insert fail.
                var p = new
                {
                    LicenseDistrictCode = param.LicenseDistrictCode,
                    LicenseDistrictName = param.LicenseDistrictName
                };
                Connection.Execute(insertSql.ToString(), p);
            }
        }

        public IEnumerable<AutoDownloadSettingLicenseDistrictDBEntity> SelectAll()
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" LicenseDistrictCode AS LicenseDistrictCode,");
            sql.Append(" LicenseDistrictName AS LicenseDistrictName");
            sql.Append(" FROM M_AutoDownloadSettingLicenseDistrict");

            // Buffered, so every row is read into memory before the method returns and the result
            // can be enumerated more than once.
            return Connection.Query<AutoDownloadSettingLicenseDistrictDBEntity>(sql.ToString(), buffered: true);
        }
    }
}
