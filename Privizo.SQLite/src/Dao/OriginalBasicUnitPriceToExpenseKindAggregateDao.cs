/*
 * Creates and maintains C_BasicUnitPricesToExpenseKindAggregates, which links each
 * BasicUnitPriceCode to expense-kind aggregation codes with a default setting. CreateTable runs
 * first on a new database. Regist inserts new links and UpdateRecord changes the default of
 * existing ones. Select returns the links for one code. DeleteRecord clears all links for a batch
 * of codes, and Vacuum compacts the file afterwards.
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
    /// 基本単価情報経費集計情報テーブルアクセスオブジェクト
    /// </summary>
    public class OriginalBasicUnitPriceToExpenseKindAggregateDao : BaseDao
    {
        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="connection">コネクション</param>
        public OriginalBasicUnitPriceToExpenseKindAggregateDao(SQLiteConnection connection) : base(connection) { }

        #region データ作成

        /// <summary>
        /// 基本単価情報経費集計情報テーブルを作成する。
        /// </summary>
        internal void CreateTable()
        {
            // The composite primary key allows one row per (BasicUnitPriceCode,
            // ExpenseKindAggregateCode) pair. ExpenseKindAggregateCode declares no type, so SQLite
            // stores its values with the type they are bound as.
            var sbSql = new StringBuilder();
            sbSql.Append("CREATE TABLE C_BasicUnitPricesToExpenseKindAggregates(");
            sbSql.Append(" BasicUnitPriceCode TEXT NOT NULL,");
            sbSql.Append(" ExpenseKindAggregateCode NOT NULL,");
            sbSql.Append(" DefaultSetting INTERGER NOT NULL,");
            sbSql.Append(" PRIMARY KEY(BasicUnitPriceCode, ExpenseKindAggregateCode));");

            Connection.Execute(sbSql.ToString());
        }

        #endregion


        #region 追加

        /// <summary>
        /// 基本単価情報経費集計情報テーブルへ登録する。
        /// </summary>
        /// <param name="registData">登録するデータ</param>
        internal void Regist(IEnumerable<BasicUnitPriceToExpenseKindAggregateDBEntity> registData)
        {
            // The three placeholders fill the columns positionally in CreateTable's order.
            var sql = "INSERT INTO C_BasicUnitPricesToExpenseKindAggregates VALUES( @BasicUnitPriceCode, @ExpenseKindAggregateCode, @DefaultSetting); ";

            // One INSERT runs per entity. A duplicate pair throws and stops the loop, while
            // earlier inserts remain. An empty input inserts nothing.
            foreach (var registEntity in registData)
            {
                var registParam = new
                {
                    BasicUnitPriceCode = registEntity.BasicUnitPriceCode,
                    ExpenseKindAggregateCode = registEntity.ExpenseKindAggregateCode,
                    DefaultSetting = registEntity.DefaultSetting
                };

                Connection.Execute(sql, registParam);
            }
        }

        #endregion

        #region UPDATE

        /// <summary>
        /// 指定した値で基本単価情報経費集計情報テーブルへ更新する。
        /// </summary>
        /// <param name="updateData">更新する基本単価情報経費集計情報データ</param>
        internal void UpdateRecord(IEnumerable<BasicUnitPriceToExpenseKindAggregateDBEntity> updateData)
        {
            // Only DefaultSetting changes. A pair that does not exist matches no row and is not
            // created.
            var sbSql = new StringBuilder();
            sbSql.Append("UPDATE C_BasicUnitPricesToExpenseKindAggregates");
            sbSql.Append(" SET");
            sbSql.Append(" DefaultSetting = @DefaultSetting");
            sbSql.Append(" WHERE BasicUnitPriceCode = @BasicUnitPriceCode");
            sbSql.Append(" AND ExpenseKindAggregateCode = @ExpenseKindAggregateCode");

            var sql = sbSql.ToString();

            foreach (var updateEntity in updateData)
            {
                var updateParam = new
                {
                    BasicUnitPriceCode = updateEntity.BasicUnitPriceCode,
                    ExpenseKindAggregateCode = updateEntity.ExpenseKindAggregateCode,
                    DefaultSetting = updateEntity.DefaultSetting
                };

                Connection.Execute(sql, updateParam);
            }
        }

        #endregion

        #region SELECT

        /// <summary>
        /// 基本単価情報経費集計情報テーブルから基本単価情報経費集計情報を取得する。
        /// </summary>
        /// <param name="basicUnitPriceCode">基本単価コード</param>
        /// <returns>基本単価情報経費集計情報</returns>
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> Select(string basicUnitPriceCode)
        {
            // BasicUnitPriceCode is filtered on but not selected, so the returned entities carry
            // only the aggregation code and its default; the caller already knows the code it
            // passed.
            var sbSql = new StringBuilder();
            sbSql.Append("SELECT");
            sbSql.Append(" CBUPTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sbSql.Append(" CBUPTEKA.DefaultSetting AS DefaultSetting");
            sbSql.Append(" FROM C_BasicUnitPricesToExpenseKindAggregates CBUPTEKA");
            sbSql.Append(" WHERE CBUPTEKA.BasicUnitPriceCode = @BasicUnitPriceCode");

            var item = new { BasicUnitPriceCode = basicUnitPriceCode };

            return Connection.Query<ExpenseKindAggregateSettingDBEntity>(sbSql.ToString(), item);
        }

        #endregion

        #region 削除

        /// <summary>
        /// 指定した基本単価コードに関連する基本単価情報経費集計情報を削除する。
        /// </summary>
        /// <param name="basicUnitPriceCodeList">基本単価コードのリスト</param>
        public void DeleteRecord(IEnumerable<string> basicUnitPriceCodeList)
        {
            // Dapper expands the array into one parameter per code, and an empty list deletes
            // nothing. A null list throws in ToArray before the SQL runs.
            var sbSql = new StringBuilder();
            sbSql.Append(" DELETE");
            sbSql.Append(" FROM C_BasicUnitPricesToExpenseKindAggregates");
            sbSql.Append(" WHERE BasicUnitPriceCode in @parameters");

            Connection.Execute(sbSql.ToString(), new { parameters = basicUnitPriceCodeList.ToArray() });
        }

        /// <summary>
        /// テーブルのVacuum処理を行う。
        /// </summary>
        public void Vacuum()
        {
            // VACUUM rebuilds the whole database file, so it compacts all tables, and SQLite
            // refuses it inside a transaction.
            var sql = "VACUUM";
            Connection.Execute(sql);
        }
        #endregion
    }
}
