/*
 * Checks the import of the user's own basic unit prices from an xlsx workbook or a CSV file. Each
 * data row becomes a price whose category name is looked up in the estimate's aggregate master and
 * in the user's own categories. Rows that fail a check come back as (line, message) errors
 * instead. Prepare must run first in each test, since it rebuilds the test folder, the user
 * category store and the opened estimate that the loader reads from.
 */
using NPOI.XSSF.UserModel;
using Privizo.Core.Entities.Master.BasicUnitPriceAggregates;
using Privizo.Core.Managers;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Tests;
using Privizo.Types;
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Privizo.Core.Tests
{
    /// <summary>
    /// In xUnit, tests of one collection run one at a time, which these tests need because Prepare
    /// resets shared files and state.
    /// </summary>
    [Collection("CoreContext")]
    public class OriginalDataCaptureTests
    {
        /// <summary>
        /// Column order of every file built below; the price sits at index 4 and the category name
        /// at index 5.
        /// </summary>
        private static readonly string[] Header = { "コード", "名称", "規格", "単位", "金額", "基礎単価分類", "備考" };

        /// <summary>
        /// An estimate whose master offers the aggregate category 材料 (A01) to the user's own
        /// prices, and a user store that adds the category 独自資材 (U01).
        /// </summary>
        private static void Prepare()
        {
            // Relative paths such as SQLiteTestData then resolve against the test binaries'
            // folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // Pooled connections can keep database files open, which would make the delete below
            // fail.
            SQLiteConnection.ClearAllPools();
            if (Directory.Exists("SQLiteTestData"))
            {
                Directory.Delete("SQLiteTestData", true);
            }
            Directory.CreateDirectory(SQLiteConfiguration.InitialDirectory);
            Directory.CreateDirectory(SQLiteConfiguration.InitialUserDirectory);
            using (var categories = new OriginalBasicUnitPriceCategoryDBLibrary())
            {
                categories.InitializeTable();
                // U01 exists only in the user store, so a row naming it can be resolved only
                // through that store.
                categories.RegistOriginal(new[]
                {
                    new BasicUnitPriceAggregateDBEntity { BasicUnitPriceAggregateCategoryCode = "U01", BasicUnitPriceAggregateCategoryName = "独自資材", BasicUnitPriceType = BasicUnitPriceType.Material, DisplayOrder = 1 },
                });
            }

            var construction = ConstructionFixture.NewConstruction();
            var aggregates = construction.DynamicMasterData.BasicUnitPriceAggregateMasterData;
            aggregates.SourceBasicUnitPriceAggregates = new[] { new BasicUnitPriceAggregateItemEntity("A01", "材料", BasicUnitPriceType.Material, 1) };
            // Offers A01 to the user's own prices; the CSV test shows it also becomes the category
            // of rows that name none.
            aggregates.SourceOriginalBasicUnitPricesToAggregates = new[] { new OriginalBasicUnitPriceAggregateItemEntity("A01", true, 1) };
            ConstructionFixture.Open(construction);
        }

        [SQLiteFact]
        public void OwnBasicUnitPricesAreImportedFromAWorkbook()
        {
            Prepare();
            var path = Path.GetFullPath("SQLiteTestData/own.xlsx");
            using (var workbook = new XSSFWorkbook())
            {
                var sheet = workbook.CreateSheet("基礎単価");
                var rows = new[]
                {
                    Header,
                    new[] { "M-1", "砕石", "RC-40", "m3", "3500", "材料", "" },
                    new[] { "M-2", "型枠", "", "m2", "1200", "独自資材", "合板" },
                };
                for (var r = 0; r < rows.Length; r++)
                {
                    var row = sheet.CreateRow(r);
                    for (var c = 0; c < rows[r].Length; c++)
                    {
                        // Data rows get the price as a numeric cell, as a spreadsheet holds a
                        // typed number; every other cell, the header included, is text.
                        if (r > 0 && c == 4) { row.CreateCell(c).SetCellValue(double.Parse(rows[r][c])); }
                        else { row.CreateCell(c).SetCellValue(rows[r][c]); }
                    }
                }
                using (var file = File.Create(path)) { workbook.Write(file); }
            }

            // 10 is the display order of the first imported price, and later ones follow in row
            // order.
            var (prices, errors) = new OriginalDataCaptureManager().LoadOriginalBasicUnitPriceFile(path, 10).Result;

            Assert.Empty(errors);
            Assert.Equal(new[] { "砕石", "型枠" }, prices.Select(x => x.BasicUnitPriceName).ToArray());
            Assert.Equal(new[] { 3500m, 1200m }, prices.Select(x => x.UnitPrice).ToArray());
            // 材料 resolves through the estimate's aggregate master, and 独自資材 through the user
            // store.
            Assert.Equal(new[] { "A01", "U01" }, prices.Select(x => x.BasicUnitPriceAggregateCategoryCode).ToArray());
            Assert.Equal(new[] { 10L, 11L }, prices.Select(x => x.DisplayOrder).ToArray());
        }

        [SQLiteFact]
        public void APriceGivenByAFormulaIsImportedAsItsValue()
        {
            Prepare();
            var path = Path.GetFullPath("SQLiteTestData/formula.xlsx");
            using (var workbook = new XSSFWorkbook())
            {
                var sheet = workbook.CreateSheet("基礎単価");
                var header = sheet.CreateRow(0);
                for (var c = 0; c < Header.Length; c++) { header.CreateCell(c).SetCellValue(Header[c]); }
                var row = sheet.CreateRow(1);
                // The 規格 and 備考 cells are left out entirely, so the loader must take missing cells
                // as empty.
                foreach (var (c, value) in new[] { (0, "M-1"), (1, "砕石"), (3, "m3"), (5, "材料") }) { row.CreateCell(c).SetCellValue(value); }
                row.CreateCell(4).SetCellFormula("1000+2500");
                // Saved with the formula's value, as the spreadsheet program saves it.
                workbook.GetCreationHelper().CreateFormulaEvaluator().EvaluateAll();
                using (var file = File.Create(path)) { workbook.Write(file); }
            }

            // Here the display order starts at 0.
            var (prices, errors) = new OriginalDataCaptureManager().LoadOriginalBasicUnitPriceFile(path, 0).Result;

            Assert.Empty(errors);
            Assert.Equal(3500m, Assert.Single(prices).UnitPrice);
        }

        [SQLiteFact]
        public void OwnBasicUnitPricesAreImportedFromACsvAndAMissingUnitIsReported()
        {
            Prepare();
            var path = Path.GetFullPath("SQLiteTestData/own.csv");
            var lines = new[]
            {
                string.Join(",", Header),
                "M-1,砕石,RC-40,m3,3500,材料,",
                "M-3,鉄筋,D13,,98000,,",
                "M-4,生コン,18-8-40,m3,15000,,",
            };
            // Written as Shift_JIS with CRLF line ends, including one after the last row.
            File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n", Encoding.GetEncoding("Shift_JIS"));

            var (prices, errors) = new OriginalDataCaptureManager().LoadOriginalBasicUnitPriceFile(path, 0).Result;

            // The header is read, the row without a unit is refused with its line number, and a
            // row without a category takes the default one.
            Assert.Equal(new[] { "砕石", "生コン" }, prices.Select(x => x.BasicUnitPriceName).ToArray());
            // M-4 has an empty category and gets A01, the same as M-1, which names 材料.
            Assert.Equal(new[] { "A01", "A01" }, prices.Select(x => x.BasicUnitPriceAggregateCategoryCode).ToArray());
            Assert.Equal(new[] { (3, " <単位> を入力してください。") }, errors.ToArray());
        }

        [SQLiteFact]
        public void AnEmptyFileIsReportedAsEmpty()
        {
            Prepare();
            var path = Path.GetFullPath("SQLiteTestData/empty.csv");
            File.WriteAllBytes(path, new byte[0]);

            var (prices, errors) = new OriginalDataCaptureManager().LoadOriginalBasicUnitPriceFile(path, 0).Result;

            Assert.Empty(prices);
            Assert.Equal(new[] { (0, " 指定したファイルにデータがありません。") }, errors.ToArray());
        }
    }
}
