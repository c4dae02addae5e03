/*
 * Loads reports into one year/month/revision/category, one report per Excel file. It also offers
 * checks that a caller can run before Load. DuplicateCheckExcelCode lists report codes that appear
 * in more than one file. DuplicateCheck reads the stored reports of the target scope and lists
 * those that the files would overwrite. Each check returns an empty string when there is nothing
 * to report. Load upserts each report header and replaces its constitution rows, all in one
 * ModelHelper.Write call.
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
    /// 帳票読み込みのモデル（1ファイル1帳票）
    /// </summary>
    public class LoadReportModel : IDuplicateCheckableLoadModel
    {
        /// <summary>
        /// These fields hold the target scope. The checks and Load both use it.
        /// </summary>
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string categoryCode;
        /// <summary>
        /// The Excel objects are built once in the constructor, so the checks and Load see the same
        /// files.
        /// </summary>
        private readonly List<ReportExcel> excels;
        private readonly int userCode;

        public LoadReportModel(string year, string month, short revision, string categoryCode, List<string> paths, ReportExcelVersion excelVersion, int userCode)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.categoryCode = categoryCode;
            excels = paths.Select(path => new ReportExcel(path, excelVersion)).ToList();
            this.userCode = userCode;
        }

        /// <summary>
        /// Groups the files by report code and keeps the groups of more than one. For example,
        /// files with codes A, B and A give the message followed by the line "A". Codes B and C
        /// give an empty string.
        /// </summary>
        public string DuplicateCheckExcelCode()
        {
            var codes = excels.GroupBy(x => x.Report.ReportCode).Where(x => x.Count() > 1).Select(x => x.Key).ToList();
            return codes.Count == 0 ? string.Empty : "帳票コードがファイル間で重複しています。" + Environment.NewLine + string.Join(Environment.NewLine, codes);
        }

        /// <summary>
        /// Always returns an empty string. This model has no display-code check.
        /// </summary>
        public string DuplicateCheckExcelDisplayCode()
        {
            return string.Empty;
        }

        /// <summary>
        /// Registered codes come from a read of the same year/month/revision/category. A HashSet
        /// makes each lookup constant-time. Each file whose code is already stored adds a line of
        /// the form "code：name".
        /// </summary>
        public string DuplicateCheck()
        {
            var registered = new HashSet<string>(ModelHelper.Read(connection => new ReportDao(connection).Select(year, month, revision, categoryCode)).Select(x => x.ReportCode));
            var codes = excels.Where(x => registered.Contains(x.Report.ReportCode)).Select(x => $"{x.Report.ReportCode}：{x.Report.ReportName}").ToList();
            return codes.Count == 0 ? string.Empty : "登録済みの帳票を上書きします。よろしいですか？" + Environment.NewLine + string.Join(Environment.NewLine, codes);
        }

        public void Load()
        {
            // The same timestamp is shared by every report and constitution row in this load.
            var now = DateTime.Now;
            ModelHelper.Write((connection, transaction) =>
            {
                var reportDao = new ReportDao(connection);
                var constitutionDao = new ReportConstitutionDao(connection);
                foreach (var excel in excels)
                {
                    // The header is inserted, or updated when its key already exists. Reports in
                    // the scope that are absent from the files are left alone.
                    reportDao.InsertOnDuplicateKeyUpdate(new ReportDBEntity
                    {
                        ReportYear = year,
                        ReportMonth = month,
                        ReportRevision = revision,
                        ReportCategoryCode = categoryCode,
                        ReportCode = excel.Report.ReportCode,
                        ReportName = excel.Report.ReportName,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                    // Deletes only this report's constitution rows, so the inserts below become
                    // its whole constitution.
                    constitutionDao.Delete(year, month, revision, categoryCode, excel.Report.ReportCode);
                    // Each detail becomes one constitution row with the file's template code and
                    // sequence under this report.
                    foreach (var detail in excel.ReportDetails)
                    {
                        constitutionDao.Insert(new ReportConstitutionDBEntity
                        {
                            ReportYear = year,
                            ReportMonth = month,
                            ReportRevision = revision,
                            ReportCategoryCode = categoryCode,
                            ReportCode = excel.Report.ReportCode,
                            ReportTemplateCode = detail.ReportTemplateCode,
                            ConstitutionSequence = detail.ConstitutionSequence,
                            Enabled = true,
                            UpdateUserCode = userCode,
                            UpdateTimestamp = now,
                        });
                    }
                }
            });
        }
    }
}
