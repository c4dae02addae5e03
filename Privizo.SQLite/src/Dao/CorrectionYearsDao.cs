/*
 * Records a correction master version as a row of year, month and revision. Upsert tries Update
 * first and falls back to Insert only when no row matched. Both run synchronously on the
 * constructor's transaction.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Data.SQLite;
    using System.Linq;
    using System.Text;

    public sealed class CorrectionYearsDao : BaseDao
    {
        public CorrectionYearsDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public CorrectionYearsDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public void Upsert(CorrectionYearsDBEntity entity)
        {
            // Update sets each column to the value it already filters on, so it alters nothing and
            // only reports how many rows match. With no match it returns 0 and the row is
            // inserted; with a match, nothing new is written.
            if (Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        public int Insert(CorrectionYearsDBEntity entity)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_CorrectionYears");
            sb.Append(" VALUES");
            sb.Append(" (@CorrectionYear,");
            sb.Append(" @CorrectionMonth,");
            sb.Append(" @CorrectionRevision)");
            // Returns 1 for the single inserted row.
            return this.Connection.Execute(sb.ToString(), entity, this.Transaction);
        }

        public int Update(CorrectionYearsDBEntity entity)
        {
            var sb = new StringBuilder();
            sb.Append("UPDATE M_CorrectionYears");
            sb.Append(" SET CorrectionYear = @CorrectionYear,");
            sb.Append(" CorrectionMonth = @CorrectionMonth,");
            sb.Append(" CorrectionRevision = @CorrectionRevision");
            sb.Append(" WHERE CorrectionYear = @CorrectionYear");
            sb.Append(" AND CorrectionMonth = @CorrectionMonth");
            sb.Append(" AND CorrectionRevision = @CorrectionRevision");
            return this.Connection.Execute(sb.ToString(), entity, this.Transaction);
        }
    }
}
