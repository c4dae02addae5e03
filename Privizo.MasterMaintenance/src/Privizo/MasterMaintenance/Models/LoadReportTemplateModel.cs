/*
 * Reads report template rows from a workbook and registers them, with two checks that can run
 * first. DuplicateCheckExcelCode reports codes repeated inside the workbook, and DuplicateCheck
 * reports workbook codes that already exist in the database. Each check returns an empty string
 * when there is nothing to report. Load then upserts every workbook row by code. The workbook is
 * opened once in the constructor and shared by all members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;
using Privizo.MasterMaintenance.Models.DuplicateChecks;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 帳票テンプレート読み込みのモデル
    /// </summary>
    public class LoadReportTemplateModel : IDuplicateCheckableLoadModel
    {
        private readonly ReportTemplateExcel excel;
        private readonly int userCode;

        public LoadReportTemplateModel(string path, ReportTemplateExcelVersion excelVersion, int userCode)
        {
            excel = new ReportTemplateExcel(path, excelVersion);
            this.userCode = userCode;
        }

        /// <summary>
        /// Excel内で帳票テンプレートコードが重複していれば、そのコード
        /// </summary>
        public string DuplicateCheckExcelCode()
        {
            // Groups rows by code and keeps the codes seen more than once. For rows with codes A,
            // B and A, the message is the heading line followed by "A".
            var codes = excel.ReportTemplates.GroupBy(x => x.ReportTemplateCode).Where(x => x.Count() > 1).Select(x => x.Key).ToList();
            return codes.Count == 0 ? string.Empty : "帳票テンプレートコードがExcel内で重複しています。" + Environment.NewLine + string.Join(Environment.NewLine, codes);
        }

        /// <summary>
        /// Always empty, because this model has no display code to check.
        /// </summary>
        public string DuplicateCheckExcelDisplayCode()
        {
            return string.Empty;
        }

        /// <summary>
        /// 登録済みの帳票テンプレートを上書きするものがあれば、その一覧
        /// </summary>
        public string DuplicateCheck()
        {
            // Loads every registered code into a set, so each workbook row is tested with one
            // lookup instead of a scan.
            var registered = new HashSet<string>(ModelHelper.Read(connection => new ReportTemplateDao(connection).SelectAll()).Select(x => x.ReportTemplateCode));
            var codes = excel.ReportTemplates.Where(x => registered.Contains(x.ReportTemplateCode)).Select(x => $"{x.ReportTemplateCode}：{x.ReportTemplateName}").ToList();
            return codes.Count == 0 ? string.Empty : "登録済みの帳票テンプレートを上書きします。よろしいですか？" + Environment.NewLine + string.Join(Environment.NewLine, codes);
        }

        public void Load()
        {
            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new ReportTemplateDao(connection);
                foreach (var template in excel.ReportTemplates)
                {
                    // Inserts or updates by key, so registered rows are overwritten and new ones
                    // are added. Rows that are absent from the workbook are not deleted here.
                    dao.InsertOnDuplicateKeyUpdate(new ReportTemplateDBEntity
                    {
                        ReportTemplateCode = template.ReportTemplateCode,
                        ReportTemplateName = template.ReportTemplateName,
                        ReportTemplateType = template.ReportTemplateType,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = DateTime.Now,
                    });
                }
            });
        }
    }
}
