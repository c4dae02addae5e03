/*
 * Stores which fraction rounding setting applies to each client in C_OrderersToRoundSettings.
 * Update matches on the client code alone, so Upsert replaces the setting of a client that already
 * has one and inserts a row only for a client with none, keeping one setting per client through
 * that path. The two Select methods either fetch a client's setting or test whether a given
 * pairing exists, and both return null unless exactly one row matches.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 発注者、端数金額丸め設定に関連する情報を取扱うDaoクラス
    /// </summary>
    public sealed class OrdererToRoundSettingDao : Bases.BaseDao
    {
        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        /// <param name="connection">DB接続</param>
        public OrdererToRoundSettingDao(SQLiteConnection connection) : base(connection)
        { }

        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        /// <param name="connection">DB接続</param>
        /// <param name="transaction">DBトランザクション</param>
        public OrdererToRoundSettingDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        { }

        /// <summary>
        /// 発注者、端数金額丸め設定情報を取得する
        /// </summary>
        /// <param name="ordererCode">発注者コード</param>
        /// <returns>発注者、端数金額丸め設定情報</returns>
        public OrdererToRoundSettingDBEntity Select(string ordererCode)
        {
            var sql = new StringBuilder();
            sql.Append(@"SELECT");
            sql.Append(@" COTRS.OrdererCode AS OrdererCode,");
            sql.Append(@" COTRS.RoundSettingCode AS RoundSettingCode");
            sql.Append(@" FROM C_OrderersToRoundSettings COTRS");
            sql.Append(@" WHERE COTRS.OrdererCode = @OrdererCode");

            var result = this.Connection.Query<OrdererToRoundSettingDBEntity>(sql.ToString(), new { OrdererCode = ordererCode });
            // A client with no setting and a client with more than one row both give null, so the
            // caller cannot tell these two cases apart.
            if (result.Count() != 1)
            {
                return null;
            }
            else
            {
                return result.FirstOrDefault();
            }
        }

        /// <summary>
        /// 発注者、端数金額丸め設定情報を取得する
        /// </summary>
        /// <param name="ordererCode">発注者コード</param>
        /// <param name="roundSettingCode">端数金額丸め設定コード</param>
        /// <returns>発注者、端数金額丸め設定情報</returns>
        public OrdererToRoundSettingDBEntity Select(string ordererCode, string roundSettingCode)
        {
            var sql = new StringBuilder();
            sql.Append(@"SELECT");
            sql.Append(@" COTRS.OrdererCode AS OrdererCode,");
            sql.Append(@" COTRS.RoundSettingCode AS RoundSettingCode");
            sql.Append(@" FROM C_OrderersToRoundSettings COTRS");
            sql.Append(@" WHERE COTRS.OrdererCode = @OrdererCode");
            sql.Append(@" AND COTRS.RoundSettingCode = @RoundSettingCode");

            var result = this.Connection.Query<OrdererToRoundSettingDBEntity>(sql.ToString(), new { OrdererCode = ordererCode, RoundSettingCode = roundSettingCode });
            // Works as an existence test: a non-null result means this client is paired with
            // exactly this setting code.
            if (result.Count() != 1)
            {
                return null;
            }
            else
            {
                return result.FirstOrDefault();
            }
        }

        /// <summary>
        /// 発注者、端数金額丸め設定情報の更新(UPDATE)/新規登録(INSERT)を行う
        /// </summary>
        /// <param name="entity">発注者、端数金額丸め設定情報</param>
        public void Upsert(OrdererToRoundSettingDBEntity entity)
        {
            // For example, a client stored with setting A and upserted with B ends up with B,
            // because Update changes the existing row and reports 1, so no insert follows.
            if (this.Update(entity) == 0)
            {
                this.Insert(entity);
            }
        }

        /// <summary>
        /// 発注者、端数金額丸め設定情報をINSERTする
        /// </summary>
        /// <param name="entity">発注者、端数金額丸め設定情報</param>
        /// <returns>INSERT件数</returns>
        public int Insert(OrdererToRoundSettingDBEntity entity)
        {
            // Positional values, client code then setting code, in the table's column order; a
            // direct call skips the check Upsert makes for an existing row of the client.
            var sql = new StringBuilder();
            sql.Append(@"INSERT INTO C_OrderersToRoundSettings");
            sql.Append(@" VALUES");
            sql.Append(@" (@OrdererCode,");
            sql.Append(@" @RoundSettingCode)");

            return this.Connection.Execute(sql.ToString(), entity, transaction: this.Transaction);
        }

        /// <summary>
        /// 発注者、端数金額丸め設定情報をUPDATEする
        /// </summary>
        /// <param name="entity">発注者、端数金額丸め設定情報</param>
        /// <returns>UPDATE件数</returns>
        public int Update(OrdererToRoundSettingDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append(@"UPDATE C_OrderersToRoundSettings");
            // Only RoundSettingCode can change, since OrdererCode is set to the value it is
            // matched on, and every row of the client receives the new code.
            sql.Append(@" SET OrdererCode = @OrdererCode,");
            sql.Append(@" RoundSettingCode = @RoundSettingCode");
            sql.Append(@" WHERE OrdererCode = @OrdererCode");

            return this.Connection.Execute(sql.ToString(), entity, transaction: this.Transaction);
        }
    }
}
