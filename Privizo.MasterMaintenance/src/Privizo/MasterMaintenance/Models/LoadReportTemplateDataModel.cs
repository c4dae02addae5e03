/*
 * Stores the text of a layout file as the layout data of one existing report template row, and
 * records who updated it and when. The path and user are fixed at construction, and the file is
 * read only when Update runs.
 */
using System;
using System.IO;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 帳票テンプレートのレイアウト（.rdlx）を登録するモデル
    /// </summary>
    public class LoadReportTemplateDataModel
    {
        private readonly string path;
        private readonly int userCode;

        public LoadReportTemplateDataModel(string path, int userCode)
        {
            this.path = path;
            this.userCode = userCode;
        }

        /// <summary>
        /// 指定の帳票テンプレートにレイアウトファイルの内容を保存します。
        /// </summary>
        public void Update(string reportTemplateCode)
        {
            // The file is read before the write callback, so a missing or unreadable file throws
            // before any database work starts.
            var data = File.ReadAllText(path);
            ModelHelper.Write((connection, transaction) => new ReportTemplateDao(connection).UpdateTemplateData(new ReportTemplateDBEntity
            {
                ReportTemplateCode = reportTemplateCode,
                ReportTemplateData = data,
                Enabled = true,
                UpdateUserCode = userCode,
                UpdateTimestamp = DateTime.Now,
            }));
        }
    }
}
