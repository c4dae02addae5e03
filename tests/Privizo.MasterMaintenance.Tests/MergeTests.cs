/*
 * The tests write Shift_JIS CSV files and an xlsx workbook to the temp folder and pass them to the
 * load models for CRI and ERA prices and for ERA machine losses. Every load uses year 2097, month
 * 04, revision 1 and user 951. Each test then runs the matching merge model and reads the results
 * back through BasicUnitPriceModel or direct SQL. The loads must run before the merges, which read
 * them under the codes "13" and "E13".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Privizo.MasterMaintenance.Excels.Tests;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Xunit;

namespace Privizo.MasterMaintenance.Tests
{
    /// <summary>CRI and ERA price files loaded by their pages' models, then merged into basic unit prices.</summary>
    [Collection("MariaDB")]
    public class MergeTests
    {
        /// <summary>
        /// The SQL checks at the end filter on the literal '2097', so they must match this value.
        /// </summary>
        private const string Year = "2097";
        private const string Month = "04";
        private const short Revision = 1;

        private static string Csv(string name, params string[][] rows)
        {
            var path = Path.Combine(Path.GetTempPath(), "privizo-mm-" + name + ".csv");
            // Each field is put between double quotes as it stands and each row ends in CRLF; a
            // fixed name per call means a rerun overwrites the file.
            File.WriteAllBytes(path, Encoding.GetEncoding("shift_jis").GetBytes(string.Concat(rows.Select(r => string.Join(",", r.Select(f => "\"" + f + "\"")) + "\r\n"))));
            return path;
        }

        [Fact]
        public void CriAndEraPricesLoadedByTheirPagesMergeIntoOneCategory()
        {
            // The three level CSVs nest their codes, 01, 0102 and 010203, and the price code
            // 0102030001 starts with 010203, so the price sits under "コンクリート".
            new LoadCRIBasicUnitPriceModel().Load(Year, Month, Revision, "13", Book.Write("CRIUnitExcel"), Book.Write("CRICityExcel"),
                Csv("cri1", new[] { "01", "土木", "" }), Csv("cri2", new[] { "0102", "土工", "" }), Csv("cri3", new[] { "010203", "コンクリート", "コン", "" }),
                new List<string>
                {
                    Csv("cri-prices",
                        new[] { "分類", "品名", "規格", "", "", "", "", "", "", "", "", "", "" },
                        new[] { "0102030001", "生コンクリート", "18-8-25", "1", "1", "1", "01", "13101", "1", "1500000", "123", "0", "" }),
                },
                new CRIUnitExcelVersion(), new CRICityExcelVersion(), 951, DateTime.Now);
            // Both price rows end with the path 1, S, 100, 1000, 10001, the third category row, so
            // both items fall under "異形棒鋼".
            new LoadERABasicUnitPriceModel().Load(Year, Month, Revision, "E13",
                Csv("era-categories",
                    new[] { "1", "S", "100", "", "", "建築資材", "" },
                    new[] { "2", "S", "100", "1000", "", "鋼材", "" },
                    new[] { "3", "S", "100", "1000", "10001", "異形棒鋼", "" }),
                new List<string>
                {
                    Csv("era-prices",
                        new[] { "東京", "202404", "M00000000001", "異形棒鋼", "D13", "t", "98000", "", "10", "東京", "01", "13101", "01", "01", "1", "S", "100", "1000", "10001", "" },
                        new[] { "東京", "202404", "M00000000002", "生コン", "18-8-25", "m3", "15000", "", "11", "東京", "02", "13101", "01", "01", "1", "S", "100", "1000", "10001", "" }),
                },
                951, DateTime.Now);
            // Field 4 holds a CRI code and field 7 an ERA item code: B001 links 0102030001 to
            // M00000000002, and B002 has only the ERA item M00000000001.
            var matching = Csv("match",
                new[] { "B001", "生コンクリート", "18-8-25", "0102030001", "", "", "M00000000002", "", "" },
                new[] { "B002", "異形棒鋼", "D13", "", "", "", "M00000000001", "", "" });

            // The merged prices go under "MRG", the category the checks below read; "13" and "E13"
            // name the two loads above.
            new MergeCRIAndERABasicUnitPriceModel().Merge(Year, Month, Revision, matching, 1,
                "MRG", Year, Month, Revision, "13", "MRG", Year, Month, Revision, "E13", "S", new DateTime(2024, 4, 1), 951);

            // Sorting removes any dependence on return order; B002 appears even though it has no
            // CRI code.
            Assert.Equal(new[] { "B001", "B002" },
                new BasicUnitPriceModel().GetBasicUnitPrices(Year, Month, Revision, "MRG").Select(x => x.BasicUnitPriceCode).OrderBy(x => x));
            // "コンクリート" comes only from the cri3 file, so this checks that the CRI category names
            // carry into the merged hierarchy.
            Assert.Contains(new BasicUnitPriceModel().GetBasicUnitPriceHierarchies(Year, Month, Revision, "MRG"), x => x.CategoryName == "コンクリート");
        }

        /// <summary>
        /// Columns 2 to 5 hold the category path 01, 02, 03, 1 from the categories CSV. Column 1
        /// holds the machine code, 12 the sequence, 13 the row name and 30 the running loss.
        /// </summary>
        private static string[] MachineLossRow(string machineCode, string sequence, string rowName, string runningLoss)
        {
            var row = Enumerable.Repeat("", 46).ToArray();
            row[0] = "A10";
            row[1] = machineCode;
            row[2] = "01"; row[3] = "02"; row[4] = "03"; row[5] = "1"; row[6] = "0001";
            row[9] = "ブルドーザ";
            row[10] = "3t";
            row[12] = sequence;
            row[13] = rowName;
            row[30] = runningLoss;
            return row;
        }

        [Fact]
        public void EraMachineLossWorkbookLoadedByItsPageMergesIntoMachineLossesAndBasicUnitPrices()
        {
            Assert.NotEmpty(Book.Readers); // Book writes the template of every version first.
            var version = new ERAMachineLossExcelVersion();
            var workbook = Path.Combine(Path.GetTempPath(), "privizo-mm-era-machine-losses.xlsx");
            using (var book = new ClosedXML.Excel.XLWorkbook())
            {
                var sheet = book.AddWorksheet("損料");
                // The first row is a header of 列1 to 列46; the third row has no machine code, and
                // the checks expect it to become MC001's second detail.
                var rows = new[] { Enumerable.Range(1, 46).Select(i => "列" + i).ToArray(), MachineLossRow("MC001", "1", "本体", "1000"), MachineLossRow("", "2", "付属", "200") };
                for (var r = 0; r < rows.Length; r++)
                {
                    for (var c = 0; c < rows[r].Length; c++)
                    {
                        sheet.Cell(r + 1, c + 1).Value = rows[r][c];
                    }
                }
                // The version sheet carries the same name and version that the version object
                // passed to Load reports.
                var versionSheet = book.AddWorksheet("バージョン");
                versionSheet.Cell("A1").Value = "名称";
                versionSheet.Cell("B1").Value = version.Name;
                versionSheet.Cell("A2").Value = "バージョン";
                versionSheet.Cell("B2").Value = version.Version;
                book.SaveAs(workbook);
            }
            // The four levels 01, 02, 03, 1 give the path that both data rows carry in columns 2
            // to 5.
            var categories = Csv("era-machine-loss-categories",
                new[] { "1", "01", "", "", "", "掘削機械" },
                new[] { "2", "01", "02", "", "", "ブルドーザ" },
                new[] { "3", "01", "02", "03", "", "普通" },
                new[] { "4", "01", "02", "03", "1", "排出ガス対策型" });

            new LoadERAMachineLossModel().Load(Year, Month, Revision, "E13", categories, new List<string> { workbook }, version, 951);
            // The merge reads the load under "E13" and writes machine losses under "MLC" and basic
            // unit prices under "BML".
            new MergeERAMachineLossModel().Merge(Year, Month, Revision, "MLC", Year, Month, Revision, "BML", Year, Month, Revision, "E13", new DateTime(2024, 4, 1), 951);

            // GROUP_CONCAT joins the codes with commas, so splitting and Assert.Single prove that
            // exactly one machine loss row exists.
            Assert.Equal("MC001", Assert.Single(Db.Scalar<string>("SELECT GROUP_CONCAT(MachineLossCode) FROM M_MachineLosses WHERE MachineLossYear = '2097' AND MachineLossCategoryCode = 'MLC'").Split(',')));
            // The two details are the two workbook rows, sequences 1 and 2.
            Assert.Equal(2, Db.Scalar<long>("SELECT COUNT(*) FROM M_MachineLossDetails WHERE MachineLossYear = '2097' AND MachineLossCategoryCode = 'MLC'"));
            Assert.Equal("MC001", new BasicUnitPriceModel().GetBasicUnitPrices(Year, Month, Revision, "BML").Single().BasicUnitPriceCode);
        }
    }
}
