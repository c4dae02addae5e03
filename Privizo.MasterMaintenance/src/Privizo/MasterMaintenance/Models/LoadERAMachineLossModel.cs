/*
 * Loads ERA machine loss categories and losses for one district scope. All loss workbooks are
 * checked and converted to temporary CSVs before the database is touched. Then categories, losses
 * and loss details are cleared and refilled inside ModelHelper.Write, and the finally block
 * deletes every CSV that was made.
 */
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
        /// 分類のテキスト（Shift_JIS、CRLF）と、損料のExcel（バージョンを確かめ、最初のシートを見出し1行を除いてCSVにして）を
        /// 指定の年月・地区に読み込みます（一つのトランザクション）。
        /// </summary>
        public void Load(string year, string month, short revision, string districtCode, string categoryPath, List<string> lossPaths, ERAMachineLossExcelVersion excelVersion, int userCode)
        {
            var lossCsvs = new List<string>();
            try
            {
                foreach (var lossPath in lossPaths)
                {
                    // The object is discarded and only its construction runs. An exception from it
                    // stops the load before any write, and finally removes the CSVs already made
                    // for earlier files.
                    new ERAMachineLossExcel(lossPath, excelVersion);
                    lossCsvs.Add(ExcelHelper.ConvertToCSV(lossPath, 1, 1));
                }

                ModelHelper.Write((connection, transaction) =>
                {
                    var categoryDao = new LoadERAMachineLossCategoryDao(connection);
                    categoryDao.Delete(year, month, revision, districtCode);
                    categoryDao.LoadDataLocalInFile(year, month, revision, districtCode, categoryPath, userCode);

                    var lossDao = new LoadERAMachineLossDao(connection);
                    // Both the loss rows and their detail rows are cleared before the loop, so the
                    // CSVs accumulate into one emptied scope.
                    lossDao.DeleteMachineLosses(year, month, revision, districtCode);
                    lossDao.DeleteMachineLossDetails(year, month, revision, districtCode);
                    foreach (var lossCsv in lossCsvs)
                    {
                        lossDao.LoadDataLocalInFile(year, month, revision, districtCode, lossCsv, userCode);
                    }
                });
            }
            finally
            {
                lossCsvs.ForEach(File.Delete);
            }
        }
    }
}
