using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.Managers;
using Privizo.Function.NewCreatePDFExcel.Model;
using Privizo.Pages.Start.ViewModel;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBFiles;
using Reactive.Bindings;
using XMLParserLibrary.Entities;
using Xunit;

namespace Privizo.Tests.Function
{
    public class ImportTests
    {
        static readonly XNamespace A = "http://www.antennahouse.com/names/PDF/AHPDFXML";

        /// <summary>
        /// A document read as XML (the 007 tests' statement, its breakdown row 表層工 pointing at
        /// price table 第1号 in its remarks) built into the estimate as
        /// ProgressBarViewModel.ToTsumiageDataAsync does: the breakdown rows become nested headings
        /// tied to their document rows, and the price table's lines, which match no catalogue
        /// price, unknown lines under 表層工.
        /// </summary>
        [SQLiteFact]
        public void BreakdownBecomesHeadingsWithThePriceTableLinesBelow()
        {
            var nodes = Import(false).Construction.StackNodes;

            Assert.Equal(new[]
            {
                "Classification 道路改良工事 式 1",
                "Classification 舗装工 式 1",
                "Classification 表層工 m2 100",
                "Unknown アスファルト混合物 t 12",
                "Unknown 普通作業員 人 2",
            }, Rows(nodes));
            var source = (ClassificationPDFSourceEntity)((ClassificationStackEntity)nodes.GetDescendants(nodes.RootStackId).ElementAt(2)).PDFSource;
            Assert.Equal((6000.0, "第1号"), (source.UchiwakeEntity.UnitPrice.Value, source.DaikahyouEntity.PriceTableTitleEntity.TitleNumberCode));
        }

        /// <summary>
        /// With the import option "unit empty to memo", a price-table line without a unit that matches nothing becomes
        /// a memo line; without it, an unknown line.
        /// </summary>
        [SQLiteFact]
        public void LineWithoutUnitBecomesMemoWhenAsked()
        {
            Assert.Equal("Memo 普通作業員  2", Rows(Import(true, lineWithoutUnit: true).Construction.StackNodes).Last());
            Assert.Equal("Unknown 普通作業員  2", Rows(Import(false, lineWithoutUnit: true).Construction.StackNodes).Last());
        }

        /// <summary>
        /// A MimenixDoboku price table whose code marks a lower classification (AM), which no line links to, comes in as a
        /// floated heading holding its lines.
        /// </summary>
        [SQLiteFact]
        public void UnlinkedLowerClassificationBecomesFloatedHeading()
        {
            var construction = Import(false, dataFile: "md.xml", edit: d => d.Descendants(A + "run").Single(x => x.Value == "第1号").Value = "AM1").Construction;
            Assert.Equal(new[] { "Classification 表層工 m2 1", "Unknown アスファルト混合物 t 12" }, Rows(construction.PDFFloatedStackNodes));
        }

        /// <summary>
        /// The same price table in a document whose breakdown has no rows, where every table comes in
        /// as a floated heading: it comes in once.
        /// </summary>
        [SQLiteFact]
        public void LowerClassificationOfADocumentWithoutBreakdownComesInOnce()
        {
            var construction = Import(false, dataFile: "md.xml", edit: d =>
            {
                d.Descendants(A + "run").Single(x => x.Value == "第1号").Value = "AM1";
                var breakdown = d.Descendants(A + "row").Single(x => x.Element(A + "cell").Value == "道路改良");
                breakdown.ElementsAfterSelf().Remove();
                breakdown.Remove();
            }).Construction;
            Assert.Equal(new[] { "Classification 表層工 m2 1", "Unknown アスファルト混合物 t 12" }, Rows(construction.PDFFloatedStackNodes));
        }

        /// <summary>
        /// A breakdown whose top row is missing: its rows come in as a floated heading holding
        /// the row below it, once (the price table, which no row in the estimate links to, floats
        /// on its own as above).
        /// </summary>
        [SQLiteFact]
        public void BreakdownRowsWithoutTheirTopRowAreFloatedOnce()
        {
            var rows = Rows(Import(false, rows: x => x.RemoveAt(0)).Construction.PDFFloatedStackNodes);
            Assert.Equal(new[] { "Classification 舗装工 式 1", "Classification 表層工 m2 100" }, rows.Take(2));
            Assert.Single(rows, "Classification 表層工 m2 100");
        }

