/*
 * Reads and writes the rounding-setting header rows in M_RoundSettings through Dapper, over the
 * connection supplied to the base class. Both reads return only enabled rows ordered by
 * DisplayOrder: the parameterless Select returns all of them, and the overload resolves one code
 * to a single entity or null. Insert assigns the display position itself, placing the new row
 * after the current highest DisplayOrder. Delete removes a header by code, while the detail rows
 * for the same code are handled by RoundSettingDetailDao.
 */
using Privizo.MariaDB.DBEntities;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// Daoクラス [計算結果四捨五入設定] 作成日[2019/03/26]
    /// </summary>
    public class RoundSettingDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続中のシステム設定</param>
        public RoundSettingDao(MySqlConnection connection)
            : base(connection)
        {
        }

        #region パブリック関数

        /// <summary>
        /// 設定値を取り出す
        /// </summary>
        /// <returns>計算結果四捨五入設定DBEntity一覧</returns>
        public IEnumerable<RoundSettingDBEntity> Select()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MRS.RoundSettingCode AS RoundSettingCode,");
            sb.Append(" MRS.RoundSettingName AS RoundSettingName,");
            sb.Append(" MRS.IsAdvancedSetting AS IsAdvancedSetting,");
            sb.Append(" MRS.IsDivideLevel AS IsDivideLevel,");
            sb.Append(" MRS.IsAddUp1Yen AS IsAddUp1Yen,");
            sb.Append(" MRS.IsRateOnlyCalculation AS IsRateOnlyCalculation,");
            sb.Append(" MRS.IsEnableMultiSundryExpenseRound AS IsEnableMultiSundryExpenseRound,");
            sb.Append(" MRS.MinusRoundDirection AS MinusRoundDirection,");
            sb.Append(" MRS.Remarks AS Remarks,");
            sb.Append(" MRS.DisplayOrder AS DisplayOrder,");
            sb.Append(" MRS.Enabled AS Enabled,");
            sb.Append(" MRS.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MRS.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_RoundSettings MRS");
            sb.Append(" WHERE MRS.Enabled = True");
            // DisplayOrder fixes the sequence callers receive. The returned IEnumerable comes
            // straight from Dapper's Query, which buffers by default, so it can be enumerated more
            // than once without querying again.
            sb.Append(" ORDER BY MRS.DisplayOrder");

            return Connection.Query<RoundSettingDBEntity>(sb.ToString());
        }

        /// <summary>
        /// 設定値を取り出す
        /// </summary>
        /// <param name="roundSettingCode">計算結果四捨五入設定コード</param>
        /// <returns>計算結果四捨五入設定DBEntity</returns>
        public RoundSettingDBEntity Select(string roundSettingCode)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MRS.RoundSettingCode AS RoundSettingCode,");
            sb.Append(" MRS.RoundSettingName AS RoundSettingName,");
            sb.Append(" MRS.IsAdvancedSetting AS IsAdvancedSetting,");
            sb.Append(" MRS.IsDivideLevel AS IsDivideLevel,");
            sb.Append(" MRS.IsAddUp1Yen AS IsAddUp1Yen,");
            sb.Append(" MRS.IsRateOnlyCalculation AS IsRateOnlyCalculation,");
            sb.Append(" MRS.IsEnableMultiSundryExpenseRound AS IsEnableMultiSundryExpenseRound,");
            sb.Append(" MRS.MinusRoundDirection AS MinusRoundDirection,");
            sb.Append(" MRS.Remarks AS Remarks,");
            sb.Append(" MRS.DisplayOrder AS DisplayOrder,");
            sb.Append(" MRS.Enabled AS Enabled,");
            sb.Append(" MRS.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MRS.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_RoundSettings MRS");
            sb.Append(" WHERE MRS.Enabled = True");
            // A disabled setting is not found here and ends in the null return below.
            sb.Append(" AND MRS.RoundSettingCode = @RoundSettingCode");
            sb.Append(" ORDER BY MRS.DisplayOrder");

            var sqlParams = new
            {
                RoundSettingCode = roundSettingCode
            };

            var records = Connection.Query<RoundSettingDBEntity>(sb.ToString(), sqlParams);
            // Returns null both when nothing matches and when more than one row matches, so
            // callers must check for null rather than expect an exception.
            if (records.Count() != 1)
            {
                return null;
            }
            return records.ElementAt(0);
        }

        /// <summary>
        /// 設定値を挿入する
        /// </summary>
        /// <param name="entity">計算結果四捨五入設定DBEntity</param>
        /// <returns>作用行数</returns>
        public int Insert(RoundSettingDBEntity entity)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_RoundSettings");
            sb.Append(" VALUES(");
            sb.Append(" @RoundSettingCode,");
            sb.Append(" @RoundSettingName,");
            sb.Append(" @IsAdvancedSetting,");
            sb.Append(" @IsDivideLevel,");
            sb.Append(" @IsAddUp1Yen,");
            sb.Append(" @IsRateOnlyCalculation,");
            sb.Append(" @IsEnableMultiSundryExpenseRound,");
            sb.Append(" @MinusRoundDirection,");
            sb.Append(" @Remarks,");
            // DisplayOrder is not taken from the entity. The subquery reads the current maximum
            // over every row, enabled or not, and adds 1; COALESCE turns the NULL from an empty
            // table into 1. Existing orders 1 to 5 give the new row 6.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MRS.DisplayOrder) + 1, 1) AS DisplayOrder");
            sb.Append(" FROM M_RoundSettings MRS),");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            // Thirteen values in table column order with no column list; the subquery fills the
            // tenth position, so a table column change must be mirrored here.
            sb.Append(" @UpdateTimestamp)");

            // The anonymous object has no DisplayOrder property because that value comes from the
            // subquery.
            var sqlParams = new
            {
                RoundSettingCode = entity.RoundSettingCode,
                RoundSettingName = entity.RoundSettingName,
                IsAdvancedSetting = entity.IsAdvancedSetting,
                IsDivideLevel = entity.IsDivideLevel,
                IsAddUp1Yen = entity.IsAddUp1Yen,
                IsRateOnlyCalculation = entity.IsRateOnlyCalculation,
                IsEnableMultiSundryExpenseRound = entity.IsEnableMultiSundryExpenseRound,
                MinusRoundDirection = entity.MinusRoundDirection,
                Remarks = entity.Remarks,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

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
            sb.Append("DELETE FROM M_RoundSettings");
            // Only M_RoundSettings is touched; detail rows with the same code are removed
            // separately through RoundSettingDetailDao.Delete. Disabled rows are matched as well,
            // and a code that does not exist returns 0.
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
