/*
 * Stores the orderers selected for automatic download in a two-column text table on the connection
 * handed to the base. CreateTable must run before the other methods. DeleteInsert replaces the
 * full list, Insert appends to it, and SelectAll returns every row. Both columns are NOT NULL, so
 * a null OrdererCode or OrdererName makes that insert fail.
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
    public class AutoDownloadSettingOrdererDao : BaseDao
    {
        public AutoDownloadSettingOrdererDao(SQLiteConnection connection) : base(connection)
        {
        }

        internal void CreateTable()
        {
            var sql = new StringBuilder();
            sql.Append("CREATE TABLE M_AutoDownloadSettingOrderer(");
            sql.Append(" OrdererCode TEXT NOT NULL,");
            sql.Append(" OrdererName TEXT NOT NULL);");

            Connection.Execute(sql.ToString());
        }

        /// <summary>
        /// Clears the table, then inserts each entity in sequence order with its own command.
        /// </summary>
        internal void DeleteInsert(IEnumerable<AutoDownloadSettingOrdererDBEntity> registData)
        {
            var deleteSql = new StringBuilder();
            deleteSql.Append("DELETE");
            deleteSql.Append(" FROM M_AutoDownloadSettingOrderer;");
            Connection.Execute(deleteSql.ToString());

            var insertSql = new StringBuilder();
            insertSql.Append("INSERT INTO M_AutoDownloadSettingOrderer VALUES(@OrdererCode,@OrdererName);");

            foreach (var param in registData)
            {
                // Only the two mapped properties are copied, so Dapper binds exactly @OrdererCode
                // and @OrdererName.
                var p = new
                {
                    OrdererCode = param.OrdererCode,
                    OrdererName = param.OrdererName
                };
                Connection.Execute(insertSql.ToString(), p);
            }
        }

        /// <summary>
        /// Appends without deleting, so existing rows stay and an orderer already present is stored
        /// a second time.
        /// </summary>
        internal void Insert(IEnumerable<AutoDownloadSettingOrdererDBEntity> registData)
        {
            var insertSql = new StringBuilder();
            insertSql.Append("INSERT INTO M_AutoDownloadSettingOrderer VALUES(@OrdererCode,@OrdererName);");

            foreach (var param in registData)
            {
                var p = new
                {
                    OrdererCode = param.OrdererCode,
                    OrdererName = param.OrdererName
                };
                Connection.Execute(insertSql.ToString(), p);
            }
        }

        /// <summary>
        /// There is no ORDER BY, so rows come back in whatever order SQLite yields them. The result
        /// is buffered in memory.
        /// </summary>
        public IEnumerable<AutoDownloadSettingOrdererDBEntity> SelectAll()
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" OrdererCode AS OrdererCode,");
            sql.Append(" OrdererName AS OrdererName");
            sql.Append(" FROM M_AutoDownloadSettingOrderer");

            return Connection.Query<AutoDownloadSettingOrdererDBEntity>(sql.ToString(), buffered: true);
        }
    }
}
