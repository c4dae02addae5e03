using System.Collections.Generic;
using System.IO;
using Privizo.MariaDB.Dao;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// ERA機械損料読み込みのモデル
    /// </summary>
    public class LoadERAMachineLossModel
    {
        /// <summary>
        /// 分類のExcel（最初のシート、見出し1行をCSVにして）と損料のテキストを指定の年月・地区に読み込みます（一つのトランザクション）。
        /// </summary>
        public void Load(string year, string month, short revision, string districtCode, string categoryPath, List<string> lossPaths, ERAMachineLossExcelVersion excelVersion, int userCode)
        {
            new ERAMachineLossExcel(categoryPath, excelVersion);
            var categoryCsv = ExcelHelper.ConvertToCSV(categoryPath, 1, 1);
            try
            {
                ModelHelper.Write((connection, transaction) =>
                {
                    var categoryDao = new LoadERAMachineLossCategoryDao(connection);
                    categoryDao.Delete(year, month, revision, districtCode);
                    categoryDao.LoadDataLocalInFile(year, month, revision, districtCode, categoryCsv, userCode);

                    var lossDao = new LoadERAMachineLossDao(connection);
                    lossDao.DeleteMachineLosses(year, month, revision, districtCode);
                    lossDao.DeleteMachineLossDetails(year, month, revision, districtCode);
                    foreach (var lossPath in lossPaths)
                    {
                        lossDao.LoadDataLocalInFile(year, month, revision, districtCode, lossPath, userCode);
                    }
                });
            }
            finally
            {
                File.Delete(categoryCsv);
            }
        }
    }
}
