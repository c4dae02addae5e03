/*
 * Loads small vendor CSV files into the CRI and ERA staging tables through the Load DAOs, runs the
 * DAO merge methods that copy them into the basic unit price, machine loss and hierarchy tables of
 * a target category, then reads the targets back and checks codes, names and category paths. Each
 * test opens one MariaDB connection in the constructor and hands it to every DAO it creates.
 * Dispose closes that connection and deletes the temporary CSV files. Every test keeps the same
 * order: reload the staging rows, clear the target category, merge, assert, and clear the target
 * again. Paths turns the Node/ParentNode rows of any hierarchy into slash-joined strings, so a
 * whole tree can be compared as one array.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao;
using Xunit;

namespace Privizo.MariaDB.Tests
{
    /// <summary>
    /// The merge jobs of the master-maintenance tool (MergeCRIAndERABasicUnitPrice, MergeERAMachineLoss): vendor files
    /// loaded through the Load DAOs, then the DAOs' stored procedures (Privizo.MariaDB/sql/procedures.sql).
    /// </summary>
    public sealed class MergeProcedureTests : IDisposable
    {
        /// <summary>
        /// Every staging and target row these tests write carries this year, month and revision, so
        /// the Delete calls with the same key remove what an earlier run left behind.
        /// </summary>
        private const string Year = "2098";
        private const string Month = "04";
        private const short Revision = 1;
        /// <summary>
        /// The district code of the CRI staging rows. The merge methods get it as the CRI source
        /// key, next to Era for the ERA side.
        /// </summary>
        private const string Cri = "13";
        private const string Era = "E13";
        /// <summary>
        /// Passed as the update timestamp to every merge call and compared back exactly in the
        /// first test.
        /// </summary>
        private static readonly DateTime Now = new DateTime(2024, 4, 1, 9, 30, 0);

        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own open connection,
        /// shared by all the DAOs it creates.
        /// </summary>
        private readonly MySqlConnection connection;
        /// <summary>
        /// Paths of the CSV files written by Csv, deleted in Dispose.
        /// </summary>
        private readonly List<string> files = new List<string>();

        public MergeProcedureTests()
        {
            // The connection string comes from the configuration entry "MariaDB". The connection
            // is cast to MySqlConnection so the field has that type for the DAOs and the Dapper
            // calls.
            IConnectionFactory factory = new ConnectionFactory(ConfigurationManager.ConnectionStrings["MariaDB"].ConnectionString);
            connection = (MySqlConnection)factory.OpenConnection();
        }

        public void Dispose()
        {
            connection.Dispose();
            // A name written twice is listed twice, and File.Delete does not throw for the second,
            // already deleted path.
            files.ForEach(File.Delete);
        }

        private string Csv(string name, params string[][] rows)
        {
            // The path depends only on the name, so each run overwrites the same temp file rather
            // than adding new ones.
            var path = Path.Combine(Path.GetTempPath(), "privizo-merge-" + name + ".csv");
            // Every field is wrapped in double quotes and every row ends with CR LF; for example,
            // the row 1, S becomes "1","S" followed by CR LF.
            var text = string.Concat(rows.Select(r => string.Join(",", r.Select(f => "\"" + f + "\"")) + "\r\n"));
            // The bytes are Shift_JIS, so the Japanese names in the vendor rows reach the loaders
            // in that encoding.
            File.WriteAllBytes(path, Encoding.GetEncoding("shift_jis").GetBytes(text));
            files.Add(path);
            return path;
        }

        /// <summary>
        /// Removes a target category's rows from the price, detail and hierarchy tables, so a merge
        /// starts from nothing and the test leaves nothing behind.
        /// </summary>
        private void ClearBasicUnitPrices(string category)
        {
            new BasicUnitPriceDao(connection).Delete(Year, Month, Revision, category);
            new BasicUnitPriceDetailDao(connection).Delete(Year, Month, Revision, category);
            new BasicUnitPriceHierarchyDao(connection).Delete(Year, Month, Revision, category);
        }

        /// <summary>CRI and ERA price files, their categories and the matching CSV, as the Load pages and the merge page load them.</summary>
        private void LoadCriAndEraPrices()
        {
            // An anonymous object whose property names match the @Year, @Month, @Revision and @Cri
            // parameters; Dapper binds them by name.
            var key = new { Year, Month, Revision, Cri };
            // CRI category levels 1 and 2 are written by SQL here, while level 3 goes through its
            // Load DAO below. Deleting first keeps the fixed-key INSERTs from meeting rows of an
            // earlier run.
            connection.Execute("DELETE FROM M_CRIBasicUnitPriceCategories1 WHERE CRIBasicUnitPriceYear = @Year AND CRIBasicUnitPriceMonth = @Month AND CRIBasicUnitPriceRevision = @Revision AND CRIBasicUnitPriceDistrictCode = @Cri", key);
            connection.Execute("DELETE FROM M_CRIBasicUnitPriceCategories2 WHERE CRIBasicUnitPriceYear = @Year AND CRIBasicUnitPriceMonth = @Month AND CRIBasicUnitPriceRevision = @Revision AND CRIBasicUnitPriceDistrictCode = @Cri", key);
            // VALUES is positional, so the table's columns must run year, month, revision,
            // district, code, name, then the three remaining values as given. Level 1 is code 01,
            // named 土木.
            connection.Execute("INSERT INTO M_CRIBasicUnitPriceCategories1 VALUES (@Year, @Month, @Revision, @Cri, '01', '土木', TRUE, 1, NOW())", key);
            // Level 2 is code 02 under level-1 code 01, named 土工.
            connection.Execute("INSERT INTO M_CRIBasicUnitPriceCategories2 VALUES (@Year, @Month, @Revision, @Cri, '01', '02', '土工', TRUE, 1, NOW())", key);

            var category3 = new LoadCRIBasicUnitPriceCategory3Dao(connection);
            category3.Delete(Year, Month, Revision, Cri);
            // The level-3 code 010203 is 01, 02 and 03 joined. The first test expects its name
            // コンクリート between 土工 and the item, as in 土木/土工/コンクリート/B001.
            category3.LoadDataLocalInFile(Year, Month, Revision, Cri, Csv("cri-category3", new[] { "010203", "コンクリート", "コン", "" }), 1);
            var criPrices = new LoadCRIBasicUnitPriceDao(connection);
            criPrices.Delete(Year, Month, Revision, Cri);
            // The first row holds column titles. The item row's code 0102030001 begins with the
            // level-3 code 010203 and is the CRI code that the match file gives B001.
            criPrices.LoadDataLocalInFile(Year, Month, Revision, Cri, Csv("cri-prices",
                new[] { "分類", "品名", "規格", "", "", "", "", "", "", "", "", "", "" },
                new[] { "0102030001", "生コンクリート", "18-8-25", "1", "1", "1", "01", "13101", "1", "1500000", "123", "0", "" }), "1", "13101", 1);

            var eraCategories = new LoadERABasicUnitPriceCategoryDao(connection);
            eraCategories.Delete(Year, Month, Revision, Era);
            // Three ERA levels under type S. Each row gives its level number, then the codes down
            // to its own (100, 1000, 10001) and its name, forming 建築資材/鋼材/異形棒鋼.
            eraCategories.LoadDataLocalInFile(Year, Month, Revision, Era, Csv("era-categories",
                new[] { "1", "S", "100", "", "", "建築資材", "" },
                new[] { "2", "S", "100", "1000", "", "鋼材", "" },
                new[] { "3", "S", "100", "1000", "10001", "異形棒鋼", "" }), 1);
            var eraPrices = new LoadERABasicUnitPriceDao(connection);
            eraPrices.Delete(Year, Month, Revision, Era);
            // Both ERA prices end with the codes 1, S, 100, 1000, 10001, so both hang under 異形棒鋼.
            // M00000000002 is the one matched to B001, and M00000000001 the one matched to B002.
            eraPrices.LoadDataLocalInFile(Year, Month, Revision, Era, Csv("era-prices",
                new[] { "東京", "202404", "M00000000001", "異形棒鋼", "D13", "t", "98000", "", "10", "東京", "01", "13101", "01", "01", "1", "S", "100", "1000", "10001", "" },
                new[] { "東京", "202404", "M00000000002", "生コン", "18-8-25", "m3", "15000", "", "11", "東京", "02", "13101", "01", "01", "1", "S", "100", "1000", "10001", "" }), 1);

            // B001: CRI and ERA; B002: ERA only; B003: a CRI code with no price in the CRI file.
            var match = new MatchCRIAndERABasicUnitPriceDao(connection);
            // The match table is cleared by year, month and revision alone; it carries no district
            // key.
            match.Delete(Year, Month, Revision);
            // Column 4 is the CRI code and column 7 the ERA code of each item. B003's CRI code
            // 0102030009 has no row in the CRI price file.
            match.LoadDataLocalInFile(Year, Month, Revision, Csv("match",
                new[] { "B001", "生コンクリート", "18-8-25", "0102030001", "", "", "M00000000002", "", "" },
                new[] { "B002", "異形棒鋼", "D13", "", "", "", "M00000000001", "", "" },
                new[] { "B003", "砂", "細目", "0102030009", "", "", "", "", "" }), 1);
        }

        /// <summary>
        /// Runs the merge in one fixed order: prices from CRI, prices from ERA, then the CRI
        /// hierarchy levels 1 to 3 and its items, then the same four steps for ERA. The arguments
        /// are the target key and category, the CRI source key, the ERA source key where needed,
        /// the ERA type S, user 5 and Now.
        /// </summary>
        private void MergeCriAndEra(string criCategory, string eraCategory)
        {
            var prices = new BasicUnitPriceDao(connection);
            // The CRI insert goes first. The first test expects its item B001 at display order 1
            // and the ERA-only B002 at order 2.
            prices.InsertFromCRIBasicUnitPrices(Year, Month, Revision, criCategory, Year, Month, Revision, Cri, Year, Month, Revision, Era, 5, Now);
            // The ERA insert also receives the CRI source key. The second test expects B001, which
            // is matched to both vendors, to be left out of the ERA category.
            prices.InsertFromERABasicUnitPrices(Year, Month, Revision, eraCategory, Year, Month, Revision, Cri, Year, Month, Revision, Era, "S", 5, Now);
            var hierarchies = new BasicUnitPriceHierarchyDao(connection);
            // Levels go in top-down before the items. Paths resolves each ParentNode to a row of
            // the same category, so a missing parent level would show up there as a
            // KeyNotFoundException.
            hierarchies.InsertFromCRIBasicUnitPriceCategories1(Year, Month, Revision, criCategory, Year, Month, Revision, Cri, 5, Now);
            hierarchies.InsertFromCRIBasicUnitPriceCategories2(Year, Month, Revision, criCategory, Year, Month, Revision, Cri, 5, Now);
            hierarchies.InsertFromCRIBasicUnitPriceCategories3(Year, Month, Revision, criCategory, Year, Month, Revision, Cri, 5, Now);
            hierarchies.InsertFromCRIBasicUnitPrices(Year, Month, Revision, criCategory, Year, Month, Revision, Cri, 5, Now);
            hierarchies.InsertFromERABasicUnitPriceCategories1(Year, Month, Revision, eraCategory, Year, Month, Revision, Era, "S", 5, Now);
            hierarchies.InsertFromERABasicUnitPriceCategories2(Year, Month, Revision, eraCategory, Year, Month, Revision, Era, "S", 5, Now);
            hierarchies.InsertFromERABasicUnitPriceCategories3(Year, Month, Revision, eraCategory, Year, Month, Revision, Era, "S", 5, Now);
            hierarchies.InsertFromERABasicUnitPrices(Year, Month, Revision, eraCategory, Year, Month, Revision, Era, "S", 5, Now);
        }

        /// <summary>Each item row as the names of the categories above it and its code, e.g. "土木/土工/コンクリート/B001".</summary>
        private static IEnumerable<string> Paths<T>(IList<T> rows, Func<T, long> node, Func<T, long> parent, Func<T, string> name, Func<T, string> code)
        {
            // ToDictionary throws on a repeated Node, so duplicate node numbers fail here as well
            // as at the distinct-count check.
            var byNode = rows.ToDictionary(node);
            // Category rows have a null code and yield no path; only item rows do.
            return rows.Where(r => code(r) != null).Select(r =>
            {
                var path = code(r);
                // Climbs the parent links until ParentNode is 0, which the top-level rows carry,
                // prepending each name. For B001 under コンクリート, the walk adds コンクリート, 土工 and 土木 in
                // turn, giving 土木/土工/コンクリート/B001.
                for (var p = parent(r); p != 0; p = parent(byNode[p]))
                {
                    path = name(byNode[p]) + "/" + path;
                }
                return path;
            }).OrderBy(p => p, StringComparer.Ordinal);
        }

        [Fact]
        public void CriAndEraPricesMergeIntoOneCategoryWithBothVendorTrees()
        {
            // Staging first, then an empty target, so the merge sees only this test's rows.
            LoadCriAndEraPrices();
            ClearBasicUnitPrices("MRG");

            // Using the same category for both vendors puts both trees into MRG.
            MergeCriAndEra("MRG", "MRG");

            // Sorting by DisplayOrder gives the assertion a fixed order.
            var prices = new BasicUnitPriceDao(connection).Select(Year, Month, Revision, "MRG").OrderBy(p => p.DisplayOrder).ToList();
            // B003 is absent because its CRI code has no price row. B001 keeps the name 生コンクリート
            // rather than the ERA file's 生コン.
            Assert.Equal(new[] { ("B001", "生コンクリート", "18-8-25", 1L), ("B002", "異形棒鋼", "D13", 2L) },
                prices.Select(p => (p.BasicUnitPriceCode, p.BasicUnitPriceName, p.BasicUnitPriceStandardName, p.DisplayOrder)));
            // Every merged row carries user 5 and Now as its update fields.
            Assert.All(prices, p => Assert.Equal((5, Now), (p.UpdateUserCode, p.UpdateTimestamp)));
            var tree = new BasicUnitPriceHierarchyDao(connection).Select(Year, Month, Revision, "MRG");
            // B001 appears in both vendor trees, since it is matched to a CRI and an ERA price.
            // B002 appears only in the ERA tree.
            Assert.Equal(new[] { "土木/土工/コンクリート/B001", "建築資材/鋼材/異形棒鋼/B001", "建築資材/鋼材/異形棒鋼/B002" },
                Paths(tree, r => r.Node, r => r.ParentNode, r => r.CategoryName, r => r.BasicUnitPriceCode));
            // Node numbers must be unique across the whole category, even though the CRI and ERA
            // hierarchy inserts each add rows to it.
            Assert.Equal(tree.Count, tree.Select(r => r.Node).Distinct().Count());
            // Runs only when every assertion passed. Otherwise the rows stay until the clear at
            // the start of the next run.
            ClearBasicUnitPrices("MRG");
        }

        [Fact]
        public void APriceMatchedToBothVendorsStandsOnlyInTheCriCategory()
        {
            LoadCriAndEraPrices();
            ClearBasicUnitPrices("MCR");
            ClearBasicUnitPrices("MER");

            // Different target categories for the two vendors.
            MergeCriAndEra("MCR", "MER");

            // B001 is matched to both vendors and appears only in the CRI category. B002 has only
            // an ERA price and stands in the ERA one.
            Assert.Equal(new[] { "B001" }, new BasicUnitPriceDao(connection).Select(Year, Month, Revision, "MCR").Select(p => p.BasicUnitPriceCode));
            Assert.Equal(new[] { "B002" }, new BasicUnitPriceDao(connection).Select(Year, Month, Revision, "MER").Select(p => p.BasicUnitPriceCode));
            var eraTree = new BasicUnitPriceHierarchyDao(connection).Select(Year, Month, Revision, "MER");
            // The ERA tree of MER holds no B001, even though its ERA price M00000000002 sits under
            // 異形棒鋼.
            Assert.Equal(new[] { "建築資材/鋼材/異形棒鋼/B002" }, Paths(eraTree, r => r.Node, r => r.ParentNode, r => r.CategoryName, r => r.BasicUnitPriceCode));
            ClearBasicUnitPrices("MCR");
            ClearBasicUnitPrices("MER");
        }

        /// <summary>
        /// Builds one 46-column ERA machine-loss row. Column 0 is later asserted as the aggregate
        /// category code A10, and columns 2 to 5 match the category file's codes 01, 02, 03 and 1.
        /// Columns 9 and 10 give the name and standard, 12 the sequence, 13 the row name and 30 the
        /// running loss.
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
        public void EraMachineLossesMergeIntoMachineLossesAndBasicUnitPrices()
        {
            var categories = new LoadERAMachineLossCategoryDao(connection);
            categories.Delete(Year, Month, Revision, Era);
            // Four category levels. Each row gives its level number, the codes down to its own,
            // then its name; level 4 is 01/02/03/1, the codes the machine-loss rows carry.
            categories.LoadDataLocalInFile(Year, Month, Revision, Era, Csv("era-machine-loss-categories",
                new[] { "1", "01", "", "", "", "掘削機械" },
                new[] { "2", "01", "02", "", "", "ブルドーザ" },
                new[] { "3", "01", "02", "03", "", "普通" },
                new[] { "4", "01", "02", "03", "1", "排出ガス対策型" }), 1);
            var losses = new LoadERAMachineLossDao(connection);
            losses.DeleteMachineLosses(Year, Month, Revision, Era);
            // Staging machine losses and their details are cleared separately.
            losses.DeleteMachineLossDetails(Year, Month, Revision, Era);
            // The second row of the machine carries no machine code: it joins its head by the category codes.
            losses.LoadDataLocalInFile(Year, Month, Revision, Era, Csv("era-machine-losses",
                MachineLossRow("MC001", "1", "本体", "1000"), MachineLossRow("", "2", "付属", "200")), 1);
            var machineLosses = new MachineLossDao(connection);
            var details = new MachineLossDetailDao(connection);
            var tree = new MachineLossHierarchyDao(connection);
            // Targets are cleared in both the MLC machine-loss category and the BML
            // basic-unit-price category.
            machineLosses.Delete(Year, Month, Revision, "MLC");
            details.Delete(Year, Month, Revision, "MLC");
            tree.Delete(Year, Month, Revision, "MLC");
            ClearBasicUnitPrices("BML");

            // Machine-loss rows, then details, then hierarchy levels 1 to 4 and the items, each
            // from the same ERA staging key.
            machineLosses.InsertFromERAMachineLosses(Year, Month, Revision, "MLC", Year, Month, Revision, Era, 5, Now);
            details.InsertFromERAMachineLossDetails(Year, Month, Revision, "MLC", Year, Month, Revision, Era, 5, Now);
            tree.InsertFromERAMachineLossCategories1(Year, Month, Revision, "MLC", Year, Month, Revision, Era, 5, Now);
            tree.InsertFromERAMachineLossCategories2(Year, Month, Revision, "MLC", Year, Month, Revision, Era, 5, Now);
            tree.InsertFromERAMachineLossCategories3(Year, Month, Revision, "MLC", Year, Month, Revision, Era, 5, Now);
            tree.InsertFromERAMachineLossCategories4(Year, Month, Revision, "MLC", Year, Month, Revision, Era, 5, Now);
            tree.InsertFromERAMachineLosses(Year, Month, Revision, "MLC", Year, Month, Revision, Era, 5, Now);
            // The same staging rows also feed the basic unit prices of category BML. The detail
            // insert gets Now.Date as the update date asserted below.
            new BasicUnitPriceDao(connection).InsertFromERAMachineLosses(Year, Month, Revision, "BML", Year, Month, Revision, Era, 5, Now);
            new BasicUnitPriceDetailDao(connection).InsertFromERAMachineLosses(Year, Month, Revision, "BML", Year, Month, Revision, Era, Now.Date, 5, Now);
            var priceTree = new BasicUnitPriceHierarchyDao(connection);
            priceTree.InsertFromERAMachineLossCategories1(Year, Month, Revision, "BML", Year, Month, Revision, Era, 5, Now);
            priceTree.InsertFromERAMachineLossCategories2(Year, Month, Revision, "BML", Year, Month, Revision, Era, 5, Now);
            priceTree.InsertFromERAMachineLossCategories3(Year, Month, Revision, "BML", Year, Month, Revision, Era, 5, Now);
            priceTree.InsertFromERAMachineLossCategories4(Year, Month, Revision, "BML", Year, Month, Revision, Era, 5, Now);
            priceTree.InsertFromERAMachineLosses(Year, Month, Revision, "BML", Year, Month, Revision, Era, 5, Now);

            // The two staging rows make one machine loss, MC001, named from columns 9 and 10.
            var loss = Assert.Single(machineLosses.Select(Year, Month, Revision, "MLC"));
            Assert.Equal(("MC001", "ブルドーザ", "3t"), (loss.MachineLossCode, loss.MachineLossName, loss.MachineLossStandardName));
            // Both rows become details of MC001, ordered by sequence 1 and 2, including the second
            // row that had no machine code.
            Assert.Equal(new[] { ("MC001", (short)1, "本体", "1000"), ("MC001", (short)2, "付属", "200") },
                details.Select(Year, Month, Revision, "MLC").OrderBy(d => d.MachineLossSequence)
                    .Select(d => (d.MachineLossCode, d.MachineLossSequence, d.RowName, d.RunningLoss)));
            Assert.Equal(new[] { "掘削機械/ブルドーザ/普通/排出ガス対策型/MC001" },
                Paths(tree.Select(Year, Month, Revision, "MLC"), r => r.Node, r => r.ParentNode, r => r.CategoryName, r => r.MachineLossCode));

            var price = Assert.Single(new BasicUnitPriceDao(connection).Select(Year, Month, Revision, "BML"));
            // The price row's aggregate category code is column 0 of the staging row.
            Assert.Equal(("MC001", "ブルドーザ", "A10"), (price.BasicUnitPriceCode, price.BasicUnitPriceName, price.BasicUnitPriceAggregateCategoryCode));
            var detail = Assert.Single(new BasicUnitPriceDetailDao(connection).Select(Year, Month, Revision, "BML"));
            // One detail row for MC001, dated with the Now.Date passed to its insert.
            Assert.Equal(("MC001", (short)16, Now.Date), (detail.BasicUnitPriceCode, detail.BasicUnitPriceType, detail.UpdateDate));
            Assert.Equal(new[] { "掘削機械/ブルドーザ/普通/排出ガス対策型/MC001" },
                Paths(priceTree.Select(Year, Month, Revision, "BML"), r => r.Node, r => r.ParentNode, r => r.CategoryName, r => r.BasicUnitPriceCode));

            // Clears every target this test wrote. If an assertion failed these lines are skipped,
            // and the deletes before the merge clear the rows on the next run.
            machineLosses.Delete(Year, Month, Revision, "MLC");
            details.Delete(Year, Month, Revision, "MLC");
            tree.Delete(Year, Month, Revision, "MLC");
            ClearBasicUnitPrices("BML");
        }
    }
}
