/*
 * Replaces the correction assignments of one construction package scope by converting an Excel
 * file to a CSV and bulk loading it. Load writes the CSV, clears the scope and loads the file
 * inside one ModelHelper.Write call, then removes the CSV.
 */
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 施工パッケージへの補正付与の読み込みモデル（ExcelをCSVにしてLOAD DATAで登録）
    /// </summary>
    public class LoadConstructionPackageToCorrectionModel
    {
        private readonly FilePathElement filePath;
        private readonly ConstructionPackageToCorrectionExcelVersion excelVersion;
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string ordererCategoryCode;
        private readonly string standardCategoryCode;

        /// <summary>
        /// The element wrappers are reduced to their Value here, so the model stores plain strings
        /// and a short revision.
        /// </summary>
        public LoadConstructionPackageToCorrectionModel(FilePathElement filePath, ConstructionPackageToCorrectionExcelVersion excelVersion, ConstructionPackageYearElement year, ConstructionPackageMonthElement month, ConstructionPackageRevisionElement revision, ConstructionPackageOrdererCategoryCodeElement ordererCategoryCode, ConstructionPackageStandardCategoryCodeElement standardCategoryCode)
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
            // The CSV must exist before the write, because LoadDataLocalInFile reads it by the
            // path in excel.CSVFilePath.
            var excel = new ConstructionPackageToCorrectionExcel(filePath, excelVersion);
            excel.ToCSV();
            try
            {
                ModelHelper.Write((connection, transaction) =>
                {
                    var dao = new LoadConstructionPackageToCorrectionDao(connection, transaction);
                    // The whole scope is deleted before loading, so rows absent from the file do
                    // not survive.
                    dao.Delete(year, month, revision, ordererCategoryCode, standardCategoryCode);
                    dao.LoadDataLocalInFile(excel.CSVFilePath.Value, year, month, revision, ordererCategoryCode, standardCategoryCode);
                });
            }
            finally
            {
                // Once ToCSV has returned, the CSV is removed whether the write succeeds or
                // throws.
                excel.DeleteCSVFile();
            }
        }
    }
}
