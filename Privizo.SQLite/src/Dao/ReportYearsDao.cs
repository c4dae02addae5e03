/*
 * Records report year, month and revision rows in M_ReportYears, where Upsert tries Update first
 * and falls back to Insert only when no row was touched. Both statements bind their parameters
 * from the entity's properties and run on the inherited Connection and Transaction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>帳票年月 Data Access Object</summary>
    public sealed class ReportYearsDao : BaseDao
    {
        #region constructor

        /// <summary>コンストラクタ</summary>
        /// <param name="connection"></param>
        public ReportYearsDao(SQLiteConnection connection) : base(connection)
        {

        }

        /// <summary>コンストラクタ</summary>
        /// <param name="connection"></param>
        /// <param name="transaction"></param>
        public ReportYearsDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {

        }
        #endregion constructor
        #region public method

        /// <summary>データの追加更新登録を行う</summary>
        /// <param name="entity"></param>
        public void Upsert(ReportYearsDBEntity entity)
        {
            // Update matches on all three columns and writes back the same values, so it counts
            // only an identical stored row. For example, with year Y, month M and revision 1
            // stored, an entity with revision 2 updates 0 rows, and a second row is inserted
            // beside the first.
            if (this.Update(entity) == 0)
            {
                this.Insert(entity);
            }
        }

        /// <summary>帳票年月のインサートを行う</summary>
        /// <param name="entity"></param>
        public int Insert(ReportYearsDBEntity entity)
        {
            // No column list is given, so the values are positional and must stay in the table's
            // column order.
            StringBuilder builder = new StringBuilder();
            builder.Append("INSERT INTO M_ReportYears");
            builder.Append(" VALUES");
            builder.Append(" (@ReportYear,");
            builder.Append(" @ReportMonth,");
            builder.Append(" @ReportRevision)");

            return this.Connection.Execute(builder.ToString(), entity, Transaction);
        }

        /// <summary>帳票年月のアップデートを行う</summary>
        /// <param name="entity"></param>
        public int Update(ReportYearsDBEntity entity)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("UPDATE M_ReportYears");
            builder.Append(" SET ReportYear = @ReportYear,");
            builder.Append(" ReportMonth = @ReportMonth,");
            builder.Append(" ReportRevision = @ReportRevision");
            builder.Append(" WHERE ReportYear = @ReportYear");
            builder.Append(" AND ReportMonth = @ReportMonth");
            builder.Append(" AND ReportRevision = @ReportRevision");

            return this.Connection.Execute(builder.ToString(), entity, Transaction);
        }
        #endregion public method
    }
}
