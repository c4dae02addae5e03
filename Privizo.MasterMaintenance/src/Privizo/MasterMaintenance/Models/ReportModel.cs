/*
 * Manages report versions (year, month, revision) and reads the report master one level at a time.
 * Each level adds one key to the previous level's keys: the version gives categories, a category
 * code gives reports, and a report code gives constitutions. Unlike the registration models,
 * writes here let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 帳票のモデル
    /// </summary>
    public class ReportModel
    {
        public List<ReportYearsDBEntity> GetReportYears()
        {
            return ModelHelper.Read(connection => new ReportYearsDao(connection).Select());
        }

        public short GetReportYearsMaxRevision(string year, string month)
        {
            return ModelHelper.Read(connection => new ReportYearsDao(connection).SelectMaxRevision(year, month));
        }

        /// <summary>
        /// Inserts the entity as given. This method does not set its revision, enabled flag or
        /// stamps.
        /// </summary>
        public void EntryReportYears(ReportYearsDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ReportYearsDao(connection).Insert(entity);
            });
        }

        /// <summary>
        /// Removes only the ReportYearsDao row. Categories, reports and constitutions stored under
        /// this version are not deleted here.
        /// </summary>
        public void DeleteReportYears(string year, string month, short revision)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ReportYearsDao(connection).Delete(year, month, revision);
            });
        }

        public List<ReportCategoryDBEntity> GetReportCategories(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new ReportCategoryDao(connection).Select(year, month, revision));
        }

        public List<ReportDBEntity> GetReports(string year, string month, short revision, string categoryCode)
        {
            return ModelHelper.Read(connection => new ReportDao(connection).Select(year, month, revision, categoryCode));
        }

        /// <summary>
        /// Needs all five keys: the version, the category code and the report code.
        /// </summary>
        public List<ReportConstitutionDBEntity> GetReportConstitutions(string year, string month, short revision, string categoryCode, string reportCode)
        {
            return ModelHelper.Read(connection => new ReportConstitutionDao(connection).Select(year, month, revision, categoryCode, reportCode));
        }
    }
}
