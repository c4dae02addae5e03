/*
 * Reads and writes rows of the M_ReportTemplates table through Dapper, using the MySqlConnection
 * handed to the base class. Each method builds one SQL statement with a StringBuilder and binds
 * values through an anonymous object whose property names match the @ placeholders. It then runs
 * the statement with Query or Execute. The three reads return only rows whose Enabled column is
 * true and add a computed IsHasData flag. The update and delete statements match on
 * ReportTemplateCode alone, so they also reach disabled rows, and each write returns the affected
 * row count from Execute.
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
    /// Daoクラス [帳票テンプレートマスタ] 作成日[2019/06/18]
    /// </summary>
    public sealed class ReportTemplateDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続中のシステム設定</param>
        public ReportTemplateDao(MySqlConnection connection)
            : base(connection)
        {
        }

        #region パブリック関数

        /// <summary>
        /// 設定値を取り出す
        /// </summary>
        /// <param name="reportTemplateCode">帳票テンプレートコード</param>
        /// <returns>帳票テンプレートマスタEntity</returns>
        public ReportTemplateDBEntity Select(string reportTemplateCode)
        {
            // Looks up a single row by code using the same column list as SelectAll, so any change
            // to the table's columns has to be repeated in all three select builders.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MRPTM.ReportTemplateCode AS ReportTemplateCode,");
            sb.Append(" MRPTM.ReportTemplateName AS ReportTemplateName,");
            sb.Append(" MRPTM.ReportTemplateType AS ReportTemplateType,");
            sb.Append(" MRPTM.ReportTemplateData AS ReportTemplateData,");
            // IsHasData is 0 only when the stored data equals the empty string. Any other value
            // yields 1, including NULL, because NULL = '' is not true.
            sb.Append(" CASE WHEN MRPTM.ReportTemplateData = '' THEN 0 ELSE 1 END AS IsHasData,");
            sb.Append(" MRPTM.Enabled AS Enabled,");
            sb.Append(" MRPTM.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MRPTM.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_ReportTemplates MRPTM");
            sb.Append(" WHERE MRPTM.Enabled = True");
            // The Enabled filter means a disabled template is treated the same as a missing one.
            sb.Append(" AND ReportTemplateCode = @ReportTemplateCode");

            var sqlParams = new
            {
                ReportTemplateCode = reportTemplateCode
            };

            // First throws InvalidOperationException when no enabled row matches, so callers get
            // an exception rather than null. If more than one row matched, only the first is
            // returned.
            return Connection.Query<ReportTemplateDBEntity>(sb.ToString(), sqlParams).First();
        }

        /// <summary>
        /// 設定値を取り出す
        /// </summary>
        /// <returns>帳票テンプレートマスタEntityセット</returns>
        public List<ReportTemplateDBEntity> SelectAll()
        {
            // Returns every enabled template including the full ReportTemplateData. There is no
            // ORDER BY, so rows come back in whatever order the database gives, and an empty table
            // gives an empty list.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MRPTM.ReportTemplateCode AS ReportTemplateCode,");
            sb.Append(" MRPTM.ReportTemplateName AS ReportTemplateName,");
            sb.Append(" MRPTM.ReportTemplateType AS ReportTemplateType,");
            sb.Append(" MRPTM.ReportTemplateData AS ReportTemplateData,");
            sb.Append(" CASE WHEN MRPTM.ReportTemplateData = '' THEN 0 ELSE 1 END AS IsHasData,");
            sb.Append(" MRPTM.Enabled AS Enabled,");
            sb.Append(" MRPTM.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MRPTM.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_ReportTemplates MRPTM");
            sb.Append(" WHERE MRPTM.Enabled = True");

            return Connection.Query<ReportTemplateDBEntity>(sb.ToString()).ToList();
        }

        /// <summary>
        /// 設定値を取り出す（ReportTemplateDataを返さない）
        /// </summary>
        /// <returns>帳票テンプレートマスタEntityセット</returns>
        public List<ReportTemplateDBEntity> SelectAllOtherThanTemplateData()
        {
            // Runs the same query as SelectAll without the ReportTemplateData column, so the
            // mapped entities keep that property at its default value.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MRPTM.ReportTemplateCode AS ReportTemplateCode,");
            sb.Append(" MRPTM.ReportTemplateName AS ReportTemplateName,");
            sb.Append(" MRPTM.ReportTemplateType AS ReportTemplateType,");
            // IsHasData is still computed on the server, which lets a caller tell whether a
            // template holds data without fetching the data itself.
            sb.Append(" CASE WHEN MRPTM.ReportTemplateData = '' THEN 0 ELSE 1 END AS IsHasData,");
            sb.Append(" MRPTM.Enabled AS Enabled,");
            sb.Append(" MRPTM.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MRPTM.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_ReportTemplates MRPTM");
            sb.Append(" WHERE MRPTM.Enabled = True");

            return Connection.Query<ReportTemplateDBEntity>(sb.ToString()).ToList();
        }

        /// <summary>
        /// 設定値を挿入する
        /// </summary>
        /// <param name="entity">帳票テンプレートマスタEntity</param>
        /// <returns>作用行数</returns>
        public int Insert(ReportTemplateDBEntity entity)
        {
            // VALUES lists seven placeholders with no column list, so their order must match the
            // column order of M_ReportTemplates exactly. Adding or reordering a table column
            // breaks this statement.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_ReportTemplates");
            sb.Append(" VALUES(");
            sb.Append(" @ReportTemplateCode,");
            sb.Append(" @ReportTemplateName,");
            sb.Append(" @ReportTemplateType,");
            sb.Append(" @ReportTemplateData,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            var sqlParams = new
            {
                ReportTemplateCode = entity.ReportTemplateCode,
                ReportTemplateName = entity.ReportTemplateName,
                ReportTemplateType = entity.ReportTemplateType,
                ReportTemplateData = entity.ReportTemplateData,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // An existing key makes Execute throw a MySqlException; InsertOnDuplicateKeyUpdate is
            // the variant that accepts an existing row.
            return Connection.Execute(sb.ToString(), sqlParams);
        }

        /// <summary>
        /// 設定値を重複したら上書きする
        /// </summary>
        /// <param name="entity">帳票テンプレートマスタEntity</param>
        /// <returns>作用行数</returns>
        public int InsertOnDuplicateKeyUpdate(ReportTemplateDBEntity entity)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_ReportTemplates");
            sb.Append(" VALUES(");
            sb.Append(" @ReportTemplateCode,");
            sb.Append(" @ReportTemplateName,");
            sb.Append(" @ReportTemplateType,");
            sb.Append(" @ReportTemplateData,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp )");
            // On a key conflict, the existing row takes the new name, type, Enabled, user and
            // timestamp, but its ReportTemplateData is left untouched. Template data is written
            // here only when the row is new; UpdateTemplateData is the path that replaces it on an
            // existing row.
            sb.Append(" ON DUPLICATE KEY UPDATE");
            sb.Append(" ReportTemplateName = @ReportTemplateName,");
            sb.Append(" ReportTemplateType = @ReportTemplateType,");
            sb.Append(" Enabled = @Enabled,");
            sb.Append(" UpdateUserCode = @UpdateUserCode,");
            sb.Append(" UpdateTimestamp = @UpdateTimestamp");

            var sqlParams = new
            {
                ReportTemplateCode = entity.ReportTemplateCode,
                ReportTemplateName = entity.ReportTemplateName,
                ReportTemplateType = entity.ReportTemplateType,
                ReportTemplateData = entity.ReportTemplateData,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sb.ToString(), sqlParams);
        }

        /// <summary>
        /// 設定値を更新する
        /// </summary>
        /// <param name="entity">帳票テンプレートマスタEntity</param>
        /// <returns>作用行数</returns>
        public int UpdateTemplateData(ReportTemplateDBEntity entity)
        {
            // Replaces the stored template data of an existing row together with Enabled and the
            // audit columns, leaving name and type as they are.
            var sb = new StringBuilder();
            sb.Append("UPDATE M_ReportTemplates");
            sb.Append(" SET");
            sb.Append(" ReportTemplateData = @ReportTemplateData,");
            sb.Append(" Enabled = @Enabled,");
            sb.Append(" UpdateUserCode = @UpdateUserCode,");
            sb.Append(" UpdateTimestamp = @UpdateTimestamp");
            // There is no Enabled condition, so a disabled row can be updated and re-enabled
            // through @Enabled. An unknown code updates nothing and Execute returns 0.
            sb.Append(" WHERE ReportTemplateCode = @ReportTemplateCode");

            var sqlParams = new
            {
                ReportTemplateCode = entity.ReportTemplateCode,
                ReportTemplateData = entity.ReportTemplateData,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sb.ToString(), sqlParams);
        }

        /// <summary>
        /// 設定値を削除する
        /// </summary>
        /// <param name="reportTemplateCode">帳票テンプレートコード</param>
        /// <returns>作用行</returns>
        public int Delete(string reportTemplateCode)
        {
            // Physically removes the row whatever its Enabled value, and returns 0 when the code
            // does not exist.
            var sb = new StringBuilder();
            sb.Append("DELETE FROM M_ReportTemplates");
            sb.Append(" WHERE ReportTemplateCode = @ReportTemplateCode");

            var sqlParams = new
            {
                ReportTemplateCode = reportTemplateCode
            };

            return Connection.Execute(sb.ToString(), sqlParams);
        }

        #endregion パブリック関数
    }
}
