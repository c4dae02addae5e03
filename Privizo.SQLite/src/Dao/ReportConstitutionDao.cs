/*
 * Reads and bulk-inserts the make-up of a report in M_ReportConstitutions, where each row links a
 * report code to a template code with a sequence number. Select returns every row for one report
 * code. Insert binds one entity per row and passes the list, the BaseDao transaction and a
 * cancellation token to DaoExtension.ExecuteAsync.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 内訳書構成のデータアクセスクラスです。
    /// </summary>
    public class ReportConstitutionDao : BaseDao
    {
        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        public ReportConstitutionDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        /// <param name="transaction">トランザクション</param>
        public ReportConstitutionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 内訳書構成を取得します。
        /// </summary>
        /// <param name="reportCode">内訳書コード</param>
        /// <returns>内訳書構成</returns>
        public IEnumerable<ReportConstitutionDBEntity> Select(string reportCode)
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MRPTC.ReportCode AS ReportCode,");
            query.Append(" MRPTC.ReportTemplateCode AS ReportTemplateCode,");
            query.Append(" MRPTC.ConstitutionSequence AS ConstitutionSequence");
            query.Append(" FROM M_ReportConstitutions MRPTC");
            // There is no ORDER BY, so callers needing template order must sort on
            // ConstitutionSequence; an unknown code gives an empty sequence.
            query.Append(" WHERE MRPTC.ReportCode = @ReportCode");

            var param = new
            {
                ReportCode = reportCode
            };

            return Connection.Query<ReportConstitutionDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 予定価格表の内訳書構成情報を登録します。
        /// </summary>
        /// <param name="entities">内訳書構成情報</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>登録件数</returns>
        public Task<int> Insert(IList<ReportConstitutionDBEntity> entities, CancellationToken cancellationToken)
        {
            var query = new StringBuilder();
            query.Append("INSERT INTO M_ReportConstitutions");
            // Values map by position: report code, template code, sequence.
            query.Append(" VALUES(");
            query.Append(" @ReportCode,");
            query.Append(" @ReportTemplateCode,");
            query.Append(" @ConstitutionSequence)");


            // The task is returned unawaited, so failures and cancellation appear only when the
            // caller awaits it.
            return DaoExtension.ExecuteAsync(Connection, query.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
