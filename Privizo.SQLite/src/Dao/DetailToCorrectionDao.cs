/*
 * Reads and bulk-inserts the default setting and default setting value for each correction code in
 * C_DetailsToCorrections. SelectList returns every row, and Insert writes a batch through the
 * transaction given at construction.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Threading;
    using System.Text;
    using System.Threading.Tasks;

    public class DetailToCorrectionDao : BaseDao
    {
        public DetailToCorrectionDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public DetailToCorrectionDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public IEnumerable<DetailToCorrectionDBEntity> SelectList()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" CDTC.CorrectionCode AS CorrectionCode,");
            sb.Append(" CDTC.DefaultSetting AS DefaultSetting,");
            sb.Append(" CDTC.DefaultSettingValue AS DefaultSettingValue");
            sb.Append(" FROM C_DetailsToCorrections CDTC");
            // With no filter or ordering, every correction code's defaults come back in whatever
            // order SQLite yields.
            return this.Connection.Query<DetailToCorrectionDBEntity>(sb.ToString());
        }

        public Task<int> Insert(
            IList<DetailToCorrectionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO C_DetailsToCorrections");
            sb.Append(" VALUES(");
            // The three parameters must follow the table's column order, since no column names are
            // listed.
            sb.Append(" @CorrectionCode,");
            sb.Append(" @DefaultSetting,");
            sb.Append(" @DefaultSettingValue)");
            // An empty list performs no insert and completes with 0.
            return this.Connection.ExecuteAsync(
                sb.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
