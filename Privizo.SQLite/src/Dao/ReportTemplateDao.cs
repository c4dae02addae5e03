/*
 * Reads report templates from M_ReportTemplates, either every template linked to a report code
 * through M_ReportConstitutions or one template by its own code, and bulk-inserts templates
 * asynchronously. Each method builds its SQL with a StringBuilder and runs it through Dapper on
 * the inherited Connection, binding named parameters from an anonymous object or from the entities
 * themselves. Only the insert passes the inherited Transaction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    /// <summary>帳票テンプレート Data Access Object</summary>
    public class ReportTemplateDao : BaseDao
    {
        #region constructor

        /// <summary>コンストラクタ</summary>
        /// <param name="connection"></param>
        public ReportTemplateDao(SQLiteConnection connection) : base(connection)
        {

        }

        /// <summary>コンストラクタ</summary>
        /// <param name="connection"></param>
        /// <param name="transaction"></param>
        public ReportTemplateDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {

        }
        #endregion constructor

        /// <summary>ReportCodeをもとに、帳票テンプレートを取得する</summary>
        /// <param name="reportCode"></param>
        public IEnumerable<ReportTemplateDBEntity> SelectFromReportCode(string reportCode)
        {
            // The inner join keeps only templates that M_ReportConstitutions links to the report
            // code, so an unlinked template is never returned and a code with no links yields an
            // empty sequence rather than null.
            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MRTMP.ReportTemplateCode AS ReportTemplateCode,");
            builder.Append(" MRTMP.ReportTemplateName AS ReportTemplateName,");
            builder.Append(" MRTMP.ReportTemplateType AS ReportTemplateType,");
            builder.Append(" MRTMP.ReportTemplateData AS ReportTemplateData");
            builder.Append(" FROM M_ReportTemplates MRTMP");
            builder.Append(" INNER JOIN M_ReportConstitutions MRPTC");
            builder.Append(" ON MRTMP.ReportTemplateCode = MRPTC.ReportTemplateCode");
            builder.Append(" WHERE MRPTC.ReportCode = @ReportCode");

            return Connection.Query<ReportTemplateDBEntity>
            (
                builder.ToString(),
                new { ReportCode = reportCode }
            );
        }

        /// <summary>ReportTemplateCodeをもとに、帳票テンプレートを取得する</summary>
        /// <param name="reportTemplateCode"></param>
        public ReportTemplateDBEntity Select(string reportTemplateCode)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MRTMP.ReportTemplateCode AS ReportTemplateCode,");
            builder.Append(" MRTMP.ReportTemplateName AS ReportTemplateName,");
            builder.Append(" MRTMP.ReportTemplateType AS ReportTemplateType,");
            builder.Append(" MRTMP.ReportTemplateData AS ReportTemplateData");
            builder.Append(" FROM M_ReportTemplates MRTMP");
            builder.Append(" WHERE MRTMP.ReportTemplateCode = @ReportTemplateCode");

            // Dapper buffers query results by default, so the Count and First below read the same
            // list instead of running the SQL twice.
            var result = Connection.Query<ReportTemplateDBEntity>
            (
                builder.ToString(),
                new { ReportTemplateCode = reportTemplateCode }
            );

            // Null comes back both when no template has the code and when the code matches more
            // than one row: two matches give Count 2 and therefore null, not the first row.
            return result.Count() != 1 ? null : result.First();
        }

        /// <summary>データをデータベースに登録する</summary>
        /// <param name="entities"></param>
        public Task<int> Insert(IList<ReportTemplateDBEntity> entities, CancellationToken cancellationToken)
        {

            // The INSERT names no columns, so the four parameters must stay in the column order of
            // M_ReportTemplates.
            StringBuilder builder = new StringBuilder();
            builder.Append("INSERT INTO M_ReportTemplates");
            builder.Append(" VALUES(");
            builder.Append(" @ReportTemplateCode,");
            builder.Append(" @ReportTemplateName,");
            builder.Append(" @ReportTemplateType,");
            builder.Append(" @ReportTemplateData)");

            // The task is returned without being awaited, so the insert may still be running when
            // this method returns, and any failure shows only when the caller awaits it.
            return this.Connection.ExecuteAsync(builder.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
