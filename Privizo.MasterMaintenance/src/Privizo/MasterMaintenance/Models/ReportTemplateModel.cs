/*
 * Lists report templates through ReportTemplateDao.SelectAllOtherThanTemplateData and deletes a
 * template by its code. Each operation opens its own ModelHelper read or write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 帳票テンプレートのモデル
    /// </summary>
    public class ReportTemplateModel
    {
        public List<ReportTemplateDBEntity> SelectAllOtherThanTemplateData()
        {
            // The DAO method's name suggests that the template data column is left out.
            return ModelHelper.Read(connection => new ReportTemplateDao(connection).SelectAllOtherThanTemplateData());
        }

        public void DeleteReportTemplate(string reportTemplateCode)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ReportTemplateDao(connection).Delete(reportTemplateCode);
            });
        }
    }
}
