/*
 * Reads and bulk-inserts rate-calculation breakdown rows in M_RateDetails, grouped by a basic unit
 * price code. Select returns only the rows whose BasicUnitPriceSequence is 1, sorted by
 * RateSequence. Insert binds one entity per row and hands the whole list, the BaseDao transaction
 * and a cancellation token to DaoExtension.ExecuteAsync.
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
    /// 率計算内訳情報のデータアクセスクラスです。
    /// </summary>
    public class RateDetailDao : BaseDao
    {
        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        public RateDetailDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        /// <param name="transaction">トランザクション</param>
        public RateDetailDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 予定価格明細書の率計算内訳情報を取得します。
        /// </summary>
        /// <param name="basicUnitPriceCode">基本単価コード</param>
        /// <returns>予定価格明細書の率計算内訳コレクション</returns>
        public IEnumerable<RateDetailDBEntity> Select(string basicUnitPriceCode)
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MRD.BasicUnitPriceCode AS BasicUnitPriceCode,");
            query.Append(" MRD.BasicUnitPriceSequence AS BasicUnitPriceSequence,");
            query.Append(" MRD.RateSequence AS RateSequence,");
            query.Append(" MRD.DisplayName AS DisplayName,");
            query.Append(" MRD.MinimumValue AS MinimumValue,");
            query.Append(" MRD.MaximumValue AS MaximumValue,");
            query.Append(" MRD.RateDisplayName AS RateDisplayName,");
            query.Append(" MRD.RateFormula AS RateFormula");
            query.Append(" FROM M_RateDetails MRD");
            // Only rows for this code are read; an unknown code yields an empty sequence, not
            // null.
            query.Append(" WHERE MRD.BasicUnitPriceCode = @BasicUnitPriceCode");

            // 基本単価順序は1固定
            query.Append(" AND MRD.BasicUnitPriceSequence = 1");
            // Sorting by RateSequence gives callers the breakdown lines in calculation order;
            // without it SQLite gives no order guarantee.
            query.Append(" ORDER BY MRD.RateSequence");


            var param = new
            {
                BasicUnitPriceCode = basicUnitPriceCode
            };

            // The entity properties are filled by matching the AS aliases to property names.
            return Connection.Query<RateDetailDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 率計算内訳情報を登録します。
        /// </summary>
        /// <param name="entities">率計算内訳情報</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>登録件数</returns>
        public Task<int> Insert(IList<RateDetailDBEntity> entities, CancellationToken cancellationToken)
        {
            var query = new StringBuilder();
            query.Append("INSERT INTO M_RateDetails");
            // No column list is given, so the eight parameters must follow the table's column
            // order exactly.
            query.Append(" VALUES(");
            query.Append(" @BasicUnitPriceCode,");
            query.Append(" @BasicUnitPriceSequence,");
            query.Append(" @RateSequence,");
            query.Append(" @DisplayName,");
            query.Append(" @MinimumValue,");
            query.Append(" @MaximumValue,");
            query.Append(" @RateDisplayName,");
            query.Append(" @RateFormula)");

            // The task from DaoExtension.ExecuteAsync is returned without awaiting, so exceptions
            // and cancellation surface when the caller awaits it.
            return DaoExtension.ExecuteAsync(Connection, query.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
