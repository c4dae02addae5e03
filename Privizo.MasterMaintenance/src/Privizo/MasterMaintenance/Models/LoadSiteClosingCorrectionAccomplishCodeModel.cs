/*
 * Replaces the accomplishment code master with the codes listed in a workbook. The workbook is
 * opened in the constructor. The load deletes the existing rows without any key and then inserts
 * one enabled row per code.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 現場閉所補正達成種別コード読み込みのモデル
    /// </summary>
    public class LoadSiteClosingCorrectionAccomplishCodeModel
    {
        private readonly SiteClosingCorrectionAccomplishCodeExcel excel;
        private readonly int userCode;

        public LoadSiteClosingCorrectionAccomplishCodeModel(string path, SiteClosingCorrectionAccomplishCodeExcelVersion excelVersion, int userCode)
        {
            excel = new SiteClosingCorrectionAccomplishCodeExcel(path, excelVersion);
            this.userCode = userCode;
        }

        public void LoadSiteClosingCorrectionAccomplishCodes()
        {
            // Taken once so that every inserted row gets the same timestamp.
            var now = DateTime.Now;
            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new SiteClosingCorrectionAccomplishCodeDao(connection);
                // Called without a key, so the delete is not limited to the codes present in the
                // workbook.
                dao.Delete();
                foreach (var code in excel.SiteClosingCorrectionAccomplishCodes)
                {
                    dao.Insert(new SiteClosingCorrectionAccomplishCodeDBEntity
                    {
                        AccomplishCode = code.AccomplishCode,
                        AccomplishName = code.AccomplishName,
                        Remarks = code.Remarks,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                }
            });
        }
    }
}
