/*
 * Replaces the yardstick-to-expense-kind-aggregate rows of one year, month, revision, orderer
 * category and standard category with one Excel workbook. It converts the workbook to CSV and
 * bulk-loads it through MariaDB's LOAD DATA LOCAL INFILE.
 */
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 歩掛への経費区分集計付与の読み込みモデル（ExcelをCSVにしてLOAD DATAで登録）
    /// </summary>
    public class LoadYardstickToExpenseKindAggregateModel
    {
        private readonly FilePathElement filePath;
        private readonly YardstickToExpenseKindAggregateExcelVersion excelVersion;
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string ordererCategoryCode;
        private readonly string standardCategoryCode;

        /// <summary>
        /// Stores each element's Value, so the keys passed to the DAO are plain strings and a
        /// short.
        /// </summary>
        public LoadYardstickToExpenseKindAggregateModel(FilePathElement filePath, YardstickToExpenseKindAggregateExcelVersion excelVersion, YardstickYearElement year, YardstickMonthElement month, YardstickRevisionElement revision, YardstickOrdererCategoryCodeElement ordererCategoryCode, YardstickStandardCategoryCodeElement standardCategoryCode)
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
            var excel = new YardstickToExpenseKindAggregateExcel(filePath, excelVersion);
            // Conversion runs before the try, so the finally below only guards the database step
            // that reads the CSV.
            excel.ToCSV();
            try
            {
                ModelHelper.Write((connection, transaction) =>
                {
                    var dao = new LoadYardstickToExpenseKindAggregateDao(connection, transaction);
                    // The delete clears every row under the five keys rather than per code, and
                    // then the load inserts the CSV rows with the same keys. Both run in one Write
                    // callback whose transaction the DAO is given.
                    dao.Delete(year, month, revision, ordererCategoryCode, standardCategoryCode);
                    dao.LoadDataLocalInFile(excel.CSVFilePath.Value, year, month, revision, ordererCategoryCode, standardCategoryCode);
                });
            }
            finally
            {
                // Deletes the CSV whether the load succeeded or threw.
                excel.DeleteCSVFile();
            }
        }
    }
}
