/*
 * Creates, fills, reads and clears M_OriginalBasicUnitPriceRoundSettings, which holds one set of
 * rounding rules per BasicUnitPriceCode. The rules cover yen-stop, significant digits and final
 * rounding. CreateTable must run once on a new database before Regist or Select can work. Regist
 * and DeleteRecord take batches of codes, while Select looks up a single code. Vacuum compacts the
 * database file afterwards and is usually called once a delete is done.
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
    /// 原紙単価情報四捨五入設定情報テーブルアクセスオブジェクト
    /// </summary>
    public sealed class OriginalBasicUnitPriceRoundSettingsDao : BaseDao
    {
        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="connection">コネクション</param>
        public OriginalBasicUnitPriceRoundSettingsDao(SQLiteConnection connection) : base(connection) { }

        #region データ作成

        /// <summary>
        /// 原紙単価情報四捨五入設定情報テーブルを作成する。
        /// </summary>
        internal void CreateTable()
        {
            // The statement has no IF NOT EXISTS, so calling this on a database that already has
            // the table throws; the primary key allows at most one row per BasicUnitPriceCode.
            var sbSql = new StringBuilder();
            sbSql.Append("create table M_OriginalBasicUnitPriceRoundSettings (");
            sbSql.Append(" BasicUnitPriceCode TEXT not null");
            sbSql.Append(" , IsIndividualRoundSettingUnitPrice INTEGER not null");
            sbSql.Append(" , IsYenStop INTEGER not null");
            sbSql.Append(" , YenStopLength INTEGER not null");
            sbSql.Append(" , YenStopMethod INTEGER not null");
            sbSql.Append(" , IsSignificantDigits INTEGER not null");
            sbSql.Append(" , SignificantDigitsLength INTEGER not null");
            sbSql.Append(" , SignificantDigitsMethod INTEGER not null");
            sbSql.Append(" , RoundLength INTEGER not null");
            sbSql.Append(" , RoundMethod INTEGER not null");
            sbSql.Append(" , constraint M_OriginalBasicUnitPriceRoundSettings_PKC primary key (BasicUnitPriceCode) );");

            var sql = sbSql.ToString();

            Connection.Execute(sql);
        }
        #endregion


        #region 追加

        /// <summary>
        /// 原紙単価情報四捨五入設定情報テーブルへ登録する。
        /// </summary>
        /// <param name="registData">登録するデータ</param>
        internal void Regist(IEnumerable<OriginalBasicUnitPriceRoundSettingDBEntity> registData)
        {
            // The INSERT has no column list, so the ten placeholders fill the columns in the order
            // CreateTable declares them; adding or reordering a column means changing both
            // statements together.
            var sbSql = new StringBuilder();
            sbSql.Append("INSERT INTO M_OriginalBasicUnitPriceRoundSettings");
            sbSql.Append(" VALUES(");
            sbSql.Append(" @BasicUnitPriceCode,");
            sbSql.Append(" @IsIndividualRoundSettingUnitPrice,");
            sbSql.Append(" @IsYenStop,");
            sbSql.Append(" @YenStopLength,");
            sbSql.Append(" @YenStopMethod,");
            sbSql.Append(" @IsSignificantDigits,");
            sbSql.Append(" @SignificantDigitsLength,");
            sbSql.Append(" @SignificantDigitsMethod,");
            sbSql.Append(" @RoundLength,");
            sbSql.Append(" @RoundMethod)");

            var sql = sbSql.ToString();

            // One INSERT runs per entity. A duplicate BasicUnitPriceCode raises a constraint error
            // that stops the loop, and rows inserted before it are not undone here. An empty input
            // inserts nothing.
            foreach (var registEntity in registData)
            {
                // The anonymous object passes only the ten properties whose names match the @
                // placeholders.
                var registParam = new
                {
                    registEntity.BasicUnitPriceCode,
                    registEntity.IsIndividualRoundSettingUnitPrice,
                    registEntity.IsYenStop,
                    registEntity.YenStopLength,
                    registEntity.YenStopMethod,
                    registEntity.IsSignificantDigits,
                    registEntity.SignificantDigitsLength,
                    registEntity.SignificantDigitsMethod,
                    registEntity.RoundLength,
                    registEntity.RoundMethod
                };

                Connection.Execute(sql, registParam);
            }
        }
        #endregion

        #region 読込

        /// <summary>
        /// 単価情報四捨五入設定情報テーブルから指定した基本単価コードに関連する情報を取得する。
        /// </summary>
        /// <param name="basicUnitPriceCode">基本単価コード</param>
        /// <returns>単価情報四捨五入設定情報</returns>
        public IEnumerable<OriginalBasicUnitPriceRoundSettingDBEntity> Select(string basicUnitPriceCode)
        {
            var sbSql = new StringBuilder();
            sbSql.Append("SELECT");
            sbSql.Append(" MOBUPRS.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sbSql.Append(" MOBUPRS.IsIndividualRoundSettingUnitPrice AS IsIndividualRoundSettingUnitPrice,");
            sbSql.Append(" MOBUPRS.IsYenStop AS IsYenStop,");
            sbSql.Append(" MOBUPRS.YenStopLength AS YenStopLength,");
            sbSql.Append(" MOBUPRS.YenStopMethod AS YenStopMethod,");
            sbSql.Append(" MOBUPRS.IsSignificantDigits AS IsSignificantDigits,");
            sbSql.Append(" MOBUPRS.SignificantDigitsLength AS SignificantDigitsLength,");
            sbSql.Append(" MOBUPRS.SignificantDigitsMethod AS SignificantDigitsMethod,");
            sbSql.Append(" MOBUPRS.RoundLength AS RoundLength,");
            sbSql.Append(" MOBUPRS.RoundMethod AS RoundMethod");
            sbSql.Append(" FROM M_OriginalBasicUnitPriceRoundSettings MOBUPRS");
            // BasicUnitPriceCode is the primary key, so the result holds one row or is empty when
            // the code is unknown.
            sbSql.Append(" WHERE MOBUPRS.BasicUnitPriceCode = @BasicUnitPriceCode");

            var item = new { BasicUnitPriceCode = basicUnitPriceCode };

            return Connection.Query<OriginalBasicUnitPriceRoundSettingDBEntity>(sbSql.ToString(), item);
        }
        #endregion

        #region 削除

        /// <summary>
        /// 指定した基本単価コードに関連する単価情報四捨五入設定情報を削除する。
        /// </summary>
        /// <param name="basicUnitPriceCodeList">基本単価コードのリスト</param>
        public void DeleteRecord(IEnumerable<string> basicUnitPriceCodeList)
        {
            // Dapper expands the array after IN into one parameter per code, so {"A","B"} deletes
            // both codes' rows. An empty list deletes nothing, and a null list throws in ToArray
            // before any SQL runs.
            var sbSql = new StringBuilder();
            sbSql.Append(" DELETE");
            sbSql.Append(" FROM M_OriginalBasicUnitPriceRoundSettings");
            sbSql.Append(" WHERE BasicUnitPriceCode in @parameters");

            Connection.Execute(sbSql.ToString(), new { parameters = basicUnitPriceCodeList.ToArray() });
        }

        /// <summary>
        /// テーブルのVacuum処理を行う。
        /// </summary>
        public void Vacuum()
        {
            // VACUUM rebuilds the whole database file, not just this table, and SQLite rejects it
            // while a transaction is open on the connection.
            string sql = "VACUUM";
            Connection.Execute(sql);
        }
        #endregion
    }
}
