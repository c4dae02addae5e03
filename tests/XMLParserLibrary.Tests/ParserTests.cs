/*
 * Checks that AHPDFXMLParser, given a PDF name, an XML path and a list of kind numbers, detects
 * the document's format and fills its extracted data. The extracted data covers the overview
 * fields, the expenses, a flattened breakdown tree, the price tables and the registered unit
 * prices. Data files are read from a Data folder beside the test assembly. Edge cases run on
 * edited copies built by EditedCopy with plain text or regex replacements.
 */
using System.IO;
using System.Linq;
using XMLParserLibrary.Entities;
using XMLParserLibrary;
using XMLParserLibrary.FormatCheckers;
using Xunit;

namespace XMLParserLibrary.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// All six kind numbers are passed to every parser, so no kind is left out of detection.
        /// </summary>
        static readonly int[] AllKinds = { 1, 2, 3, 4, 5, 6 };

        /// <summary>
        /// Paths are resolved from the assembly's location, so the data files must be copied to the
        /// build output.
        /// </summary>
        static string DataPath(string name) => Path.Combine(Path.GetDirectoryName(typeof(ParserTests).Assembly.Location), "Data", name);

        // Writes an edited copy of a data file, with its style file, to a new folder and returns its path.
        static string EditedCopy(string name, System.Func<string, string> edit)
        {
            // Each call makes a new randomly named folder, so edited copies never overwrite each
            // other.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // Data files come in pairs; the style file is copied unchanged so the edited XML keeps
            // its companion under the same base name.
            File.Copy(DataPath(name + "_style.xml"), Path.Combine(dir, name + "_style.xml"));
            File.WriteAllText(Path.Combine(dir, name + ".xml"), edit(File.ReadAllText(DataPath(name + ".xml"))));
            return Path.Combine(dir, name + ".xml");
        }

        [Fact]
        public void DocumentOfNoKnownFormatScoresZero()
        {
            // A document matching no format gives UNKNOWN with a score of zero.
            var parser = new AHPDFXMLParser("unknown.pdf", DataPath("unknown.xml"), AllKinds);

            Assert.Equal(FormatKind.FormatKinds.UNKNOWN, parser.FormatKind);
            Assert.Equal(0, parser.ParsePoint);
        }

        [Fact]
        public void MissingXmlFileIsSwallowedAndGivesUnknown()
        {
            // The file does not exist, yet construction does not throw; the parser reports UNKNOWN
            // and leaves OverViewData null.
            var parser = new AHPDFXMLParser("missing.pdf", DataPath("missing.xml"), AllKinds);

            Assert.Equal(FormatKind.FormatKinds.UNKNOWN, parser.FormatKind);
            Assert.Equal(0, parser.ParsePoint);
            Assert.Null(parser.OverViewData);
        }

        [Fact]
        public void RentarixDobokuDocumentGivesEstimateData()
        {
            var parser = new AHPDFXMLParser("rentarix.pdf", DataPath("rentarix.xml"), AllKinds);

            Assert.Equal(FormatKind.FormatKinds.LORRIMEX_RENTARIX_DOBOKU_RENTARIXDOBOKU_2024, parser.FormatKind);
            Assert.True(parser.ParsePoint > 0);
            Assert.Equal("下小田中道路改良工事", parser.OverViewData.ConstructionName.Value);
            Assert.Equal("川崎市中原区", parser.OverViewData.ConstructionPlace.Value);

            var expense = Assert.Single(parser.Expenses);
            Assert.Equal("本工事", expense.ExpenseAreaName);
            // The end date is held as three separate nullable parts, compared here as one array.
            Assert.Equal(new int?[] { 7, 3, 31 }, new[] { expense.ConstructionPeriodEndYear.Value, expense.ConstructionPeriodEndMonth.Value, expense.ConstructionPeriodEndDay.Value });

            Assert.Equal(new[] { "道路改良工事", "舗装工", "表層工" }, parser.UchiwakeDatas.Select(x => x.Name));
            // UchiwakeDatas lists the tree in document order, and Level gives each node's depth,
            // so each node here is a child of the one before.
            Assert.Equal(new[] { 0, 1, 2 }, parser.UchiwakeDatas.Select(x => x.Level));
            Assert.Equal(6000, parser.UchiwakeDatas.Last().UnitPrice.Value);

            var priceTable = Assert.Single(parser.DaikahyouDatas);
            Assert.Equal("表層工", priceTable.PriceTableTitleEntity.TitleName);
            // Cast throws if any row is not a GridContentsCoreEntity, so this line also requires
            // every row to be one.
            var rows = priceTable.GridContentsEntity.GridContentsCoreEntities.Cast<GridContentsCoreEntity>().ToList();
            Assert.Equal(new[] { "アスファルト混合物", "普通作業員" }, rows.Select(x => x.Name));
            // In this format the conditions belong to each row rather than to the table.
            Assert.Equal(new[] { "材料", "夜間" }, rows[0].NameSpaceConditions.Select(x => x.ConditionValue));
            Assert.Equal(120000, rows[0].Price.Value);

            var unitPrice = Assert.Single(parser.TourokutankaDatas);
            Assert.Equal("A001", unitPrice.Code);
            Assert.Equal("生コンクリート", unitPrice.Name);
            Assert.Equal(15000, unitPrice.UnitPrice.Value);
        }

        [Fact]
        public void LorrimexKendoKigyotyoDocumentGivesEstimateData()
        {
            var parser = new AHPDFXMLParser("lkk.pdf", DataPath("lkk.xml"), AllKinds);

            Assert.Equal(FormatKind.FormatKinds.LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDOKIGYOTYO_2023, parser.FormatKind);
            Assert.True(parser.ParsePoint > 0);
            Assert.Equal("県道改良工事", parser.OverViewData.ConstructionName.Value);
            Assert.Equal(12345000, parser.OverViewData.TotalDesignMoney.Value);
            Assert.Equal(1234500, parser.OverViewData.TotalConsumptionTax.Value);

            var expense = Assert.Single(parser.Expenses);
            // The root condition texts must come out in the order the document gives them.
            Assert.Equal(new[] { "週休2日補正", "施工地域", "工事区分" }, expense.ExpenseKindRootConditions.Select(x => x.RootText));
            Assert.Equal(new int?[] { 7, 3, 31 }, new[] { expense.ConstructionPeriodEndYear.Value, expense.ConstructionPeriodEndMonth.Value, expense.ConstructionPeriodEndDay.Value });

            Assert.Equal(new[] { "道路改良工事", "舗装工", "表層工" }, parser.UchiwakeDatas.Select(x => x.Name));
            Assert.Equal(new[] { 0, 1, 2 }, parser.UchiwakeDatas.Select(x => x.Level));
            // The middle node of the tree carries the Standard value.
            Assert.Equal("車道部", parser.UchiwakeDatas.ElementAt(1).Standard);
            Assert.Equal(600000, parser.UchiwakeDatas.Last().Price.Value);

            var priceTable = Assert.Single(parser.DaikahyouDatas);
            Assert.Equal("表層工", priceTable.PriceTableTitleEntity.TitleName);
            // Here the conditions sit on the table itself, unlike the per-row conditions of the
            // first format.
            Assert.Equal(new[] { "幅3m", "厚5cm" }, priceTable.GridContentsEntity.ConditionEntities.Select(x => x.ConditionValue));
            Assert.Equal(new[] { "アスファルト混合物", "普通作業員" }, priceTable.GridContentsEntity.GridContentsCoreEntities.Select(x => x.Name));

            var unitPrice = Assert.Single(parser.TourokutankaDatas);
            Assert.Equal("生コンクリート", unitPrice.Name);
            Assert.Equal("18-8-40", unitPrice.Standard);
            Assert.Equal(15000, unitPrice.UnitPrice.Value);
        }

        [Fact]
        public void LorrimexKendoDocumentGivesEstimateData()
        {
            var parser = new AHPDFXMLParser("lk.pdf", DataPath("lk.xml"), AllKinds);

            Assert.Equal(FormatKind.FormatKinds.LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDO_2023, parser.FormatKind);
            Assert.True(parser.ParsePoint > 0);
            Assert.Equal("県道舗装補修工事", parser.OverViewData.ConstructionName.Value);
            Assert.Equal("横須賀土木事務所", parser.OverViewData.SectionName.Value);

            var expense = Assert.Single(parser.Expenses);
            Assert.Equal("横須賀土木事務所", expense.Hattyumoto2.Value);

            Assert.Equal(new[] { "道路改良工事", "舗装工", "表層工" }, parser.UchiwakeDatas.Select(x => x.Name));
            Assert.Equal(new[] { 0, 1, 2 }, parser.UchiwakeDatas.Select(x => x.Level));
            Assert.Equal(6000, parser.UchiwakeDatas.Last().UnitPrice.Value);

            var priceTable = Assert.Single(parser.DaikahyouDatas);
            Assert.Equal("表層工", priceTable.PriceTableTitleEntity.TitleName);
            Assert.Equal(new[] { "5cm以上", "DID地区" }, priceTable.GridContentsEntity.ConditionEntities.Select(x => x.ConditionValue));
            var rows = priceTable.GridContentsEntity.GridContentsCoreEntities.Cast<GridContentsCoreEntity>().ToList();
            Assert.Equal(new[] { "アスファルト混合物", "普通作業員" }, rows.Select(x => x.Name));
            Assert.Equal(12, rows[0].Quantity.Value);

            var unitPrice = Assert.Single(parser.TourokutankaDatas);
            Assert.Equal("生コンクリート", unitPrice.Name);
            Assert.Equal("18-8-40", unitPrice.Standard);
            Assert.Equal(15000, unitPrice.UnitPrice.Value);
        }

        [Theory]
        [InlineData("トンネル", "管理区:U")]
        [InlineData("管材費", "管理区:H")]
        public void LorrimexKendoUnitPriceGetsTheManagementClassOfItsCategory(string category, string expected)
        {
            // String.Replace changes every run reading K1, so each occurrence of that category
            // code takes the test's category. The expected management class depends only on that
            // category.
            var parser = new AHPDFXMLParser("lk.pdf", EditedCopy("lk", x => x.Replace(">K1</run>", ">" + category + "</run>")), AllKinds);

            var unitPrice = Assert.Single(parser.TourokutankaDatas);
            Assert.Equal(expected, Assert.Single(unitPrice.AttachKanrikuInformations).Information);
        }

        [Fact]
        public void LorrimexKendoTreeOverTwoPagesKeepsDocumentOrder()
        {
            var parser = new AHPDFXMLParser("lk.pdf", DataPath("lk_tree.xml"), AllKinds);

            Assert.Equal(FormatKind.FormatKinds.LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDO_2023, parser.FormatKind);
            // The fourth node, on a later page, becomes a second depth-2 node placed after the
            // third, not before it.
            Assert.Equal(new[] { "道路改良工事", "舗装工", "表層工", "区画線工" }, parser.UchiwakeDatas.Select(x => x.Name));
            Assert.Equal(new[] { 0, 1, 2, 2 }, parser.UchiwakeDatas.Select(x => x.Level));
        }

        [Fact]
        public void LorrimexKendoSameTitledTablesMergeOnlyOverFollowingPages()
        {
            var parser = new AHPDFXMLParser("lk.pdf", DataPath("lk_merge.xml"), AllKinds);

            Assert.Equal(FormatKind.FormatKinds.LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDO_2023, parser.FormatKind);
            // The two tables with the same title stay apart because a table with another title
            // lies between them.
            Assert.Equal(new[] { "表層工", "区画線工", "表層工" }, parser.DaikahyouDatas.Select(x => x.PriceTableTitleEntity.TitleName));

            // The same table over pages 4 to 7 is one table holding the rows of all four pages.
            parser = new AHPDFXMLParser("lk.pdf", DataPath("lk_cont.xml"), AllKinds);

            var priceTable = Assert.Single(parser.DaikahyouDatas);
            // Rows from all four pages end up counted in the single table.
            Assert.Equal(8, priceTable.GridContentsEntity.GridContentsCoreEntities.Count());
        }

        [Fact]
        public void MimenixDobokuItakuDocumentGivesEstimateData()
        {
            var parser = new AHPDFXMLParser("mdi.pdf", DataPath("mdi.xml"), AllKinds);

            Assert.Equal(FormatKind.FormatKinds.LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKU_2021, parser.FormatKind);
            Assert.True(parser.ParsePoint > 0);
            Assert.Equal("道路設計委託", parser.OverViewData.ConstructionName.Value);
            Assert.Equal("道路課", parser.OverViewData.SectionName.Value);
            Assert.Equal(1100000, parser.OverViewData.TotalDesignMoney.Value);

            var expense = Assert.Single(parser.Expenses);
            // The condition is matched by root text, and its list must hold exactly the one area
            // value.
            Assert.Contains(expense.ExpenseKindRootConditions, x => x.RootText == "施工地域・工事場所区分" && x.Conditions.Single() == "市街地");
            Assert.Equal(new System.DateTime(2024, 6, 1), expense.ApplicableYearVersion.Value);

            Assert.Equal(new[] { "道路設計", "詳細設計", "図面作成" }, parser.UchiwakeDatas.Select(x => x.Name));
            Assert.Equal(new[] { 0, 1, 2 }, parser.UchiwakeDatas.Select(x => x.Level));
            Assert.Equal(10, parser.UchiwakeDatas.Last().Quantity.Value);

            var priceTable = Assert.Single(parser.DaikahyouDatas);
            Assert.Equal("図面作成", priceTable.PriceTableTitleEntity.TitleName);
            Assert.Equal(new[] { "A1判" }, priceTable.GridContentsEntity.ConditionEntities.Select(x => x.ConditionValue));
            Assert.Equal(new[] { "設計技師", "技術員" }, priceTable.GridContentsEntity.GridContentsCoreEntities.Select(x => x.Name));

            var unitPrice = Assert.Single(parser.TourokutankaDatas);
            Assert.Equal("生コンクリート", unitPrice.Name);
            Assert.Equal(15000, unitPrice.UnitPrice.Value);
        }

        [Fact]
        public void MimenixDobokuItakuExpensePagesAllKeepTheirRows()
        {
            // A second expense page, differing only in its area, follows page 3.
            var path = EditedCopy("mdi", x =>
            {
                // Singleline lets .*? span line breaks, and the lazy match stops at the first
                // closing page tag, so exactly page 3 is captured.
                var page = System.Text.RegularExpressions.Regex.Match(x, "<page a:page-no=\"3\".*?</page>", System.Text.RegularExpressions.RegexOptions.Singleline).Value;
                // The copy is numbered 8, gets a different area and is inserted right after page
                // 3.
                return x.Replace(page, page + page.Replace("page-no=\"3\"", "page-no=\"8\"").Replace("市街地", "山間部"));
            });
            var parser = new AHPDFXMLParser("mdi.pdf", path, AllKinds);

            var expense = Assert.Single(parser.Expenses);
            // Both pages fold into one expense, whose area conditions keep both values in page
            // order.
            Assert.Equal(new[] { "市街地", "山間部" }, expense.ExpenseKindRootConditions.Where(x => x.RootText == "施工地域・工事場所区分").Select(x => x.Conditions.Single()));
        }

        [Fact]
        public void MimenixDobokuItakuUnreadableUnitPriceRowGivesZero()
        {
            // The second row becomes the unit-price row, its price column holding text.
            var path = EditedCopy("mdi", x => new System.Text.RegularExpressions.Regex(">20,000</run>").Replace(x, ">当り</run>", 1).Replace(">20,000</run>", ">不明</run>"));
            // The regex replacement with a count of 1 changes only the first run reading 20,000;
            // the following String.Replace turns every remaining one into text.
            var parser = new AHPDFXMLParser("mdi.pdf", path, AllKinds);

            // The unreadable price does not throw; the table's title price becomes 0.
            Assert.Equal(0, Assert.Single(parser.DaikahyouDatas).PriceTableTitleEntity.TitleTanka);
        }

        [Fact]
        public void MimenixDobokuItakuSuidoDocumentGivesEstimateData()
        {
            var parser = new AHPDFXMLParser("suido.pdf", DataPath("suido.xml"), AllKinds);

            Assert.Equal(FormatKind.FormatKinds.LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKUSUIDO_2023, parser.FormatKind);
            Assert.True(parser.ParsePoint > 0);
            Assert.Equal("配水管布設設計委託", parser.OverViewData.ConstructionName.Value);
            Assert.Equal("横浜市西区", parser.OverViewData.ConstructionPlace.Value);

            var expense = Assert.Single(parser.Expenses);
            Assert.Equal("横浜市水道局", expense.Hattyumoto1.Value);

            Assert.Equal(new[] { "配水管設計", "実施設計", "管路設計", "諸経費" }, parser.UchiwakeDatas.Select(x => x.Name));
            // The last node goes back to depth 0, so a new root follows a depth-2 node.
            Assert.Equal(new[] { 0, 1, 2, 0 }, parser.UchiwakeDatas.Select(x => x.Level));

            var priceTable = Assert.Single(parser.DaikahyouDatas);
            Assert.Equal("管路設計", priceTable.PriceTableTitleEntity.TitleName);
            Assert.Equal(new[] { "φ150mm" }, priceTable.GridContentsEntity.ConditionEntities.Select(x => x.ConditionValue));
            Assert.Equal("設計技師", Assert.Single(priceTable.GridContentsEntity.GridContentsCoreEntities).Name);

            var unitPrice = Assert.Single(parser.TourokutankaDatas);
            Assert.Equal("ダクタイル鋳鉄管", unitPrice.Name);
            Assert.Equal(12000, unitPrice.UnitPrice.Value);
        }

        [Fact]
        public void MimenixDobokuDocumentGivesEstimateData()
        {
            var parser = new AHPDFXMLParser("md.pdf", DataPath("md.xml"), AllKinds);

            Assert.Equal(FormatKind.FormatKinds.LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKU_2017, parser.FormatKind);
            Assert.True(parser.ParsePoint > 0);
            Assert.Equal("市道改良工事", parser.OverViewData.ConstructionName.Value);
            Assert.Equal("路面劣化のため", parser.OverViewData.ConstructionReason.Value);
            Assert.Equal(1000000, parser.OverViewData.TotalConstructionPrice.Value);

            var expense = Assert.Single(parser.Expenses);
            Assert.Contains(expense.ExpenseKindRootConditions, x => x.RootText == "施工地域" && x.Conditions.Single() == "市街地");

            Assert.Equal(new[] { "道路改良", "舗装工", "表層工" }, parser.UchiwakeDatas.Select(x => x.Name));
            Assert.Equal(new[] { 0, 1, 2 }, parser.UchiwakeDatas.Select(x => x.Level));
            // TotalLineNumber counts the nodes from 1 in document order.
            Assert.Equal(new[] { 1, 2, 3 }, parser.UchiwakeDatas.Select(x => x.TotalLineNumber));

            var priceTable = Assert.Single(parser.DaikahyouDatas);
            Assert.Equal("表層工", priceTable.PriceTableTitleEntity.TitleName);
            Assert.Equal(new[] { "5cm" }, priceTable.GridContentsEntity.ConditionEntities.Select(x => x.ConditionValue));
            Assert.Equal("アスファルト混合物", Assert.Single(priceTable.GridContentsEntity.GridContentsCoreEntities).Name);

            var unitPrice = Assert.Single(parser.TourokutankaDatas);
            Assert.Equal("生コンクリート", unitPrice.Name);
            Assert.Equal(15000, unitPrice.UnitPrice.Value);
        }

        [Fact]
        public void MimenixDobokuUnreadableUnitPriceRowGivesZero()
        {
            // The only row becomes the unit-price row, its price column holding text.
            var path = EditedCopy("md", x => x.Replace(">10,000</run>", ">当り</run>").Replace(">120,000</run>", ">不明</run>"));
            var parser = new AHPDFXMLParser("md.pdf", path, AllKinds);

            // As in the mdi case, the unreadable price yields a title price of 0 rather than an
            // error.
            Assert.Equal(0, Assert.Single(parser.DaikahyouDatas).PriceTableTitleEntity.TitleTanka);
        }
    }
}
