/*
 * Reads and writes M_MachineLossYears rows, each identified by a year, a month and a revision
 * number, with all three columns together serving as the lookup key. Select looks up one exact
 * combination. Upsert runs Update first and calls Insert only when no row matched.
 */
using System.Linq;
using System.Text;

using Dapper;

using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Data.SQLite;

namespace Privizo.SQLite.Dao
{
    public sealed class MachineLossYearsDao : BaseDao
    {
        public MachineLossYearsDao(SQLiteConnection connection) : base(connection) { }
        public MachineLossYearsDao(SQLiteConnection connection,
            SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// Binds the three arguments by name to the @ parameters. The buffered Dapper query loads
        /// every match into a list before the count below.
        /// </summary>
        public MachineLossYearsDBEntity Select(string machineLossYear, string machineLossMonth, short machineLossRevision)
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MMLY.MachineLossYear AS MachineLossYear,");
            builder.Append(" MMLY.MachineLossMonth AS MachineLossMonth,");
            builder.Append(" MMLY.MachineLossRevision AS MachineLossRevision");
            builder.Append(" FROM M_MachineLossYears MMLY");
            builder.Append(" WHERE MMLY.MachineLossYear = @MachineLossYear");
            builder.Append(" AND MMLY.MachineLossMonth = @MachineLossMonth");
            builder.Append(" AND MMLY.MachineLossRevision = @MachineLossRevision");

            var ps = new
            {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision,
            };
            var result = Connection.Query<MachineLossYearsDBEntity>(builder.ToString(), ps, null, true);

            // Any result other than exactly one match gives null. Both no row and two rows sharing
            // the same year, month and revision return null rather than the first row.
            if (result.Count() != 1)
            {
                return null;
            }

            return result.FirstOrDefault();
        }

        /// <summary>
        /// Depends on the affected-row count from Update. An existing row gives 1 and nothing more
        /// runs; a missing row gives 0 and Insert adds it. Both statements are passed the same
        /// Transaction.
        /// </summary>
        public void Upsert(MachineLossYearsDBEntity entity)
        {
            if (this.Update(entity) == 0)
            {
                this.Insert(entity);
            }
        }

        public int Insert(MachineLossYearsDBEntity entity)
        {
            var builder = new StringBuilder();
            // There is no column list, so the three parameters fill the table's columns by
            // position and must follow its declared column order.
            builder.Append("INSERT INTO M_MachineLossYears");
            builder.Append(" VALUES");
            builder.Append(" (@MachineLossYear,");
            builder.Append(" @MachineLossMonth,");
            builder.Append(" @MachineLossRevision)");

            return Connection.Execute(builder.ToString(), entity, Transaction);
        }

        /// <summary>
        /// SET writes back the same values the WHERE clause matches on, so a hit leaves the row as
        /// it was. The returned count is what Upsert uses to tell whether the row exists.
        /// </summary>
        public int Update(MachineLossYearsDBEntity entity)
        {
            var builder = new StringBuilder();
            builder.Append("UPDATE M_MachineLossYears");
            builder.Append(" SET MachineLossYear = @MachineLossYear,");
            builder.Append(" MachineLossMonth = @MachineLossMonth,");
            builder.Append(" MachineLossRevision = @MachineLossRevision");
            builder.Append(" WHERE MachineLossYear = @MachineLossYear");
            builder.Append(" AND MachineLossMonth = @MachineLossMonth");
            builder.Append(" AND MachineLossRevision = @MachineLossRevision");

            return Connection.Execute(builder.ToString(), entity, Transaction);
        }
    }
}