        /// <summary>
        /// Runs the steps of ToTsumiageDataAsync that build stack nodes, after the file has been
        /// parsed as ToXMLDataAsync parses it, into a new estimate.
        /// </summary>
        static ConstructionManager Import(bool unitEmptyToMemo, bool lineWithoutUnit = false, string dataFile = "rentarix.xml", Action<XDocument> edit = null, Action<List<UchiwakeEntity>> rows = null)
        {
            TestFolder.Reset();
            var manager = Estimate.Open();
            var construction = manager.Construction;
            // A new estimate: no headings; its master files as the updaters make them, holding only the
            // direct construction cost area; no corrections.
            manager.StackManager.Remove(construction.StackNodes.GetChildStacks(construction.StackNodes.RootStackId).Single().StackId);
            construction.UnitPriceKind.StackArea = new StackAreaUnitPriceKindEntity(new StackAreaYearElement("2024"), new StackAreaMonthElement("04"), new StackAreaRevisionElement(1), new StackAreaOrdererCategoryCodeElement("01"));
            TestFolder.Master(new BasicUnitPriceCategoryDBFile("2024", "04", 1).DatabaseFilePath);
            TestFolder.Master(new BasicUnitPriceDBFile("2024", "04", 1, "01").DatabaseFilePath);
            // The price-table kinds' category lists, which the price-table search reads first.
            foreach (var file in new[] { DBFilePath.GetPriceTableStandardCategory("2024", "04", 1, "01"), DBFilePath.GetYardstickStandardCategory("2024", "04", 1, "01"),
                DBFilePath.GetMachineOperationStandardCategory("2024", "04", 1, "01"), DBFilePath.GetConstructionPackageStandardCategory("2024", "04", 1, "01") })
            {
                TestFolder.Master(Path.Combine(SQLiteConfiguration.InitialDirectory, file));
            }
            TestFolder.Execute(TestFolder.Master(new StackAreaDBFile("2024", "04", 1, "01").DatabaseFilePath),
                "INSERT INTO M_StackAreas VALUES('01', '直接工事費', 1); INSERT INTO M_StackAreaHierarchies VALUES(1, 0, '01', 1);");
            construction.Expense.LoadStackArea(construction.UnitPriceKind);
            construction.ExistsUnitPriceKindDB.Value = true;
            construction.BasicUnitPriceAccessor.Create();
            TestFolder.MakePriceTableStores();
            construction.PriceTableAccessor.Recreate();
            construction.DynamicMasterData.CorrectionMasterData.Corrections = new Correction[0];

            var document = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../XMLParserLibrary.Tests/Data/" + dataFile));
            (edit ?? (d => PointAtPriceTable(d, lineWithoutUnit)))(document);
            var path = Path.GetFullPath("ClientTestData/statement.xml");
            document.Save(path);
            var style = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../XMLParserLibrary.Tests/Data/" + dataFile.Replace(".xml", "_style.xml"));
            if (File.Exists(style))
                File.Copy(style, path.Replace(".xml", "_style.xml"), true);
            var parse = new XMLExcelParse(new OriginalToParseTargetFile(path).PDFExcelImportPath, new[] { 1, 2, 3, 4, 5, 6 });
            var data = new MergedXMLPurseData(new[] { parse });
            rows?.Invoke((List<UchiwakeEntity>)data.UchiwakeDatas);

            var model = new NewCreatePDFExcelDialogModel();
            model.RpIsUnitEmptyToMemo.Value = unitEmptyToMemo;
            var progress = new ReactiveProperty<ProgressViewModel>(new ProgressViewModel(100));
            var detail = new ReactiveProperty<string>();
            model.UchiwakeNodeConstruct(data, manager, progress, detail, CancellationToken.None);
            model.DaikahyouNodeConstruct(data, manager, progress, detail, CancellationToken.None);
            var root = construction.StackNodes.RootStackId;
            manager.StackManager.CalculateLower(root, false);
            manager.StackManager.AggregateLower(root);
            manager.StackManager.CalculateUpper(root, false);
            return manager;
        }

        static void PointAtPriceTable(XDocument document, bool lineWithoutUnit)
        {
            // The breakdown row 表層工 points at price table 第1号 in its remarks, placed like its name.
            var remarks = Cell(document, "表層工", 7);
            var text = new XElement(Cell(document, "表層工", 0).Element(A + "p"));
            foreach (var e in text.DescendantsAndSelf())
            {
                e.SetAttributeValue(A + "l", (int)remarks.Attribute(A + "l") + 1);
                e.SetAttributeValue(A + "r", (int)remarks.Attribute(A + "r") - 1);
            }
            text.Descendants(A + "run").Single().Value = "内訳第1号";
            remarks.Add(text);
            if (lineWithoutUnit)
                Cell(document, "普通作業員", 2).RemoveNodes();
        }

        static string[] Rows(StackNodeCollection nodes) =>
            nodes.GetDescendants(nodes.RootStackId).OfType<StackEntity>().Select(x => $"{x.StackType.Value} {x.Name.Value} {x.Unit.Value} {x.Quantity.Value}").ToArray();

        /// <summary>
        /// The cell at a column of the table row whose first cell reads the given text.
        /// </summary>
        static XElement Cell(XDocument document, string rowName, int column) =>
            document.Descendants(A + "row").First(x => x.Element(A + "cell").Value == rowName).Elements(A + "cell").ElementAt(column);
    }
}
