/*
 * Reads and inserts the remark lines of a yardstick's unit price table in
 * M_YardstickUnitPriceTableRemarks, each identified by the yardstick code and a remarks sequence
 * number. Reads return the lines of one code sorted by that sequence, so the sequence values
 * written on insert decide the order in which remarks come back. Inserts go through
 * DaoExtension.ExecuteAsync with BaseDao's Transaction.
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
    /// 基準書単価表備考のデータアクセス。
    /// </summary>
    public class YardstickUnitPriceTableRemarksDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        public YardstickUnitPriceTableRemarksDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        /// <param name="transaction">SQLiteトランザクションオブジェクト。</param>
        public YardstickUnitPriceTableRemarksDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 基準書単価表備考を取得する。
        /// </summary>
        /// <param name="yardstickCode">基準書コード。</param>
        public IEnumerable<YardstickUnitPriceTableRemarksDBEntity> SelectList(string yardstickCode)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MYUPTR.YardstickCode AS YardstickCode,");
            sql.Append(" MYUPTR.YardstickUnitPriceTableRemarksSequence AS YardstickUnitPriceTableRemarksSequence,");
            sql.Append(" MYUPTR.Remarks AS Remarks");
            sql.Append(" FROM M_YardstickUnitPriceTableRemarks MYUPTR");
            sql.Append(" WHERE MYUPTR.YardstickCode = @YardstickCode");
            // Sorting by the remarks sequence means rows stored as 3, 1, 2 come back as 1, 2, 3.
            // An unknown code yields an empty sequence.
            sql.Append(" ORDER BY MYUPTR.YardstickUnitPriceTableRemarksSequence");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            return Connection.Query<YardstickUnitPriceTableRemarksDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// 登録用の非同期メソッド。
        /// </summary>
        /// <param name="entities">基準書単価表備考の集合。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        public Task<int> Insert(IList<YardstickUnitPriceTableRemarksDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            // Three positional parameters in table column order. The sequence written here fixes
            // where the line appears in SelectList.
            sql.Append("INSERT INTO M_YardstickUnitPriceTableRemarks");
            sql.Append(" VALUES(");
            sql.Append(" @YardstickCode,");
            sql.Append(" @YardstickUnitPriceTableRemarksSequence,");
            sql.Append(" @Remarks)");

            // BaseDao's Transaction, which is null for a connection-only DAO, and the token go
            // with the list to DaoExtension.ExecuteAsync.
            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
