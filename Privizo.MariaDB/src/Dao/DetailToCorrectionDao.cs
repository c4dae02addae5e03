/*
 * Reads, adds and removes rows that link correction codes to a version given by year, month and
 * revision, each with a default setting and a default value. Select returns every row of one
 * version. Insert adds one row from an entity. Delete removes all rows of a version, so a
 * version's set can be rebuilt by a Delete followed by one Insert per row. All three run through
 * Dapper on the Connection inherited from BaseDao.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 費用内訳書内補正DBから情報を取得する処理紐付ファイルクラス
    /// </summary>
    public class DetailToCorrectionDao : BaseDao
    {
        #region Constructor.
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクションインスタンス</param>
        public DetailToCorrectionDao(MySqlConnection connection) : base(connection)
        {
        }
        #endregion

        #region Query.
        /// <summary>
        /// 選択クエリを実行します。
        /// </summary>
        /// <param name="correctionYear">補正年</param>
        /// <param name="correctionMonth">補正月</param>
        /// <param name="correctionRevision">補正版</param>
        public List<DetailToCorrectionDBEntity> Select(
            string correctionYear,
            string correctionMonth,
            short correctionRevision
        )
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("SELECT");
            // Columns are aliased to the property names of DetailToCorrectionDBEntity, which is
            // how Dapper fills each entity.
            stringBuilder.Append(" CDTC.CorrectionYear AS CorrectionYear,");
            stringBuilder.Append(" CDTC.CorrectionMonth AS CorrectionMonth,");
            stringBuilder.Append(" CDTC.CorrectionRevision AS CorrectionRevision,");
            stringBuilder.Append(" CDTC.CorrectionCode AS CorrectionCode,");
            stringBuilder.Append(" CDTC.DefaultSetting AS DefaultSetting,");
            stringBuilder.Append(" CDTC.DefaultSettingValue AS DefaultSettingValue");
            stringBuilder.Append(" FROM C_DetailsToCorrections CDTC");
            // There is no Enabled condition, so every linked correction of the version is
            // returned; the list is empty when the version has none.
            stringBuilder.Append(" WHERE CDTC.CorrectionRevision = @CorrectionRevision");
            stringBuilder.Append(" AND CDTC.CorrectionMonth = @CorrectionMonth");
            stringBuilder.Append(" AND CDTC.CorrectionYear = @CorrectionYear");

            var param = new
            {
                CorrectionYear = correctionYear,
                CorrectionMonth = correctionMonth,
                CorrectionRevision = correctionRevision
            };
            return Connection.Query<DetailToCorrectionDBEntity>(stringBuilder.ToString(), param, buffered: true).ToList();
        }

        /// <summary>
        /// 挿入クエリを実行します。
        /// </summary>
        /// <param name="entity">費用内訳書内補正情報DBエンティティ</param>
        public int Insert(DetailToCorrectionDBEntity entity)
        {
            var stringBuilder = new StringBuilder();
            // No column list is given, so the six values go into the table's columns by position,
            // in the order written.
            stringBuilder.Append("INSERT INTO C_DetailsToCorrections");
            stringBuilder.Append(" VALUES(");
            stringBuilder.Append(" @CorrectionYear,");
            stringBuilder.Append(" @CorrectionMonth,");
            stringBuilder.Append(" @CorrectionRevision,");
            stringBuilder.Append(" @CorrectionCode,");
            stringBuilder.Append(" @DefaultSetting,");
            stringBuilder.Append(" @DefaultSettingValue)");

            // DefaultSetting and DefaultSettingValue are passed exactly as the entity holds them;
            // nothing here checks or converts them.
            var param = new
            {
                CorrectionYear = entity.CorrectionYear,
                CorrectionMonth = entity.CorrectionMonth,
                CorrectionRevision = entity.CorrectionRevision,
                CorrectionCode = entity.CorrectionCode,
                DefaultSetting = entity.DefaultSetting,
                DefaultSettingValue = entity.DefaultSettingValue,
            };
            // Returns the rows affected by the insert, 1 for a stored row.
            return Connection.Execute(stringBuilder.ToString(), param);
        }

        /// <summary>
        /// DBに登録されているデータを削除する処理を実行します。
        /// </summary>
        /// <param name="correctionYear">補正年</param>
        /// <param name="correctionMonth">補正月</param>
        /// <param name="correctionRevision">補正版</param>
        public int Delete(
            string correctionYear,
            string correctionMonth,
            short correctionRevision
        )
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("DELETE FROM C_DetailsToCorrections");
            // Every correction code of the version matches, so the whole set for that year, month
            // and revision is removed at once; no single code can be targeted here.
            stringBuilder.Append(" WHERE CorrectionYear = @CorrectionYear");
            stringBuilder.Append(" AND CorrectionMonth = @CorrectionMonth");
            stringBuilder.Append(" AND CorrectionRevision = @CorrectionRevision");

            var param = new
            {
                CorrectionYear = correctionYear,
                CorrectionMonth = correctionMonth,
                CorrectionRevision = correctionRevision
            };
            // Returns how many linked rows were removed, 0 when the version had none.
            return Connection.Execute(stringBuilder.ToString(), param);
        }
        #endregion
    }
}
