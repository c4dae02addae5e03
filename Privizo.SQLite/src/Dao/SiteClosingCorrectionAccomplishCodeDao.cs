/*
 * Reads and bulk-inserts the store closing correction achievement codes in
 * M_SiteClosingCorrectionAccomplishCodes. Select loads the whole table into an array, and Insert
 * writes a list of entities asynchronously on the inherited Connection and Transaction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    /// <summary>店舗締補正達成コード Data Access Object</summary>
    public sealed class SiteClosingCorrectionAccomplishCodeDao : BaseDao
    {
        #region constructor

        /// <summary>コンストラクタ</summary>
        /// <param name="connection"></param>
        public SiteClosingCorrectionAccomplishCodeDao(SQLiteConnection connection) : base(connection)
        {

        }

        /// <summary>コンストラクタ</summary>
        /// <param name="connection"></param>
        /// <param name="transaction"></param>
        public SiteClosingCorrectionAccomplishCodeDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {

        }
        #endregion constructor
        #region public method

        /// <summary>店舗締補正達成コード からデータをデータベースから取得する</summary>
        public IEnumerable<SiteClosingCorrectionAccomplishCodeDBEntity> Select()
        {
            // There is no WHERE or ORDER BY, so every row is returned in whatever order SQLite
            // yields. ToArray materializes the rows, and an empty table gives an empty array.
            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" AccomplishCode,");
            builder.Append(" AccomplishName,");
            builder.Append(" Remarks");
            builder.Append(" FROM M_SiteClosingCorrectionAccomplishCodes");

            return Connection.Query<SiteClosingCorrectionAccomplishCodeDBEntity>(builder.ToString(), null).ToArray();
        }

        /// <summary>データをデータベースに登録する</summary>
        /// <param name="entities"></param>
        public Task<int> Insert(IList<SiteClosingCorrectionAccomplishCodeDBEntity> entities, CancellationToken cancellationToken)
        {

            // No column list is named, so the three values are positional and must match the
            // table's column order.
            StringBuilder builder = new StringBuilder();
            builder.Append("INSERT INTO M_SiteClosingCorrectionAccomplishCodes");
            builder.Append(" VALUES(");
            builder.Append(" @AccomplishCode,");
            builder.Append(" @AccomplishName,");
            builder.Append(" @Remarks)");

            // The task is returned without being awaited, so the caller must await it to know the
            // rows are written or to see a failure.
            return this.Connection.ExecuteAsync(builder.ToString(), entities, Transaction, cancellationToken);
        }
        #endregion public method
    }
}
