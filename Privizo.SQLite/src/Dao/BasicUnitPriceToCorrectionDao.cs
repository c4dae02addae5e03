/*
 * Reads and writes the link rows that tie a unit-price code to its correction patterns. SelectList
 * returns every correction linked to one code and stamps each row with a constant flag. Insert
 * writes a list of links in one batched call under the transaction supplied to the two-argument
 * constructor.
 */
namespace Privizo.SQLite.Dao
{
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Dapper;
    using Privizo.SQLite.DBEntities;
    using Privizo.SQLite.Dao.Bases;

    /// <summary>
    /// 単価表と補正パターンのジョイン条件データアクセスインタフェースクラス。
    /// </summary>
    public class BasicUnitPriceToCorrectionDao : BaseDao
    {
        /// <summary>
        /// <see cref="BasicUnitPriceToCorrectionDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        public BasicUnitPriceToCorrectionDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// <see cref="BasicUnitPriceToCorrectionDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        /// <param name="transaction">SQLiteトランザクション。</param>
        public BasicUnitPriceToCorrectionDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        /// <summary>
        /// 単価表と補正パターンのジョイン条件テーブルからデータリストを抽出します。
        /// </summary>
        /// <param name="basicUnitPriceCode">単価計算式コード。</param>
        /// <returns>エンティティリスト。</returns>
        public IEnumerable<BasicUnitPriceToCorrectionDBEntity> SelectList(string basicUnitPriceCode)
        {
            // BasicUnitPriceCode is selected even though it equals the filter value, so each
            // returned entity already holds the code it was queried with.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CBUPTC.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" CBUPTC.CorrectionCode AS CorrectionCode,");
            sql.Append(" CBUPTC.DefaultSetting AS DefaultSetting,");
            sql.Append(" CBUPTC.DefaultSettingValue AS DefaultSettingValue,");
            sql.Append(" CBUPTC.DefaultInvalidSetting AS DefaultInvalidSetting,");
            // CharacteristicCorrectionFlg is not read from the table. Every returned row gets the
            // literal text 'True', and Insert has no column for it.
            sql.Append(" 'True' AS CharacteristicCorrectionFlg");
            sql.Append(" FROM C_BasicUnitPricesToCorrections CBUPTC");
            sql.Append(" WHERE CBUPTC.BasicUnitPriceCode = @BasicUnitPriceCode");

            var param = new
            {
                BasicUnitPriceCode = basicUnitPriceCode
            };

            // No ORDER BY is given, so corrections come back in whatever order SQLite yields; an
            // unknown code gives an empty list.
            return this.Connection.Query<BasicUnitPriceToCorrectionDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// 単価表と補正パターンのジョイン条件テーブルにデータをインサートします。
        /// </summary>
        /// <param name="entities">単価表と補正パターンのジョイン条件テーブルのエンティティリスト。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>1を返します。</returns>
        public Task<int> Insert(IList<BasicUnitPriceToCorrectionDBEntity> entities, CancellationToken cancellationToken)
        {
            // The five values bind by position and must follow the table's column order: code,
            // correction code, default setting, default setting value, default invalid setting.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO C_BasicUnitPricesToCorrections");
            sql.Append(" VALUES(");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @CorrectionCode,");
            sql.Append(" @DefaultSetting,");
            sql.Append(" @DefaultSettingValue,");
            sql.Append(" @DefaultInvalidSetting)");

            // One command runs per entity, and the task returns the summed row count; an empty
            // list runs nothing and yields 0.
            return this.Connection.ExecuteAsync(sql.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
