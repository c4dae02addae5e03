/*
 * Reads and writes the detail rows of rounding settings in M_RoundSettingDetails through Dapper,
 * over the connection given to the base class. Each row carries a RoundSettingCode, nine category
 * columns, and groups of length and method columns for yen stop, significant digits and plain
 * rounding. One code can own many detail rows. Select by code returns all the enabled ones, Insert
 * adds one row per call, and Delete removes every row of a code at once, matching
 * RoundSettingDao's header operations on the same code.
 */
using Privizo.MariaDB.DBEntities;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// Daoクラス [計算結果四捨五入設定明細] 作成日[2019/03/26]
    /// </summary>
    public class RoundSettingDetailDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続中のシステム設定</param>
        public RoundSettingDetailDao(MySqlConnection connection)
            : base(connection)
        {
        }

        #region パブリック関数

        /// <summary>
        /// 設定値を取り出す
        /// </summary>
        /// <returns>計算結果四捨五入設定明細DBEntity一覧</returns>
        public IEnumerable<RoundSettingDetailDBEntity> Select()
        {
            // Returns every enabled detail row across all codes. There is no ORDER BY, so callers
            // cannot rely on row order, and grouping by RoundSettingCode is left to them.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MRSD.RoundSettingCode AS RoundSettingCode,");
            sb.Append(" MRSD.Category01 AS Category01,");
            sb.Append(" MRSD.Category02 AS Category02,");
            sb.Append(" MRSD.Category03 AS Category03,");
            sb.Append(" MRSD.Category04 AS Category04,");
            sb.Append(" MRSD.Category05 AS Category05,");
            sb.Append(" MRSD.Category06 AS Category06,");
            sb.Append(" MRSD.Category07 AS Category07,");
            sb.Append(" MRSD.Category08 AS Category08,");
            sb.Append(" MRSD.Category09 AS Category09,");
            // Only the yen-stop and significant-digit groups have an on/off flag column; the plain
            // rounding group is read as length and method only.
            sb.Append(" MRSD.IsYenStop AS IsYenStop,");
            sb.Append(" MRSD.YenStopLength AS YenStopLength,");
            sb.Append(" MRSD.YenStopMethod AS YenStopMethod,");
            sb.Append(" MRSD.IsSignificantDigits AS IsSignificantDigits,");
            sb.Append(" MRSD.SignificantDigitsLength AS SignificantDigitsLength,");
            sb.Append(" MRSD.SignificantDigitsMethod AS SignificantDigitsMethod,");
            sb.Append(" MRSD.RoundLength AS RoundLength,");
            sb.Append(" MRSD.RoundMethod AS RoundMethod,");
            sb.Append(" MRSD.Enabled AS Enabled,");
            sb.Append(" MRSD.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MRSD.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_RoundSettingDetails MRSD");
            sb.Append(" WHERE MRSD.Enabled = True");

            // Dapper's default buffered query means the returned sequence is already fully read
            // when this method returns.
            return Connection.Query<RoundSettingDetailDBEntity>(sb.ToString());
        }

        /// <summary>
        /// 設定値を取り出す
        /// </summary>
        /// <param name="roundSettingCode">計算結果四捨五入設定コード</param>
        /// <returns>計算結果四捨五入設定明細DBEntity一覧</returns>
        public IEnumerable<RoundSettingDetailDBEntity> Select(string roundSettingCode)
        {
            // Uses the same column list as the parameterless Select, so a change to the table's
            // columns has to be mirrored in both builders.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MRSD.RoundSettingCode AS RoundSettingCode,");
            sb.Append(" MRSD.Category01 AS Category01,");
            sb.Append(" MRSD.Category02 AS Category02,");
            sb.Append(" MRSD.Category03 AS Category03,");
            sb.Append(" MRSD.Category04 AS Category04,");
            sb.Append(" MRSD.Category05 AS Category05,");
            sb.Append(" MRSD.Category06 AS Category06,");
            sb.Append(" MRSD.Category07 AS Category07,");
            sb.Append(" MRSD.Category08 AS Category08,");
            sb.Append(" MRSD.Category09 AS Category09,");
            sb.Append(" MRSD.IsYenStop AS IsYenStop,");
            sb.Append(" MRSD.YenStopLength AS YenStopLength,");
            sb.Append(" MRSD.YenStopMethod AS YenStopMethod,");
            sb.Append(" MRSD.IsSignificantDigits AS IsSignificantDigits,");
            sb.Append(" MRSD.SignificantDigitsLength AS SignificantDigitsLength,");
            sb.Append(" MRSD.SignificantDigitsMethod AS SignificantDigitsMethod,");
            sb.Append(" MRSD.RoundLength AS RoundLength,");
            sb.Append(" MRSD.RoundMethod AS RoundMethod,");
            sb.Append(" MRSD.Enabled AS Enabled,");
            sb.Append(" MRSD.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MRSD.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_RoundSettingDetails MRSD");
            sb.Append(" WHERE MRSD.Enabled = True");
            // Unlike RoundSettingDao.Select(code), which yields one entity or null, this returns a
            // sequence. It is empty when the code has no enabled details and holds several rows
            // when several are stored.
            sb.Append(" AND MRSD.RoundSettingCode = @RoundSettingCode");

            var sqlParams = new
            {
                RoundSettingCode = roundSettingCode
            };

            return Connection.Query<RoundSettingDetailDBEntity>(sb.ToString(), sqlParams);
        }

        /// <summary>
        /// 設定値を挿入する
        /// </summary>
        /// <param name="entity">計算結果四捨五入設定明細DBEntity</param>
        /// <returns>作用行数</returns>
        public int Insert(RoundSettingDetailDBEntity entity)
        {
            // Twenty-one placeholders without a column list, so their order must match the column
            // order of M_RoundSettingDetails. A key violation makes Execute throw a
            // MySqlException.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_RoundSettingDetails");
            sb.Append(" VALUES(");
            sb.Append(" @RoundSettingCode,");
            sb.Append(" @Category01,");
            sb.Append(" @Category02,");
            sb.Append(" @Category03,");
            sb.Append(" @Category04,");
            sb.Append(" @Category05,");
            sb.Append(" @Category06,");
            sb.Append(" @Category07,");
            sb.Append(" @Category08,");
            sb.Append(" @Category09,");
            sb.Append(" @IsYenStop,");
            sb.Append(" @YenStopLength,");
            sb.Append(" @YenStopMethod,");
            sb.Append(" @IsSignificantDigits,");
            sb.Append(" @SignificantDigitsLength,");
            sb.Append(" @SignificantDigitsMethod,");
            sb.Append(" @RoundLength,");
            sb.Append(" @RoundMethod,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // Every property is copied one to one from the entity, and a property left null is
            // sent to the database as SQL NULL.
            var sqlParams = new
            {
                RoundSettingCode = entity.RoundSettingCode,
                Category01 = entity.Category01,
                Category02 = entity.Category02,
                Category03 = entity.Category03,
                Category04 = entity.Category04,
                Category05 = entity.Category05,
                Category06 = entity.Category06,
                Category07 = entity.Category07,
                Category08 = entity.Category08,
                Category09 = entity.Category09,
                IsYenStop = entity.IsYenStop,
                YenStopLength = entity.YenStopLength,
                YenStopMethod = entity.YenStopMethod,
                IsSignificantDigits = entity.IsSignificantDigits,
                SignificantDigitsLength = entity.SignificantDigitsLength,
                SignificantDigitsMethod = entity.SignificantDigitsMethod,
                RoundLength = entity.RoundLength,
                RoundMethod = entity.RoundMethod,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Inserts a single row, so saving a setting with several details takes one call per
            // detail.
            return Connection.Execute(sb.ToString(), sqlParams);
        }

        /// <summary>
        /// 設定値を削除する
        /// </summary>
        /// <param name="roundSettingCode">計算結果四捨五入設定コード</param>
        /// <returns>作用行</returns>
        public int Delete(string roundSettingCode)
        {
            var sb = new StringBuilder();
            // Deletes all detail rows of the code in one statement, disabled ones too. It returns
            // how many were removed, which can be more than 1, or 0 when none exist.
            sb.Append("DELETE FROM M_RoundSettingDetails");
            sb.Append(" WHERE RoundSettingCode = @RoundSettingCode");

            var sqlParams = new
            {
                RoundSettingCode = roundSettingCode
            };

            return Connection.Execute(sb.ToString(), sqlParams);
        }

        #endregion パブリック関数
    }
}
