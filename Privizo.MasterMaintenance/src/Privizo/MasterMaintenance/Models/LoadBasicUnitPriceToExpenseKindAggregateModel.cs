/*
 * Replaces the expense kind aggregate rows for one basic unit price period and category with an
 * Excel workbook's contents. The workbook is converted to a temporary CSV. Then, in one
 * ModelHelper.Write callback, the existing rows for the stored year, month, revision and category
 * code are deleted and the CSV is bulk-loaded. The finally block removes the CSV once the write
 * has finished or failed.
 */
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 基礎単価への経費区分集計付与の読み込みモデル（ExcelをCSVにしてLOAD DATAで登録）
    /// </summary>
    public class LoadBasicUnitPriceToExpenseKindAggregateModel
    {
        private readonly FilePathElement filePath;
        private readonly BasicUnitPriceToExpenseKindAggregateExcelVersion excelVersion;
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string categoryCode;

        public LoadBasicUnitPriceToExpenseKindAggregateModel(FilePathElement filePath, BasicUnitPriceToExpenseKindAggregateExcelVersion excelVersion, BasicUnitPriceYearElement year, BasicUnitPriceMonthElement month, BasicUnitPriceRevisionElement revision, BasicUnitPriceCategoryCodeElement categoryCode)
        {
            this.filePath = filePath;
            this.excelVersion = excelVersion;
            // The constructor keeps only the raw values of the element wrappers, and Load reads
            // nothing else.
            this.year = year.Value;
            this.month = month.Value;
            this.revision = revision.Value;
            this.categoryCode = categoryCode.Value;
        }

        public void Load()
        {
            var excel = new BasicUnitPriceToExpenseKindAggregateExcel(filePath, excelVersion);
            // Because ToCSV sits outside the try, a failed conversion skips the CSV cleanup below.
            excel.ToCSV();
            try
            {
                ModelHelper.Write((connection, transaction) =>
                {
                    var dao = new LoadBasicUnitPriceToExpenseKindAggregateDao(connection, transaction);
                    // The delete is scoped to the same four values the load receives, so a
                    // repeated load of one period replaces its rows instead of duplicating them.
                    dao.Delete(year, month, revision, categoryCode);
                    dao.LoadDataLocalInFile(excel.CSVFilePath.Value, year, month, revision, categoryCode);
                });
            }
            finally
            {
                excel.DeleteCSVFile();
            }
        }
    }
}
