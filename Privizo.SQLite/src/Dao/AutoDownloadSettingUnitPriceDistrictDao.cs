/*
 * Keeps the unit-price districts chosen for automatic download in a two-column text table on the
 * connection held by the base. CreateTable must run once before the other methods, because a
 * second call fails on the existing table. DeleteInsert swaps the contents for a new list, Insert
 * adds to the existing rows, and SelectAll reads them all back. No key is declared, so nothing
 * stops duplicate codes.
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
    public class AutoDownloadSettingUnitPriceDistrictDao : BaseDao
    {
        public AutoDownloadSettingUnitPriceDistrictDao(SQLiteConnection connection) : base(connection)
        {
        }

        internal void CreateTable()
        {
            var sql = new StringBuilder();
            sql.Append("CREATE TABLE M_AutoDownloadSettingUnitPriceDistrict(");
            sql.Append(" UnitPriceDistrictCode TEXT NOT NULL,");
            sql.Append(" UnitPriceDistrictName TEXT NOT NULL);");

            Connection.Execute(sql.ToString());
        }

        /// <summary>
        /// Empties the table, then inserts each entity with its own command. For example, a table
        /// holding three districts that is given two entities ends with exactly those two rows.
        /// </summary>
        internal void DeleteInsert(IEnumerable<AutoDownloadSettingUnitPriceDistrictDBEntity> registData)
        {
            var deleteSql = new StringBuilder();
            deleteSql.Append("DELETE");
            deleteSql.Append(" FROM M_AutoDownloadSettingUnitPriceDistrict;");
            Connection.Execute(deleteSql.ToString());

            var insertSql = new StringBuilder();
            insertSql.Append("INSERT INTO M_AutoDownloadSettingUnitPriceDistrict VALUES(@UnitPriceDistrictCode,@UnitPriceDistrictName);");
            foreach (var param in registData)
            {
                // Copies only the two properties into an anonymous object so that Dapper binds
                // @UnitPriceDistrictCode and @UnitPriceDistrictName. Both are NOT NULL, so a null
                // value fails that insert.
                var p = new
                {
                    UnitPriceDistrictCode = param.UnitPriceDistrictCode,
                    UnitPriceDistrictName = param.UnitPriceDistrictName
                };
                Connection.Execute(insertSql.ToString(), p);
            }
        }

        /// <summary>
        /// Same insert loop as DeleteInsert but without the delete: three existing rows plus two
        /// entities give five rows.
        /// </summary>
        internal void Insert(IEnumerable<AutoDownloadSettingUnitPriceDistrictDBEntity> registData)
        {
            var insertSql = new StringBuilder();
            insertSql.Append("INSERT INTO M_AutoDownloadSettingUnitPriceDistrict VALUES(@UnitPriceDistrictCode,@UnitPriceDistrictName);");
            foreach (var param in registData)
            {
                var p = new
                {
                    UnitPriceDistrictCode = param.UnitPriceDistrictCode,
                    UnitPriceDistrictName = param.UnitPriceDistrictName
                };
                Connection.Execute(insertSql.ToString(), p);
            }
        }

        public IEnumerable<AutoDownloadSettingUnitPriceDistrictDBEntity> SelectAll()
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            sql.Append(" UnitPriceDistrictName AS UnitPriceDistrictName");
            sql.Append(" FROM M_AutoDownloadSettingUnitPriceDistrict");

            // No ORDER BY is given, so row order is left to SQLite. Buffered: all rows are loaded
            // before returning.
            return Connection.Query<AutoDownloadSettingUnitPriceDistrictDBEntity>(sql.ToString(), buffered: true);
        }
    }
}
