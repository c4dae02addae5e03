/*
 * Reads and bulk-inserts the rounding rules of each correction code. The rules are a yen-stop flag
 * with its length and method, a significant-digits flag with its length and method, and a plain
 * rounding length and method. SelectList hands all rows to callers, and Insert stores a batch in
 * the transaction given at construction. Both methods map columns to entity properties by
 * identical names.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public class CorrectionRoundSettingDao : BaseDao
    {
        public CorrectionRoundSettingDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public CorrectionRoundSettingDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public IEnumerable<CorrectionRoundSettingDBEntity> SelectList()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MCRS.CorrectionCode AS CorrectionCode,");
            sb.Append(" MCRS.IsYenStop AS IsYenStop,");
            sb.Append(" MCRS.YenStopLength AS YenStopLength,");
            sb.Append(" MCRS.YenStopMethod AS YenStopMethod,");
            sb.Append(" MCRS.IsSignificantDigits AS IsSignificantDigits,");
            sb.Append(" MCRS.SignificantDigitsLength AS SignificantDigitsLength,");
            sb.Append(" MCRS.SignificantDigitsMethod AS SignificantDigitsMethod,");
            sb.Append(" MCRS.RoundLength AS RoundLength,");
            sb.Append(" MCRS.RoundMethod AS RoundMethod");
            sb.Append(" FROM M_CorrectionRoundSettings MCRS");
            // All nine columns are read for every code, with no filter applied.
            return this.Connection.Query<CorrectionRoundSettingDBEntity>(sb.ToString());
        }

        public Task<int> Insert(
            IList<CorrectionRoundSettingDBEntity> entities, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_CorrectionRoundSettings");
            // The nine parameters must keep the table's column order, since VALUES names no
            // columns; a mismatch would put values into the wrong columns.
            sb.Append(" VALUES(");
            sb.Append(" @CorrectionCode,");
            sb.Append(" @IsYenStop,");
            sb.Append(" @YenStopLength,");
            sb.Append(" @YenStopMethod,");
            sb.Append(" @IsSignificantDigits,");
            sb.Append(" @SignificantDigitsLength,");
            sb.Append(" @SignificantDigitsMethod,");
            sb.Append(" @RoundLength,");
            sb.Append(" @RoundMethod)");
            // An empty list runs no statement and yields 0. Otherwise the result is the sum of
            // rows inserted, one per element.
            return this.Connection.ExecuteAsync(
                sb.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
