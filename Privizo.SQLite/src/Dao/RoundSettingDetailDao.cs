/*
 * Stores per-category rounding details for a rounding setting in M_RoundSettingDetails, where a
 * row is identified by RoundSettingCode together with Category01 through Category09. One Select
 * lists every detail row of a setting, and the other looks up the single row for a full ten-part
 * key. Upsert keeps that key fixed while replacing the yen-stop, significant-digit and rounding
 * fields. All statements run through Dapper on the inherited Connection, and the writes also pass
 * the inherited Transaction, so the Update and Insert inside Upsert share it.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>端数処理詳細設定 Data Access Object</summary>
    public sealed class RoundSettingDetailDao : BaseDao
    {
        #region constructor

        /// <summary>コンストラクタ</summary>
        /// <param name="connection"></param>
        public RoundSettingDetailDao(SQLiteConnection connection) : base(connection)
        {

        }

        /// <summary>コンストラクタ</summary>
        /// <param name="connection"></param>
        /// <param name="transaction"></param>
        public RoundSettingDetailDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {

        }
        #endregion constructor
        #region public method

        /// <summary>端数処理詳細設定からデータをデータベースから取得する</summary>
        /// <param name="roundSettingCode"></param>
        public IEnumerable<RoundSettingDetailDBEntity> Select(string roundSettingCode)
        {
            // Only RoundSettingCode filters this query, so every category combination stored for
            // the setting is returned. An unknown code gives an empty sequence, never null.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MRSD.RoundSettingCode AS RoundSettingCode,");
            // Category01 to Category09 together with RoundSettingCode form the row identity that
            // the other methods match on.
            builder.Append(" MRSD.Category01 AS Category01,");
            builder.Append(" MRSD.Category02 AS Category02,");
            builder.Append(" MRSD.Category03 AS Category03,");
            builder.Append(" MRSD.Category04 AS Category04,");
            builder.Append(" MRSD.Category05 AS Category05,");
            builder.Append(" MRSD.Category06 AS Category06,");
            builder.Append(" MRSD.Category07 AS Category07,");
            builder.Append(" MRSD.Category08 AS Category08,");
            builder.Append(" MRSD.Category09 AS Category09,");
            // The columns from IsYenStop onward are the ones Update replaces; the key columns
            // above them are only matched, never changed.
            builder.Append(" MRSD.IsYenStop AS IsYenStop,");
            builder.Append(" MRSD.YenStopLength AS YenStopLength,");
            builder.Append(" MRSD.YenStopMethod AS YenStopMethod,");
            builder.Append(" MRSD.IsSignificantDigits AS IsSignificantDigits,");
            builder.Append(" MRSD.SignificantDigitsLength AS SignificantDigitsLength,");
            builder.Append(" MRSD.SignificantDigitsMethod AS SignificantDigitsMethod,");
            builder.Append(" MRSD.RoundLength AS RoundLength,");
            builder.Append(" MRSD.RoundMethod AS RoundMethod");
            builder.Append(" FROM M_RoundSettingDetails MRSD");
            builder.Append(" WHERE MRSD.RoundSettingCode = @RoundSettingCode");

            // Dapper returns a buffered list, so callers may enumerate the result more than once
            // without querying again.
            return this.Connection.Query<RoundSettingDetailDBEntity>
            (
                builder.ToString(),
                new
                {
                    RoundSettingCode = roundSettingCode
                }
            );
        }

        /// <summary>端数処理詳細設定からデータをデータベースから取得する</summary>
        /// <param name="roundSettingCode"></param>
        /// <param name="category01"></param>
        /// <param name="category02"></param>
        /// <param name="category03"></param>
        /// <param name="category04"></param>
        /// <param name="category05"></param>
        /// <param name="category06"></param>
        /// <param name="category07"></param>
        /// <param name="category08"></param>
        /// <param name="category09"></param>
        public RoundSettingDetailDBEntity Select
        (
            string roundSettingCode,
            string category01,
            string category02,
            string category03,
            string category04,
            string category05,
            string category06,
            string category07,
            string category08,
            string category09
        )
        {
            // All ten key columns must match exactly. In SQL, equality with NULL is never true, so
            // a null category argument finds no row and the method returns null, even if a row
            // holding NULL in that column exists.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MRSD.RoundSettingCode AS RoundSettingCode,");
            builder.Append(" MRSD.Category01 AS Category01,");
            builder.Append(" MRSD.Category02 AS Category02,");
            builder.Append(" MRSD.Category03 AS Category03,");
            builder.Append(" MRSD.Category04 AS Category04,");
            builder.Append(" MRSD.Category05 AS Category05,");
            builder.Append(" MRSD.Category06 AS Category06,");
            builder.Append(" MRSD.Category07 AS Category07,");
            builder.Append(" MRSD.Category08 AS Category08,");
            builder.Append(" MRSD.Category09 AS Category09,");
            builder.Append(" MRSD.IsYenStop AS IsYenStop,");
            builder.Append(" MRSD.YenStopLength AS YenStopLength,");
            builder.Append(" MRSD.YenStopMethod AS YenStopMethod,");
            builder.Append(" MRSD.IsSignificantDigits AS IsSignificantDigits,");
            builder.Append(" MRSD.SignificantDigitsLength AS SignificantDigitsLength,");
            builder.Append(" MRSD.SignificantDigitsMethod AS SignificantDigitsMethod,");
            builder.Append(" MRSD.RoundLength AS RoundLength,");
            builder.Append(" MRSD.RoundMethod AS RoundMethod");
            builder.Append(" FROM M_RoundSettingDetails MRSD");
            builder.Append(" WHERE MRSD.RoundSettingCode = @RoundSettingCode");
            builder.Append(" AND MRSD.Category01 = @Category01");
            builder.Append(" AND MRSD.Category02 = @Category02");
            builder.Append(" AND MRSD.Category03 = @Category03");
            builder.Append(" AND MRSD.Category04 = @Category04");
            builder.Append(" AND MRSD.Category05 = @Category05");
            builder.Append(" AND MRSD.Category06 = @Category06");
            builder.Append(" AND MRSD.Category07 = @Category07");
            builder.Append(" AND MRSD.Category08 = @Category08");
            builder.Append(" AND MRSD.Category09 = @Category09");

            // Each anonymous property is named after one @ placeholder above, which is how Dapper
            // pairs the arguments with the SQL.
            var result = Connection.Query<RoundSettingDetailDBEntity>
            (
                builder.ToString(),
                new
                {
                    RoundSettingCode = roundSettingCode,
                    Category01 = category01,
                    Category02 = category02,
                    Category03 = category03,
                    Category04 = category04,
                    Category05 = category05,
                    Category06 = category06,
                    Category07 = category07,
                    Category08 = category08,
                    Category09 = category09
                }
            );

            // Zero matches and several matches both yield null; only exactly one row is returned,
            // read with ElementAt(0) from the already buffered list.
            if (result.Count() != 1)
            {
                return null;
            }

            return result.ElementAt(0);
        }

        /// <summary>データの追加更新登録を行う</summary>
        /// <param name="entity"></param>
        public void Upsert(RoundSettingDetailDBEntity entity)
        {
            // Insert runs only when Update changed 0 rows. For example, a detail whose nine
            // categories differ from every stored row for its code updates nothing and becomes a
            // new row, and the existing rows stay untouched. Because the match uses =, a detail
            // with a null category never matches and is always inserted.
            if (this.Update(entity) == 0)
            {
                this.Insert(entity);
            }
        }

        /// <summary>端数処理詳細設定のインサートを行う</summary>
        /// <param name="entity"></param>
        public int Insert(RoundSettingDetailDBEntity entity)
        {
            // The eighteen parameters are positional because no column list is named, so their
            // order must equal the column order of M_RoundSettingDetails: the key columns first,
            // then the yen-stop, significant-digit and rounding fields.
            StringBuilder builder = new StringBuilder();
            builder.Append("INSERT INTO M_RoundSettingDetails");
            builder.Append(" VALUES");
            builder.Append(" (@RoundSettingCode,");
            builder.Append(" @Category01,");
            builder.Append(" @Category02,");
            builder.Append(" @Category03,");
            builder.Append(" @Category04,");
            builder.Append(" @Category05,");
            builder.Append(" @Category06,");
            builder.Append(" @Category07,");
            builder.Append(" @Category08,");
            builder.Append(" @Category09,");
            builder.Append(" @IsYenStop,");
            builder.Append(" @YenStopLength,");
            builder.Append(" @YenStopMethod,");
            builder.Append(" @IsSignificantDigits,");
            builder.Append(" @SignificantDigitsLength,");
            builder.Append(" @SignificantDigitsMethod,");
            builder.Append(" @RoundLength,");
            builder.Append(" @RoundMethod)");

            // Returns the number of inserted rows, which Upsert ignores.
            return this.Connection.Execute(builder.ToString(), entity, Transaction);
        }

        /// <summary>端数処理詳細設定のアップデートを行う</summary>
        /// <param name="entity"></param>
        public int Update(RoundSettingDetailDBEntity entity)
        {
            // The SET list rewrites the ten key columns with the same values the WHERE clause
            // matched, so only the eight rounding fields actually change, and this method can
            // never move a row to a different key.
            StringBuilder builder = new StringBuilder();
            builder.Append("UPDATE M_RoundSettingDetails");
            builder.Append(" SET RoundSettingCode = @RoundSettingCode,");
            builder.Append(" Category01 = @Category01,");
            builder.Append(" Category02 = @Category02,");
            builder.Append(" Category03 = @Category03,");
            builder.Append(" Category04 = @Category04,");
            builder.Append(" Category05 = @Category05,");
            builder.Append(" Category06 = @Category06,");
            builder.Append(" Category07 = @Category07,");
            builder.Append(" Category08 = @Category08,");
            builder.Append(" Category09 = @Category09,");
            builder.Append(" IsYenStop = @IsYenStop,");
            builder.Append(" YenStopLength = @YenStopLength,");
            builder.Append(" YenStopMethod = @YenStopMethod,");
            builder.Append(" IsSignificantDigits = @IsSignificantDigits,");
            builder.Append(" SignificantDigitsLength = @SignificantDigitsLength,");
            builder.Append(" SignificantDigitsMethod = @SignificantDigitsMethod,");
            builder.Append(" RoundLength = @RoundLength,");
            builder.Append(" RoundMethod = @RoundMethod");
            builder.Append(" WHERE RoundSettingCode = @RoundSettingCode");
            builder.Append(" AND Category01 = @Category01");
            builder.Append(" AND Category02 = @Category02");
            builder.Append(" AND Category03 = @Category03");
            builder.Append(" AND Category04 = @Category04");
            builder.Append(" AND Category05 = @Category05");
            builder.Append(" AND Category06 = @Category06");
            builder.Append(" AND Category07 = @Category07");
            builder.Append(" AND Category08 = @Category08");
            builder.Append(" AND Category09 = @Category09");

            // Returns the number of rows changed, which Upsert reads to decide whether to insert.
            return this.Connection.Execute(builder.ToString(), entity, Transaction);
        }
        #endregion public method
    }
}
