/*
 * Registers individual memo-type basic unit prices, one per Excel file, under a year, month,
 * revision and category. The constructor opens every file up front. The three duplicate-check
 * methods pass the files' codes to BasicUnitPriceDuplicateChecks, so a caller can run them before
 * Load. Load upserts one header row and one detail row per file and deletes nothing, so prices of
 * the category whose codes are not among the files stay as they are.
 */
using System;
using System.Linq;
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels.BasicUnitPriceMemo;
using Privizo.MasterMaintenance.Models.DuplicateChecks;
using Privizo.Types;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 個別基礎単価（メモ）読み込みのモデル（1ファイル1基礎単価）
    /// </summary>
    public class LoadBasicUnitPriceMemoModel : IDuplicateCheckableLoadModel
    {
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string categoryCode;
        /// <summary>
        /// One workbook per path, in the order of the paths array; an empty array makes Load write
        /// nothing.
        /// </summary>
        private readonly BasicUnitPriceMemoExcel[] excels;
        private readonly int userCode;

        public LoadBasicUnitPriceMemoModel(string year, string month, short revision, string categoryCode, string[] paths, BasicUnitPriceMemoExcelVersion excelVersion, int userCode)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.categoryCode = categoryCode;
            excels = paths.Select(path => new BasicUnitPriceMemoExcel(new FilePathElement(path), excelVersion)).ToArray();
            this.userCode = userCode;
        }

        /// <summary>
        /// Passes only the files' codes, without the year, month, revision and category that the
        /// other two checks receive.
        /// </summary>
        public string DuplicateCheckExcelCode() => BasicUnitPriceDuplicateChecks.Codes(excels.Select(x => x.Code));

        public string DuplicateCheckExcelDisplayCode() =>
            BasicUnitPriceDuplicateChecks.DisplayCodes(year, month, revision, categoryCode, excels.Select(x => (x.Code, x.DisplayCode)));

        public string DuplicateCheck() => BasicUnitPriceDuplicateChecks.Registered(year, month, revision, categoryCode, excels.Select(x => x.Code));

        public void Load()
        {
            // Read once, so every row written by this load carries the same timestamp.
            var now = DateTime.Now;
            ModelHelper.Write((connection, transaction) =>
            {
                foreach (var excel in excels)
                {
                    var information = excel.BasicInformation;
                    // Upserted rather than inserted, because nothing stored for this code is
                    // deleted beforehand.
                    new BasicUnitPriceDao(connection).InsertOnDuplicateKeyUpdate(new BasicUnitPriceDBEntity
                    {
                        BasicUnitPriceYear = year, BasicUnitPriceMonth = month, BasicUnitPriceRevision = revision, BasicUnitPriceCategoryCode = categoryCode,
                        BasicUnitPriceCode = excel.Code,
                        BasicUnitPriceDisplayCode = excel.DisplayCode,
                        BasicUnitPriceName = information.BasicUnitPriceName.Value,
                        BasicUnitPriceNameKana = information.BasicUnitPriceNameKana.Value,
                        BasicUnitPriceNameAlias = information.BasicUnitPriceNameAlias.Value,
                        BasicUnitPriceStandardName = information.BasicUnitPriceStandardName.Value,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                    // Memo prices get a single detail row with sequence 1. The Memo type is fixed
                    // here rather than read from the file, and no unit price is set.
                    new BasicUnitPriceDetailDao(connection).InsertOnDuplicateKeyUpdate(new BasicUnitPriceDetailDBEntity
                    {
                        BasicUnitPriceYear = year, BasicUnitPriceMonth = month, BasicUnitPriceRevision = revision, BasicUnitPriceCategoryCode = categoryCode,
                        BasicUnitPriceCode = excel.Code,
                        BasicUnitPriceSequence = 1,
                        BasicUnitPriceType = (short)BasicUnitPriceType.Memo,
                        Unit = information.Unit.Value,
                        UpdateDate = information.UpdateDate.Value,
                        Remarks = information.Remarks.Value,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                }
            });
        }
    }
}
