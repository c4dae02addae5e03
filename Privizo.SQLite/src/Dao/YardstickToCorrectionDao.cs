/*
 * Reads and inserts rows of C_YardsticksToCorrections, each pairing a yardstick code with a
 * correction code, a default setting and a default setting value. The two SelectList overloads run
 * Dapper's Query on the connection held by BaseDao. One overload filters by a single yardstick
 * code and the other returns every row. Insert sends a list of entities through
 * DaoExtension.ExecuteAsync, together with the Transaction kept by BaseDao and the caller's
 * cancellation token.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Collections.Generic;
using System.Text;
using Privizo.Types;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Data.SQLite;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 基準書補正設定のデータアクセス。
    /// </summary>
    public class YardstickToCorrectionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        public YardstickToCorrectionDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        /// <param name="transaction">SQLiteトランザクションオブジェクト。</param>
        public YardstickToCorrectionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 基準書補正設定を取得する。
        /// </summary>
        /// <param name="yardstickCode">基準書コード。</param>
        public IEnumerable<YardstickToCorrectionDBEntity> SelectList(string yardstickCode)
        {
            // The column aliases equal the property names of YardstickToCorrectionDBEntity, so
            // Dapper maps each column to its property by name. There is no ORDER BY, so rows come
            // back in whatever order SQLite produces.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CYTC.YardstickCode AS YardstickCode,");
            sql.Append(" CYTC.CorrectionCode AS CorrectionCode,");
            sql.Append(" CYTC.DefaultSetting AS DefaultSetting,");
            sql.Append(" CYTC.DefaultSettingValue AS DefaultSettingValue");
            sql.Append(" FROM C_YardsticksToCorrections CYTC");
            sql.Append(" WHERE CYTC.YardstickCode = @YardstickCode");

            // The anonymous object's YardstickCode property binds to @YardstickCode. A code with
            // no rows yields an empty sequence, not null.
            var param = new
            {
                YardstickCode = yardstickCode
            };

            return Connection.Query<YardstickToCorrectionDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// 基準書補正設定を取得する。
        /// </summary>
        public IEnumerable<YardstickToCorrectionDBEntity> SelectList()
        {
            // Same column list as the filtered overload but with no WHERE clause, so the
            // correction settings of every yardstick in the table are returned.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CYTC.YardstickCode AS YardstickCode,");
            sql.Append(" CYTC.CorrectionCode AS CorrectionCode,");
            sql.Append(" CYTC.DefaultSetting AS DefaultSetting,");
            sql.Append(" CYTC.DefaultSettingValue AS DefaultSettingValue");
            sql.Append(" FROM C_YardsticksToCorrections CYTC");

            return Connection.Query<YardstickToCorrectionDBEntity>(sql.ToString());
        }

        /// <summary>
        /// 登録用の非同期メソッド。
        /// </summary>
        /// <param name="entities">基準書補正設定の集合。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>処理件数。</returns>
        public Task<int> Insert(IList<YardstickToCorrectionDBEntity> entities, CancellationToken cancellationToken)
        {
            // VALUES without a column list fills the table's columns by position, so these four
            // parameters must stay in the table's column order. Dapper binds each @name from the
            // entity property of the same name.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO C_YardsticksToCorrections");
            sql.Append(" VALUES(");
            sql.Append(" @YardstickCode,");
            sql.Append(" @CorrectionCode,");
            sql.Append(" @DefaultSetting,");
            sql.Append(" @DefaultSettingValue)");

            // Transaction comes from BaseDao and is null when this DAO was built with only a
            // connection. The returned task yields the count described in the method's doc
            // comment.
            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
