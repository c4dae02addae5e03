/*
 * Records which unit-price districts belong to each client in C_OrderersToUnitPriceDistricts,
 * where each row is a pair of client code and district code. Only Upsert is public: it tries
 * Update and calls Insert when no row changed.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 発注者、単価地区に関連する情報を取扱うDaoクラス
    /// </summary>
    public sealed class OrdererToUnitPriceDistrictDao : Bases.BaseDao
    {
        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        /// <param name="connection">DB接続</param>
        public OrdererToUnitPriceDistrictDao(SQLiteConnection connection) : base(connection)
        { }

        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        /// <param name="connection">DB接続</param>
        /// <param name="transaction">DBトランザクション</param>
        public OrdererToUnitPriceDistrictDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        { }

        /// <summary>
        /// 発注者、単価地区情報の更新(UPDATE)/新規登録(INSERT)を行う
        /// </summary>
        /// <param name="entity">発注者、単価地区情報</param>
        public void Upsert(OrdererToUnitPriceDistrictDBEntity entity)
        {
            // Because Update matches both codes, this adds a missing pair and leaves an existing
            // one as it is; other districts already linked to the same client are untouched, so a
            // client can gather several districts.
            if (this.Update(entity) == 0)
            {
                this.Insert(entity);
            }
        }

        /// <summary>
        /// 発注者、単価地区情報をINSERTする
        /// </summary>
        /// <param name="entity">発注者、単価地区情報</param>
        /// <returns>INSERT件数</returns>
        private int Insert(OrdererToUnitPriceDistrictDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append(@"INSERT INTO C_OrderersToUnitPriceDistricts");
            sql.Append(@" VALUES");
            // Values are positional: client code then district code, in the table's column order.
            sql.Append(@" (@OrdererCode,");
            sql.Append(@" @UnitPriceDistrictCode)");

            return this.Connection.Execute(sql.ToString(), entity, transaction: this.Transaction);
        }

        /// <summary>
        /// 発注者、単価地区情報をUPDATEする
        /// </summary>
        /// <param name="entity">発注者、単価地区情報</param>
        /// <returns>UPDATE件数</returns>
        private int Update(OrdererToUnitPriceDistrictDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append(@"UPDATE C_OrderersToUnitPriceDistricts");
            // The SET values equal the WHERE values, so a matched row does not change, and the
            // returned count only tells Upsert whether the pair exists.
            sql.Append(@" SET OrdererCode = @OrdererCode,");
            sql.Append(@" UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sql.Append(@" WHERE OrdererCode = @OrdererCode");
            sql.Append(@" AND UnitPriceDistrictCode = @UnitPriceDistrictCode");

            return this.Connection.Execute(sql.ToString(), entity, transaction: this.Transaction);
        }
    }
}
