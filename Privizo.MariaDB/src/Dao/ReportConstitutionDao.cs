/*
 * Reads, adds, upserts and removes rows of M_ReportConstitutions through Dapper on the connection
 * held by BaseDao. Rows are keyed by report year, month and revision, report category and report
 * code. Select and Delete both act on all rows of one report, selected by all five keys. Insert
 * and InsertOnDuplicateKeyUpdate write the entity's own ConstitutionSequence rather than computing
 * one in SQL, so the caller sets it. The upsert rewrites the non-key values of a row that already
 * exists, while Insert leaves a clash with an existing key to the database.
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
    /// レポート構成マスタにアクセスするDaoクラス
    /// </summary>
    public sealed class ReportConstitutionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">データベース接続</param>
        public ReportConstitutionDao(MySqlConnection connection) : base(connection) { }


        /// <summary>
        /// 条件に当てはまるレポート構成マスタ情報を取得します
        /// </summary>
        /// <param name="reportYear">条件とするレポート年</param>
        /// <param name="reportMonth">条件とするレポート月</param>
        /// <param name="reportRevision">条件とするレポート改訂番号</param>
        /// <param name="reportCategoryCode">条件とするレポート区分コード</param>
        /// <param name="reportCode">条件とするレポートコード</param>
        /// <returns>取得したデータ</returns>
        public List<ReportConstitutionDBEntity> Select(string reportYear, string reportMonth, short reportRevision, string reportCategoryCode, string reportCode)
        {
            var sb = new StringBuilder();

            sb.Append("SELECT");
            sb.Append(" MRPTC.ReportYear AS ReportYear,");
            sb.Append(" MRPTC.ReportMonth AS ReportMonth,");
            sb.Append(" MRPTC.ReportRevision AS ReportRevision,");
            sb.Append(" MRPTC.ReportCategoryCode AS ReportCategoryCode,");
            sb.Append(" MRPTC.ReportCode AS ReportCode,");
            sb.Append(" MRPTC.ReportTemplateCode AS ReportTemplateCode,");
            sb.Append(" MRPTC.ConstitutionSequence AS ConstitutionSequence,");
            sb.Append(" MRPTC.Enabled AS Enabled,");
            sb.Append(" MRPTC.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MRPTC.UpdateTimestamp AS UpdateTimestamp");
            // The alias MRPTC matches the one ReportCategoryDao uses, but it names a different
            // table here.
            sb.Append(" FROM M_ReportConstitutions MRPTC");
            // Only enabled rows of the given report are returned, usually several, one for each
            // ConstitutionSequence.
            sb.Append(" WHERE MRPTC.Enabled = True");
            sb.Append(" AND MRPTC.ReportCode = @ReportCode");
            sb.Append(" AND MRPTC.ReportCategoryCode = @ReportCategoryCode");
            sb.Append(" AND MRPTC.ReportRevision = @ReportRevision");
            sb.Append(" AND MRPTC.ReportMonth = @ReportMonth");
            sb.Append(" AND MRPTC.ReportYear = @ReportYear");

            var param = new
            {
                ReportYear = reportYear,
                ReportMonth = reportMonth,
                ReportRevision = reportRevision,
                ReportCategoryCode = reportCategoryCode,
                ReportCode = reportCode,
            };

            // There is no ORDER BY, so the rows are not guaranteed to come back in
            // ConstitutionSequence order.
            return Connection.Query<ReportConstitutionDBEntity>(sb.ToString(), param).ToList();
        }


        /// <summary>
        /// レポート構成マスタにデータを挿入します
        /// </summary>
        /// <param name="entity">挿入するデータ</param>
        /// <returns>挿入されたデータ数</returns>
        public int Insert(ReportConstitutionDBEntity entity)
        {
            var sb = new StringBuilder();

            sb.Append("INSERT INTO M_ReportConstitutions");
            // The VALUES list has no column names, so the placeholders must follow the table's
            // column order.
            sb.Append(" VALUES(");
            sb.Append(" @ReportYear,");
            sb.Append(" @ReportMonth,");
            sb.Append(" @ReportRevision,");
            sb.Append(" @ReportCategoryCode,");
            sb.Append(" @ReportCode,");
            sb.Append(" @ReportTemplateCode,");
            sb.Append(" @ConstitutionSequence,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            var param = new
            {
                ReportYear = entity.ReportYear,
                ReportMonth = entity.ReportMonth,
                ReportRevision = entity.ReportRevision,
                ReportCategoryCode = entity.ReportCategoryCode,
                ReportCode = entity.ReportCode,
                ReportTemplateCode = entity.ReportTemplateCode,
                ConstitutionSequence = entity.ConstitutionSequence,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            // Returns 1 for a new row. If the row's key already exists, the statement fails
            // instead, and Dapper passes the resulting MySqlException on to the caller.
            return Connection.Execute(sb.ToString(), param);
        }


        /// <summary>
        /// レポート構成マスタにデータを挿入します
        /// </summary>
        /// <param name="entity">挿入するデータ</param>
        /// <returns>挿入されたデータ数</returns>
        public int InsertOnDuplicateKeyUpdate(ReportConstitutionDBEntity entity)
        {
            var sb = new StringBuilder();

            sb.Append("INSERT INTO M_ReportConstitutions");
            sb.Append(" VALUES(");
            sb.Append(" @ReportYear,");
            sb.Append(" @ReportMonth,");
            sb.Append(" @ReportRevision,");
            sb.Append(" @ReportCategoryCode,");
            sb.Append(" @ReportCode,");
            sb.Append(" @ReportTemplateCode,");
            sb.Append(" @ConstitutionSequence,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp )");
            // When the new row collides with an existing primary or unique key, MariaDB updates
            // the existing row with the values listed below and inserts nothing.
            sb.Append(" ON DUPLICATE KEY UPDATE");
            // Columns that are not listed, such as the year, month, revision and category, keep
            // the stored values of the existing row.
            sb.Append(" ReportCode = @ReportCode,");
            sb.Append(" ReportTemplateCode = @ReportTemplateCode,");
            sb.Append(" ConstitutionSequence = @ConstitutionSequence,");
            sb.Append(" Enabled = @Enabled,");
            sb.Append(" UpdateUserCode = @UpdateUserCode,");
            sb.Append(" UpdateTimestamp = @UpdateTimestamp");

            var param = new
            {
                ReportYear = entity.ReportYear,
                ReportMonth = entity.ReportMonth,
                ReportRevision = entity.ReportRevision,
                ReportCategoryCode = entity.ReportCategoryCode,
                ReportCode = entity.ReportCode,
                ReportTemplateCode = entity.ReportTemplateCode,
                ConstitutionSequence = entity.ConstitutionSequence,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            // In MariaDB's count, a newly inserted row reports 1 and an updated existing row
            // reports 2, so the result is not a plain row count.
            return Connection.Execute(sb.ToString(), param);
        }


        /// <summary>
        /// レポート構成マスタのデータを削除します
        /// </summary>
        /// <param name="reportYear">条件とするレポート年</param>
        /// <param name="reportMonth">条件とするレポート月</param>
        /// <param name="reportRevision">条件とするレポート改訂番号</param>
        /// <param name="reportCategoryCode">条件とするレポート区分コード</param>
        /// <param name="reportCode">条件とするレポートコード</param>
        /// <returns>削除されたデータ数</returns>
        public int Delete(string reportYear, string reportMonth, short reportRevision, string reportCategoryCode, string reportCode)
        {
            var sb = new StringBuilder();

            sb.Append("DELETE FROM M_ReportConstitutions");
            // All five keys must match, so every constitution row of one report is removed,
            // enabled or not; the result is the count of rows deleted.
            sb.Append(" WHERE ReportCode = @ReportCode");
            sb.Append(" AND ReportRevision = @ReportRevision");
            sb.Append(" AND ReportMonth = @ReportMonth");
            sb.Append(" AND ReportYear = @ReportYear");
            sb.Append(" AND ReportCategoryCode = @ReportCategoryCode");

            var param = new
            {
                ReportYear = reportYear,
                ReportMonth = reportMonth,
                ReportRevision = reportRevision,
                ReportCategoryCode = reportCategoryCode,
                ReportCode = reportCode,
            };

            return Connection.Execute(sb.ToString(), param);
        }
    }
}
