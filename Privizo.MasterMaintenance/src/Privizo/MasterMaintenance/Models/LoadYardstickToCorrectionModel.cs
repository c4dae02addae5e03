/*
 * Replaces the yardstick-to-correction rows of one year, month, revision, orderer category and
 * standard category with the contents of one Excel workbook. It writes the workbook to a CSV file
 * and bulk-loads that file with MariaDB's LOAD DATA LOCAL INFILE.
 */
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 歩掛への補正付与の読み込みモデル（ExcelをCSVにしてLOAD DATAで登録）
    /// </summary>
    public class LoadYardstickToCorrectionModel
    {
        private readonly FilePathElement filePath;
        private readonly YardstickToCorrectionExcelVersion excelVersion;
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string ordererCategoryCode;
        private readonly string standardCategoryCode;

        /// <summary>
        /// Each element is unwrapped to its Value here, so later calls pass plain strings and a
        /// short.
        /// </summary>
        public LoadYardstickToCorrectionModel(FilePathElement filePath, YardstickToCorrectionExcelVersion excelVersion, YardstickYearElement year, YardstickMonthElement month, YardstickRevisionElement revision, YardstickOrdererCategoryCodeElement ordererCategoryCode, YardstickStandardCategoryCodeElement standardCategoryCode)
        {
            this.filePath = filePath;
            this.excelVersion = excelVersion;
            this.year = year.Value;
            this.month = month.Value;
            this.revision = revision.Value;
            this.ordererCategoryCode = ordererCategoryCode.Value;
            this.standardCategoryCode = standardCategoryCode.Value;
        }

        public void Load()
        {
            var excel = new YardstickToCorrectionExcel(filePath, excelVersion);
            // The CSV must exist before the write. The try starts after this call, so the cleanup
            // below only covers failures from the database step.
            excel.ToCSV();
            try
            {
                ModelHelper.Write((connection, transaction) =>
                {
                    var dao = new LoadYardstickToCorrectionDao(connection, transaction);
                    // All rows under the five keys are deleted first, and then the CSV is loaded
                    // with those same keys. Both steps run in one Write callback, and the DAO also
                    // receives that callback's transaction.
                    dao.Delete(year, month, revision, ordererCategoryCode, standardCategoryCode);
                    dao.LoadDataLocalInFile(excel.CSVFilePath.Value, year, month, revision, ordererCategoryCode, standardCategoryCode);
                });
            }
            finally
            {
                // Removes the CSV whether the database step returned or threw.
                excel.DeleteCSVFile();
            }
        }
    }
}
