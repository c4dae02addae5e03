/*
 * Scopes one bulk load by correction year, month and revision only, with no category codes, so
 * Delete and LoadDataLocalInFile take three key values. Load converts the file first, clears and
 * loads inside ModelHelper.Write, and deletes the CSV afterward.
 */
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 内訳への補正付与の読み込みモデル（ExcelをCSVにしてLOAD DATAで登録）
    /// </summary>
    public class LoadDetailToCorrectionModel
    {
        private readonly FilePathElement filePath;
        private readonly DetailToCorrectionExcelVersion excelVersion;
        private readonly string year;
        private readonly string month;
        private readonly short revision;

        /// <summary>
        /// The correction element types are unwrapped to plain values once, here.
        /// </summary>
        public LoadDetailToCorrectionModel(FilePathElement filePath, DetailToCorrectionExcelVersion excelVersion, CorrectionYearElement year, CorrectionMonthElement month, CorrectionRevisionElement revision)
        {
            this.filePath = filePath;
            this.excelVersion = excelVersion;
            this.year = year.Value;
            this.month = month.Value;
            this.revision = revision.Value;
        }

        public void Load()
        {
            var excel = new DetailToCorrectionExcel(filePath, excelVersion);
            excel.ToCSV();
            try
            {
                ModelHelper.Write((connection, transaction) =>
                {
                    var dao = new LoadDetailToCorrectionDao(connection, transaction);
                    // Deletes the full revision before the load, so the file becomes the complete
                    // set of rows for it.
                    dao.Delete(year, month, revision);
                    dao.LoadDataLocalInFile(excel.CSVFilePath.Value, year, month, revision);
                });
            }
            finally
            {
                // Runs even when the delete or the load throws.
                excel.DeleteCSVFile();
            }
        }
    }
}
