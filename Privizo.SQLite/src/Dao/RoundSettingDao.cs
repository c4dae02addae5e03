/*
 * Reads and saves rounding settings in M_RoundSettings, keyed by RoundSettingCode. Select returns
 * one entity or null. Upsert runs Update and then, only when that touched no rows, Insert; both
 * run on the inherited Connection and Transaction, so the pair shares a transaction when one is
 * supplied. Columns map to entity properties through the AS aliases when reading and through
 * parameter names when writing.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>端数処理設定 Data Access Object</summary>
    public sealed class RoundSettingDao : BaseDao
    {
        #region constructor

        /// <summary>コンストラクタ</summary>
        /// <param name="connection"></param>
        public RoundSettingDao(SQLiteConnection connection) : base(connection)
        {

        }

        /// <summary>コンストラクタ</summary>
        /// <param name="connection"></param>
        /// <param name="transaction"></param>
        public RoundSettingDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {

        }
        #endregion constructor
        #region public method

        /// <summary>端数処理設定からデータをデータベースから取得する</summary>
        /// <param name="roundSettingCode"></param>
        public RoundSettingDBEntity Select(string roundSettingCode)
        {
            // Each column is aliased to the entity property of the same name, so Dapper can fill
            // RoundSettingDBEntity by name.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MRS.RoundSettingCode AS RoundSettingCode,");
            builder.Append(" MRS.RoundSettingName AS RoundSettingName,");
            builder.Append(" MRS.IsAdvancedSetting AS IsAdvancedSetting,");
            builder.Append(" MRS.IsDivideLevel AS IsDivideLevel,");
            builder.Append(" MRS.IsAddUp1Yen AS IsAddUp1Yen,");
            builder.Append(" MRS.IsRateOnlyCalculation AS IsRateOnlyCalculation,");
            builder.Append(" MRS.IsEnableMultiSundryExpenseRound AS IsEnableMultiSundryExpenseRound,");
            builder.Append(" MRS.MinusRoundDirection AS MinusRoundDirection,");
            builder.Append(" MRS.Remarks AS Remarks,");
            builder.Append(" MRS.DisplayOrder AS DisplayOrder");
            builder.Append(" FROM M_RoundSettings MRS");
            builder.Append(" WHERE MRS.RoundSettingCode = @RoundSettingCode");

            var result = Connection.Query<RoundSettingDBEntity>
            (
                builder.ToString(),
                new
                {
                    RoundSettingCode = roundSettingCode
                }
            );

            // Zero rows and more than one row both yield null, so only a code matching exactly one
            // row produces an entity. The buffered result is counted once and then read without
            // querying again.
            if (result.Count() != 1)
            {
                return null;
            }

            return result.FirstOrDefault();
        }

        /// <summary>データの追加更新登録を行う</summary>
        /// <param name="entity"></param>
        public void Upsert(RoundSettingDBEntity entity)
        {
            // The row count from Update decides the branch: 1 means the code existed and was
            // overwritten, and 0 means it was new and Insert adds it. Both counts are discarded,
            // so Upsert reports nothing to its caller.
            if (this.Update(entity) == 0)
            {
                this.Insert(entity);
            }
        }

        /// <summary>端数処理設定のインサートを行う</summary>
        /// <param name="entity"></param>
        public int Insert(RoundSettingDBEntity entity)
        {
            // No column list is given, so the ten parameters must stay in the column order of
            // M_RoundSettings.
            StringBuilder builder = new StringBuilder();
            builder.Append("INSERT INTO M_RoundSettings");
            builder.Append(" VALUES");
            builder.Append(" (@RoundSettingCode,");
            builder.Append(" @RoundSettingName,");
            builder.Append(" @IsAdvancedSetting,");
            builder.Append(" @IsDivideLevel,");
            builder.Append(" @IsAddUp1Yen,");
            builder.Append(" @IsRateOnlyCalculation,");
            builder.Append(" @IsEnableMultiSundryExpenseRound,");
            builder.Append(" @MinusRoundDirection,");
            builder.Append(" @Remarks,");
            builder.Append(" @DisplayOrder)");

            return this.Connection.Execute(builder.ToString(), entity, Transaction);
        }

        /// <summary>端数処理設定のアップデートを行う</summary>
        /// <param name="entity"></param>
        public int Update(RoundSettingDBEntity entity)
        {
            // RoundSettingCode is set to the same value it is matched on, so the key never changes
            // here. Every other column is overwritten with the entity's values.
            StringBuilder builder = new StringBuilder();
            builder.Append("UPDATE M_RoundSettings");
            builder.Append(" SET RoundSettingCode = @RoundSettingCode,");
            builder.Append(" RoundSettingName = @RoundSettingName,");
            builder.Append(" IsAdvancedSetting = @IsAdvancedSetting,");
            builder.Append(" IsDivideLevel = @IsDivideLevel,");
            builder.Append(" IsAddUp1Yen = @IsAddUp1Yen,");
            builder.Append(" IsRateOnlyCalculation = @IsRateOnlyCalculation,");
            builder.Append(" IsEnableMultiSundryExpenseRound = @IsEnableMultiSundryExpenseRound,");
            builder.Append(" MinusRoundDirection = @MinusRoundDirection,");
            builder.Append(" Remarks = @Remarks,");
            builder.Append(" DisplayOrder = @DisplayOrder");
            builder.Append(" WHERE RoundSettingCode = @RoundSettingCode");

            return this.Connection.Execute(builder.ToString(), entity, Transaction);
        }
        #endregion public method
    }
}
