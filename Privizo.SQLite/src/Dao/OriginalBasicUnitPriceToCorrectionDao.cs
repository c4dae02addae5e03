/*
 * Creates and maintains C_BasicUnitPricesToCorrections, which links each BasicUnitPriceCode to
 * correction codes together with a default setting, a default value, an invalid flag and a
 * characteristic flag. CreateTable runs once on a new database. Regist adds new code pairs, and
 * UpdateRecord changes only pairs that already exist. Select reads every pair for one code. Two
 * delete methods remove rows for a batch of codes: one removes all of them, the other only those
 * not marked as characteristic. Vacuum then compacts the file.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 原紙単価情報補正情報テーブルアクセスオブジェクト
    /// </summary>
    public class OriginalBasicUnitPriceToCorrectionDao : BaseDao
    {
        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="connection">コネクション</param>
        public OriginalBasicUnitPriceToCorrectionDao(SQLiteConnection connection) : base(connection) { }

        #region データ作成

        /// <summary>
        /// 原紙単価情報補正情報テーブルを作成する。
        /// </summary>
        internal void CreateTable()
        {
            // The composite primary key allows one row per (BasicUnitPriceCode, CorrectionCode)
            // pair. Without IF NOT EXISTS, the statement throws if the table is already there.
            var sbSql = new StringBuilder();
            sbSql.Append("CREATE TABLE C_BasicUnitPricesToCorrections(");
            sbSql.Append(" BasicUnitPriceCode TEXT NOT NULL,");
            sbSql.Append(" CorrectionCode TEXT NOT NULL,");
            sbSql.Append(" DefaultSetting INTERGER NOT NULL,");
            sbSql.Append(" DefaultSettingValue TEXT NOT NULL,");
            sbSql.Append(" DefaultInvalidSetting INTERGER NOT NULL,");
            sbSql.Append(" CharacteristicCorrectionFlg INTERGER NOT NULL,");
            sbSql.Append(" PRIMARY KEY(BasicUnitPriceCode, CorrectionCode));");

            Connection.Execute(sbSql.ToString());
        }

        #endregion


        #region 追加

        /// <summary>
        /// 原紙単価情報補正情報テーブルへ登録する。
        /// </summary>
        /// <param name="registData">登録するデータ</param>
        internal void Regist(IEnumerable<BasicUnitPriceToCorrectionDBEntity> registData)
        {
            // The placeholders fill the columns positionally, so their order must stay the same as
            // the column order in CreateTable.
            var sql = "INSERT INTO C_BasicUnitPricesToCorrections VALUES( @BasicUnitPriceCode, @CorrectionCode, @DefaultSetting, @DefaultSettingValue, @DefaultInvalidSetting, @CharacteristicCorrectionFlg); ";

            // One INSERT runs per entity. A duplicate code pair throws and ends the loop, leaving
            // any rows already inserted in place.
            foreach (var registEntity in registData)
            {
                var registParam = new
                {
                    BasicUnitPriceCode = registEntity.BasicUnitPriceCode,
                    CorrectionCode = registEntity.CorrectionCode,
                    DefaultSetting = registEntity.DefaultSetting,
                    DefaultSettingValue = registEntity.DefaultSettingValue,
                    DefaultInvalidSetting = registEntity.DefaultInvalidSetting,
                    CharacteristicCorrectionFlg = registEntity.CharacteristicCorrectionFlg
                };

                Connection.Execute(sql, registParam);
            }
        }

        #endregion

        #region UPDATE

        /// <summary>
        /// 指定した値を原紙単価情報補正情報テーブルへ更新する。
        /// </summary>
        /// <param name="updateData">値を更新する原紙単価情報補正情報データ</param>
        internal void UpdateRecord(IEnumerable<BasicUnitPriceToCorrectionDBEntity> updateData)
        {
            // The two key columns appear only in WHERE, so a pair's identity is never changed
            // here. An entity with no matching pair affects 0 rows and is skipped silently, so new
            // pairs have to go through Regist.
            var sbSql = new StringBuilder();
            sbSql.Append("UPDATE C_BasicUnitPricesToCorrections");
            sbSql.Append(" SET");
            sbSql.Append(" DefaultSetting = @DefaultSetting,");
            sbSql.Append(" DefaultSettingValue = @DefaultSettingValue,");
            sbSql.Append(" DefaultInvalidSetting = @DefaultInvalidSetting,");
            sbSql.Append(" CharacteristicCorrectionFlg = @CharacteristicCorrectionFlg");
            sbSql.Append(" WHERE BasicUnitPriceCode = @BasicUnitPriceCode");
            sbSql.Append(" AND CorrectionCode = @CorrectionCode");

            var sql = sbSql.ToString();

            // Each entity runs its own UPDATE. No transaction is passed, so a failure partway
            // leaves earlier updates applied unless the caller has one open.
            foreach (var updateEntity in updateData)
            {
                var updateParam = new
                {
                    BasicUnitPriceCode = updateEntity.BasicUnitPriceCode,
                    CorrectionCode = updateEntity.CorrectionCode,
                    DefaultSetting = updateEntity.DefaultSetting,
                    DefaultSettingValue = updateEntity.DefaultSettingValue,
                    DefaultInvalidSetting = updateEntity.DefaultInvalidSetting,
                    CharacteristicCorrectionFlg = updateEntity.CharacteristicCorrectionFlg
                };

                Connection.Execute(sql, updateParam);
            }
        }

        #endregion

        #region SELECT

        /// <summary>
        /// 原紙単価情報補正情報テーブルから原紙単価情報補正情報を取得する。
        /// </summary>
        /// <param name="basicUnitPriceCode">基本単価コード</param>
        /// <returns>原紙単価情報補正情報</returns>
        public IEnumerable<BasicUnitPriceToCorrectionDBEntity> Select(string basicUnitPriceCode)
        {
            var sbSql = new StringBuilder();
            sbSql.Append("SELECT");
            sbSql.Append(" CBUPTC.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sbSql.Append(" CBUPTC.CorrectionCode AS CorrectionCode,");
            sbSql.Append(" CBUPTC.DefaultSetting AS DefaultSetting,");
            sbSql.Append(" CBUPTC.DefaultSettingValue AS DefaultSettingValue,");
            sbSql.Append(" CBUPTC.DefaultInvalidSetting AS DefaultInvalidSetting,");
            sbSql.Append(" CBUPTC.CharacteristicCorrectionFlg AS CharacteristicCorrectionFlg");
            sbSql.Append(" FROM C_BasicUnitPricesToCorrections CBUPTC");
            sbSql.Append(" WHERE CBUPTC.BasicUnitPriceCode = @BasicUnitPriceCode");

            // The result holds one row per correction code linked to the given code, or is empty
            // when there is none.
            var item = new { BasicUnitPriceCode = basicUnitPriceCode };

            return Connection.Query<BasicUnitPriceToCorrectionDBEntity>(sbSql.ToString(), item);
        }

        #endregion

        #region 削除

        /// <summary>
        /// 指定した基本単価コードに関連する基本単価情報補正情報を削除する。
        /// </summary>
        /// <param name="basicUnitPriceCodeList">基本単価コードのリスト</param>
        public void DeleteRecord(IEnumerable<string> basicUnitPriceCodeList)
        {
            // Removes every correction row for the listed codes whatever their characteristic flag
            // is. Dapper expands the IN list, so an empty list deletes nothing.
            var sbSql = new StringBuilder();
            sbSql.Append(" DELETE");
            sbSql.Append(" FROM C_BasicUnitPricesToCorrections");
            sbSql.Append(" WHERE BasicUnitPriceCode in @parameters");

            Connection.Execute(sbSql.ToString(), new { parameters = basicUnitPriceCodeList.ToArray() });
        }

        /// <summary>
        /// 指定した基本単価コードに関連する基本単価情報補正情報のうち特性有無フラグが無しを削除する。
        /// </summary>
        /// <param name="basicUnitPriceCodes">基本単価コードリスト</param>
        public void DeleteNotCharacteristicCorrectionRecord(IEnumerable<string> basicUnitPriceCodes)
        {
            // Removes only rows whose CharacteristicCorrectionFlg is 0. For example, if code A has
            // (A,C1,flag 0) and (A,C2,flag 1), only (A,C2) remains.
            var sql = @" DELETE
                             FROM C_BasicUnitPricesToCorrections
                             WHERE BasicUnitPriceCode IN @parameters
                             AND   CharacteristicCorrectionFlg = '0';";

            Connection.Execute(sql.ToString(), new { parameters = basicUnitPriceCodes.ToArray() });
        }

        /// <summary>
        /// テーブルのVacuum処理を行う。
        /// </summary>
        public void Vacuum()
        {
            // VACUUM compacts the entire database file and cannot run inside an open transaction.
            var sql = "VACUUM";
            Connection.Execute(sql);
        }
        #endregion
    }
}
