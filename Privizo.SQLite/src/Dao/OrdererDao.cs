/*
 * Reads and writes clients in M_Orderers through Dapper on the connection held by the base DAO.
 * List reads come back sorted by DisplayOrder, either for all clients or only for those linked to
 * one license district through C_LicenseDistrictsToOrderers. A single-client read returns a row
 * only when exactly one matches. Upsert tries Update first and calls Insert only when no row
 * changed, and Insert places a new client after the current last display position; both writes
 * pass the base DAO's transaction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 発注者に関連する情報を取扱うDaoクラス
    /// </summary>
    public sealed class OrdererDao : Bases.BaseDao
    {
        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        /// <param name="connection">DB接続</param>
        public OrdererDao(SQLiteConnection connection) : base(connection)
        { }

        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        /// <param name="connection">DB接続</param>
        /// <param name="transaction">DBトランザクション</param>
        public OrdererDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        { }


        /// <summary>
        /// 発注者一覧情報を取得する
        /// </summary>
        /// <returns>発注者一覧情報</returns>
        public IEnumerable<OrdererDBEntity> Select()
        {
            // Lists every client with no filter; the selected column names equal the entity's
            // property names, so Dapper maps each row by name.
            var sql = new StringBuilder();
            sql.Append(@"SELECT");
            sql.Append(@" OrdererCode,");
            sql.Append(@" OrdererName,");
            sql.Append(@" DefaultStackViewType,");
            sql.Append(@" DefaultStackFixLevel,");
            sql.Append(@" DisplayOrder");
            sql.Append(@" FROM M_Orderers");
            sql.Append(@" ORDER BY DisplayOrder");

            return this.Connection.Query<OrdererDBEntity>(sql.ToString());
        }

        /// <summary>
        /// 発注者一覧情報を取得する
        /// </summary>
        /// <param name="licenseDistrictCode">振興局コード</param>
        /// <returns>発注者一覧情報</returns>
        public IEnumerable<OrdererDBEntity> SelectList(string licenseDistrictCode)
        {
            // Only clients with a row in C_LicenseDistrictsToOrderers for the given district code
            // come back, so a client linked to no district never appears, and an unknown code
            // gives an empty result.
            var sql = new StringBuilder();
            sql.Append(@"SELECT");
            sql.Append(@" MO.OrdererCode AS OrdererCode,");
            sql.Append(@" MO.OrdererName AS OrdererName,");
            sql.Append(@" MO.DefaultStackViewType AS DefaultStackViewType,");
            sql.Append(@" MO.DefaultStackFixLevel AS DefaultStackFixLevel,");
            sql.Append(@" MO.DisplayOrder AS DisplayOrder");
            sql.Append(@" FROM M_Orderers MO");
            sql.Append(@" INNER JOIN C_LicenseDistrictsToOrderers CLDTO");
            sql.Append(@" ON CLDTO.OrdererCode = MO.OrdererCode");
            sql.Append(@" AND CLDTO.LicenseDistrictCode = @LicenseDistrictCode");
            sql.Append(@" ORDER BY MO.DisplayOrder");

            // ToArray hands the caller a filled array rather than the query sequence itself.
            return this.Connection.Query<OrdererDBEntity>(sql.ToString(), new { LicenseDistrictCode = licenseDistrictCode }).ToArray();
        }

        /// <summary>
        /// 発注者情報を取得する
        /// </summary>
        /// <param name="ordererCode">発注者コード</param>
        /// <returns>発注者情報</returns>
        public OrdererDBEntity Select(string ordererCode)
        {
            var sql = new StringBuilder();
            sql.Append(@"SELECT");
            sql.Append(@" MO.OrdererCode AS OrdererCode,");
            sql.Append(@" MO.OrdererName AS OrdererName,");
            sql.Append(@" MO.DefaultStackViewType AS DefaultStackViewType,");
            sql.Append(@" MO.DefaultStackFixLevel AS DefaultStackFixLevel,");
            sql.Append(@" MO.DisplayOrder AS DisplayOrder");
            sql.Append(@" FROM M_Orderers MO");
            sql.Append(@" WHERE MO.OrdererCode = @OrdererCode");

            var result = this.Connection.Query<OrdererDBEntity>(sql.ToString(), new { OrdererCode = ordererCode });
            // Zero matches and more than one match are both treated as not found, so the caller
            // gets an entity only when the code picks out exactly one client; Dapper buffers query
            // results by default, so Count and FirstOrDefault read the same rows without a second
            // query.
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
        /// 発注者情報の更新(UPDATE)/新規登録(INSERT)を行う
        /// </summary>
        /// <param name="entity">発注者情報</param>
        public void Upsert(OrdererDBEntity entity)
        {
            // Update returns how many rows it changed, and 0 means no client has this code yet, so
            // the row is inserted instead; an existing client is never inserted a second time by
            // this path.
            if (this.Update(entity) == 0)
            {
                this.Insert(entity);
            }
        }

        /// <summary>
        /// 発注者情報をINSERTする
        /// </summary>
        /// <param name="entity">発注者情報</param>
        /// <returns>INSERT件数</returns>
        private int Insert(OrdererDBEntity entity)
        {
            // The values are listed by position with no column list, so their order must match the
            // column order of M_Orderers: code, name, stack view type, stack fix level, display
            // order.
            var sql = new StringBuilder();
            sql.Append(@"INSERT INTO M_Orderers");
            sql.Append(@" VALUES");
            sql.Append(@" (@OrdererCode,");
            sql.Append(@" @OrdererName,");
            sql.Append(@" @DefaultStackViewType,");
            sql.Append(@" @DefaultStackFixLevel,");
            // The display order is worked out inside the same statement as one past the current
            // maximum, or 1 on an empty table because MAX gives NULL and COALESCE replaces it; for
            // example, existing orders 1, 2 and 5 give the new client 6.
            sql.Append(@" (SELECT");
            sql.Append(@" COALESCE(MAX(MO.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(@" FROM M_Orderers MO))");

            return this.Connection.Execute(sql.ToString(), entity, transaction: this.Transaction);
        }

        /// <summary>
        /// 発注者情報をUPDATEする
        /// </summary>
        /// <param name="entity">発注者情報</param>
        /// <returns>UPDATE件数</returns>
        private int Update(OrdererDBEntity entity)
        {
            // OrdererCode is set to the value it is matched on, so the key never changes, and
            // DisplayOrder is left out, so an updated client keeps its place in the list.
            var sql = new StringBuilder();
            sql.Append(@"UPDATE M_Orderers");
            sql.Append(@" SET OrdererCode = @OrdererCode,");
            sql.Append(@" OrdererName = @OrdererName,");
            sql.Append(@" DefaultStackViewType = @DefaultStackViewType,");
            sql.Append(@" DefaultStackFixLevel = @DefaultStackFixLevel");
            sql.Append(@" WHERE OrdererCode = @OrdererCode");

            return this.Connection.Execute(sql.ToString(), entity, transaction: this.Transaction);
        }
    }
}
