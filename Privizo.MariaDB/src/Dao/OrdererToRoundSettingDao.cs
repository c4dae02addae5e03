/*
 * Manages C_OrderersToRoundSettings, which pairs orderer codes with round setting codes. The two
 * Select overloads read either all pairs or only those of one orderer, Insert adds one pair, and
 * Delete clears every pair. Both Select methods return Dapper's result as it comes, with no ToList
 * or ToArray applied.
 */
using System.Linq;
using System.Text;

using Dapper;

using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 発注者と端数処理設定マスタのデータアクセスオブジェクトクラスです。
    /// </summary>
    public sealed class OrdererToRoundSettingDao : BaseDao
    {
        /// <summary>
        /// 発注者と端数処理設定マスタのデータアクセスオブジェクトクラスのデフォルトコンストラクタです。
        /// </summary>
        /// <param name="connection">
        /// データベースとの接続を表す MySqlConnection インスタンスです。
        /// </param>
        public OrdererToRoundSettingDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 発注者と端数処理設定マスタのSELECT文を発行します。
        /// </summary>
        /// <returns>
        /// 発注者と端数処理設定マスタのテーブルのレコードです。
        /// </returns>
        public System.Collections.Generic.IEnumerable<OrdererToRoundSettingDBEntity> Select()
        {
            // There is no filter and no ORDER BY, so every pair is returned in the order the
            // database yields.
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" COTRS.OrdererCode AS OrdererCode,");
            query.Append(" COTRS.RoundSettingCode AS RoundSettingCode");
            query.Append(" FROM C_OrderersToRoundSettings COTRS");

            // Dapper's Query buffers rows by default, so the rows have already been read when this
            // returns even without a ToList call.
            return Connection.Query<OrdererToRoundSettingDBEntity>(query.ToString());
        }

        /// <summary>
        /// 発注者と端数処理設定マスタのSELECT文を発行します。
        /// </summary>
        /// <param name="ordererCode">
        /// 発注者コードです。
        /// </param>
        /// <returns>
        /// 発注者と端数処理設定マスタのテーブルのレコードです。
        /// </returns>
        public System.Collections.Generic.IEnumerable<OrdererToRoundSettingDBEntity> Select(string ordererCode)
        {
            // An orderer with no rows, or an unknown code, produces an empty sequence; every
            // matching row comes back as its own entity.
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" COTRS.OrdererCode AS OrdererCode,");
            query.Append(" COTRS.RoundSettingCode AS RoundSettingCode");
            query.Append(" FROM C_OrderersToRoundSettings COTRS");
            query.Append(" WHERE COTRS.OrdererCode = @OrdererCode");

            var parameters = new
            {
                OrdererCode = ordererCode
            };

            return Connection.Query<OrdererToRoundSettingDBEntity>(query.ToString(), parameters);
        }

        /// <summary>
        /// 発注者と端数処理設定マスタのINSERT文を発行します。
        /// </summary>
        /// <param name="entity">
        /// 発注者と端数処理設定マスタに対応したエンティティです。
        /// </param>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Insert(OrdererToRoundSettingDBEntity entity)
        {
            var query = new StringBuilder();
            // The parameters fill the unnamed VALUES list by position: OrdererCode, then
            // RoundSettingCode.
            query.Append("INSERT INTO C_OrderersToRoundSettings");
            query.Append(" VALUES");
            query.Append("(@OrdererCode,");
            query.Append(" @RoundSettingCode)");
            var parameters = new
            {
                OrdererCode       = entity.OrdererCode,
                RoundSettingCode  = entity.RoundSettingCode
            };

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 発注者と端数処理設定マスタのDELETE文を発行します。
        /// </summary>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Delete()
        {
            // Clears the pairs of all orderers at once and returns how many rows were removed.
            var query = new StringBuilder();
            query.Append("DELETE FROM C_OrderersToRoundSettings");

            return Connection.Execute(query.ToString());
        }
    }
}
