/*
 * Keeps the version details of the price tables, the year, month and revision for the yardstick
 * and for the construction package, in M_PriceTableKinds, which the code treats as holding a
 * single row. Select reads that row, and Upsert writes it by updating whatever rows exist and
 * inserting only when the table is empty.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 積算体系種別マスタテーブルのデータアクセスを担います。
    /// </summary>
    public sealed class PriceTableKindDao : Bases.BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public PriceTableKindDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public PriceTableKindDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 積算体系種別マスタテーブルからレコードを取得します。
        /// </summary>
        /// <returns>積算体系種別マスタレコード</returns>
        public PriceTableKindDBEntity Select()
        {
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" MPTK.YardstickYear AS YardstickYear,");
            sqlBuilder.Append(" MPTK.YardstickMonth AS YardstickMonth,");
            sqlBuilder.Append(" MPTK.YardstickRevision AS YardstickRevision,");
            sqlBuilder.Append(" MPTK.ConstructionPackageYear AS ConstructionPackageYear,");
            sqlBuilder.Append(" MPTK.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sqlBuilder.Append(" MPTK.ConstructionPackageRevision AS ConstructionPackageRevision");
            sqlBuilder.Append(" FROM M_PriceTableKinds MPTK");
            var sql = sqlBuilder.ToString();
            var resultList = this.Connection.Query<PriceTableKindDBEntity>(sql);

            // The result is null both for an empty table and when more than one row exists, so
            // Select returns a record only while the table holds exactly one row.
            if (resultList.Count() != 1)
            {
                return null;
            }

            return resultList.FirstOrDefault();
        }

        /// <summary>
        /// 積算体系種別マスタテーブルにアップサートを行います。
        /// </summary>
        /// <param name="entity">積算体系種別マスタレコード</param>
        public void Upsert(PriceTableKindDBEntity entity)
        {
            // 主キー重複の有無によってインサートとアップデートを切替えます。
            if (this.Update(entity) == 0)
            {
                // Update has no WHERE clause, so its count covers every row; only an empty table
                // returns 0 and leads to an insert, which keeps the table at one row as long as
                // all writes go through Upsert.
                this.Insert(entity);
            }
        }

        /// <summary>
        /// 積算体系種別マスタテーブルにインサートを行います。
        /// </summary>
        /// <param name="entity">積算体系種別マスタレコード</param>
        /// <returns>インサート件数</returns>
        public int Insert(PriceTableKindDBEntity entity)
        {
            // The VALUES list is positional: yardstick year, month and revision, then construction
            // package year, month and revision, and the table's columns must follow that order.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("INSERT INTO M_PriceTableKinds");
            sqlBuilder.Append(" VALUES");
            sqlBuilder.Append(" (@YardstickYear,");
            sqlBuilder.Append(" @YardstickMonth,");
            sqlBuilder.Append(" @YardstickRevision,");
            sqlBuilder.Append(" @ConstructionPackageYear,");
            sqlBuilder.Append(" @ConstructionPackageMonth,");
            sqlBuilder.Append(" @ConstructionPackageRevision)");
            var sql = sqlBuilder.ToString();

            return this.Connection.Execute(sql, entity, this.Transaction);
        }

        /// <summary>
        /// 積算体系種別マスタテーブルにアップデートを行います。
        /// </summary>
        /// <param name="entity">積算体系種別マスタレコード</param>
        /// <returns>アップデート件数</returns>
        public int Update(PriceTableKindDBEntity entity)
        {
            // With no WHERE clause every row is overwritten with the same six values; the return
            // value is the number of rows changed, which Upsert checks for zero.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("UPDATE M_PriceTableKinds");
            sqlBuilder.Append(" SET YardstickYear = @YardstickYear,");
            sqlBuilder.Append(" YardstickMonth = @YardstickMonth,");
            sqlBuilder.Append(" YardstickRevision = @YardstickRevision,");
            sqlBuilder.Append(" ConstructionPackageYear = @ConstructionPackageYear,");
            sqlBuilder.Append(" ConstructionPackageMonth = @ConstructionPackageMonth,");
            sqlBuilder.Append(" ConstructionPackageRevision = @ConstructionPackageRevision");
            var sql = sqlBuilder.ToString();

            return this.Connection.Execute(sql, entity, this.Transaction);
        }
    }
}
