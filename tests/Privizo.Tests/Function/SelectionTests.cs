/*
 * Tests the basic-unit-price and price-table selection flows against SQLite master files built the
 * way the updaters build them. Master copies the template named after a file and fills it inside
 * one transaction. BasicUnitPriceMasters and PriceTableMasters use Master to write a concrete
 * catalogue row and a yardstick that refers to it. OpenWithMasters writes the remaining empty
 * masters, points the estimate's unit-price kinds at 2024/04 rev 1 and reflects it through App.
 * Each test runs TestFolder.Reset, App.LoadSettings, the masters it needs and then
 * OpenWithMasters, in that order, before searching and registering.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using Privizo.Core.Elements;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.UndoRedo;
using Privizo.Function.Common.ViewModel;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.ViewModel;
using Privizo.Model.DocumentRegistration;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.SqliteTemplates;
using Privizo.Types;
using Xunit;
using SelectionStandard = Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableStandardEntity;

namespace Privizo.Tests.Function
{
    /// <summary>
    /// Every test builds its folder and masters from scratch, so no test reads files that another
    /// test wrote.
    /// </summary>
    public class SelectionTests
    {
        /// <summary>
        /// A master file made as the updaters make it: the template of its kind, then the rows.
        /// </summary>
        static void Master(string relativePath, Action<SQLiteConnection, SQLiteTransaction> fill)
        {
            // Relative paths from DBFilePath are resolved against the initial directory, the same
            // root that the estimate's accessors are opened on.
            var path = Path.Combine(SQLiteConfiguration.InitialDirectory, relativePath);
            // The relative path can name subfolders that do not exist yet, and FileStream would
            // fail to create a file in a missing folder.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The template is chosen by the file name alone, not its folder. FileMode.Create
            // truncates an existing file, so calling Master twice on one path starts again from
            // the bare template.
            using (var template = new SqliteTemplateLoader().Load(Path.GetFileName(path)))
            using (var file = new FileStream(path, FileMode.Create))
            {
                template.CopyTo(file);
            }
            // The connection opens only after the FileStream has been disposed, so the whole
            // template has been written before SQLite reads it.
            using (var connection = new SQLiteConnectionFactory().Create(path))
            {
                connection.Open();
                // All rows go in one transaction. If fill throws, Commit is skipped and disposing
                // the transaction rolls it back, which leaves the file holding only the template.
                using (var transaction = connection.BeginTransaction())
                {
                    fill(connection, transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// The basic unit price catalogue of the estimate's kind (2024/04 rev 1, category 01): a
        /// category "資材" holding 生コンクリート (m3, 15000).
        /// </summary>
        static void BasicUnitPriceMasters()
        {
            // A single category 01 in the category list; its code must match the "01" in the next
            // file's path.
            Master(DBFilePath.GetBasicUnitPriceCategory("2024", "04", 1), (c, t) =>
                new BasicUnitPriceCategoryDao(c, t).Upsert(new BasicUnitPriceCategoryDBEntity { BasicUnitPriceCategoryCode = "01", BasicUnitPriceCategoryName = "標準", DisplayOrder = 1 }));
            Master(DBFilePath.GetBasicUnitPrice("2024", "04", 1, "01"), (c, t) =>
            {
                // Each Insert returns a task that is waited on inside the transaction, so the rows
                // are written before Commit runs.
                new BasicUnitPriceDao(c, t).Insert(new[] { new BasicUnitPriceDBEntity { BasicUnitPriceCode = "1001", BasicUnitPriceDisplayCode = "D1", BasicUnitPriceName = "生コンクリート", BasicUnitPriceStandardName = "18-8-40", DisplayOrder = 1 } }, CancellationToken.None).Wait();
                // The detail row carries the price that later tests check: 15000 per m3 for code
                // 1001.
                new BasicUnitPriceDetailDao(c, t).Insert(new[] { new BasicUnitPriceDetailDBEntity { BasicUnitPriceCode = "1001", BasicUnitPriceSequence = 1, BasicUnitPriceType = (short)BasicUnitPriceType.Material, Unit = "m3", UnitPrice = 15000m, UpdateDate = new DateTime(2024, 4, 1) } }, CancellationToken.None).Wait();
                new BasicUnitPriceToAggregateDao(c, t).Insert(new[] { new BasicUnitPriceToAggregateDBEntity { BasicUnitPriceAggregateCategoryCode = "A1", DefaultSetting = true, DisplayOrder = 1 } }, CancellationToken.None).Wait();
                // The hierarchy is a tree keyed by Node and ParentNode, with 0 as the root. Node 1
                // is the category 資材 and node 2 places code 1001 under it, which is where the
                // search finds it.
                new BasicUnitPriceHierarchyDao(c, t).Insert(new[]
                {
                    new BasicUnitPriceHierarchyDBEntity { Node = 1, ParentNode = 0, ElementType = (short)BasicUnitPriceHierarchyDBEntity.ElementTypes.Category, CategoryName = "資材", DisplayOrder = 1 },
                    new BasicUnitPriceHierarchyDBEntity { Node = 2, ParentNode = 1, ElementType = (short)BasicUnitPriceHierarchyDBEntity.ElementTypes.BasicUnitPrice, BasicUnitPriceCode = "1001", DisplayOrder = 1 },
                }, CancellationToken.None).Wait();
            });
        }

        /// <summary>
        /// The price tables of the estimate's kind (2024/04 rev 1, orderer 01): the standard
        /// category S1 lists, under "型枠工", the yardstick Y1 "型枠" (m2).
        /// </summary>
        static void PriceTableMasters()
        {
            // Orderer category 01 matches the "01" that every later price-table path uses.
            Master(DBFilePath.GetPriceTableOrdererCategory("2024", "04", 1), (c, t) =>
                new PriceTableOrdererCategoryDao(c, t).Upsert(new PriceTableOrdererCategoryDBEntity { PriceTableOrdererCategoryCode = "01", PriceTableOrdererCategoryName = "発注者", DisplayOrder = 1 }));
            Master(DBFilePath.GetPriceTableStandardCategory("2024", "04", 1, "01"), (c, t) =>
                new PriceTableStandardCategoryDao(c, t).Upsert(new PriceTableStandardCategoryDBEntity { PriceTableStandardCategoryCode = "S1", PriceTableStandardCategoryName = "土木工事", DisplayOrder = 1 }));
            // The S1 price-table tree lists yardstick Y1 under the category 型枠工; the search for
            // "型枠" finds Y1 through this tree.
            Master(DBFilePath.GetPriceTable("2024", "04", 1, "01", "S1"), (c, t) => new PriceTableHierarchyDao(c, t).Insert(new[]
            {
                new PriceTableHierarchyDBEntity { Node = 1, ParentNode = 0, ElementType = (short)PriceTableElementType.Category, CategoryName = "型枠工", DisplayOrder = 1 },
                new PriceTableHierarchyDBEntity { Node = 2, ParentNode = 1, ElementType = (short)PriceTableElementType.Yardstick, PriceTableCode = "Y1", DisplayOrder = 1 },
            }, CancellationToken.None).Wait());
            Master(DBFilePath.GetYardstickStandardCategory("2024", "04", 1, "01"), (c, t) =>
                new YardstickStandardCategoryDao(c, t).Upsert(new YardstickStandardCategoryDBEntity { YardstickStandardCategoryCode = "S1", YardstickStandardCategoryName = "土木工事", DisplayOrder = 1 }));
            Master(DBFilePath.GetYardstick("2024", "04", 1, "01", "S1"), (c, t) =>
            {
                // Y1's header row: its unit m2 is the unit of the stack that registration creates.
                new YardstickDao(c, t).Insert(new[] { new YardstickDBEntity { YardstickCode = "Y1", YardstickDisplayCode = "Y-1", YardstickName = "型枠", UnitFormula = "m2", UpdateDate = new DateTime(2024, 4, 1), StatementYearMonth = new DateTime(2024, 4, 1), DisplayOrder = 1 } }, CancellationToken.None).Wait();
                new YardstickUnitPriceTableDao(c, t).Insert(new[] { new YardstickUnitPriceTableDBEntity { YardstickCode = "Y1", UnitPriceTableName = "型枠", QuantitySurveyFormula = "1", Unit = "m2" } }, CancellationToken.None).Wait();
                // Y1 has one constitution row, which refers to code 1001, the concrete in the
                // basic unit price catalogue.
                new YardstickUnitPriceTableConstitutionDao(c, t).Insert(new[] { new YardstickUnitPriceTableConstitutionDBEntity { YardstickCode = "Y1", ConstitutionSequence = 1, ConstitutionName = "生コンクリート", Unit = "m3", ReferenceType = "10", ReferenceCodeFormula = "1001", DisplayOrder = 1 } }, CancellationToken.None).Wait();
                // The quantity formula is 0.5, so the table's row gets 0.5 m3 of concrete.
                new YardstickUnitPriceTableConstitutionQuantityDao(c, t).Insert(new[] { new YardstickUnitPriceTableConstitutionQuantityDBEntity { YardstickCode = "Y1", ConstitutionSequence = 1, InputType = "20", Formula = "0.5", RoundFormula = "{0}" } }, CancellationToken.None).Wait();
                new YardstickUnitPriceTableConstitutionUnitPriceDao(c, t).Insert(new[] { new YardstickUnitPriceTableConstitutionUnitPriceDBEntity { YardstickCode = "Y1", ConstitutionSequence = 1, InputType = "30", Formula = "", RoundFormula = "{0}" } }, CancellationToken.None).Wait();
                // The price multiplies quantity by unit price: 0.5 × 15000 = 7500, the yardstick
                // unit price that the registration test expects.
                new YardstickUnitPriceTableConstitutionPriceDao(c, t).Insert(new[] { new YardstickUnitPriceTableConstitutionPriceDBEntity { YardstickCode = "Y1", ConstitutionSequence = 1, InputType = "20", Formula = "[Q.1]*[U.1]", RoundFormula = "{0}" } }, CancellationToken.None).Wait();
                new YardstickUnitPriceTableConstitutionRateDao(c, t).Insert(new[] { new YardstickUnitPriceTableConstitutionRateDBEntity { YardstickCode = "Y1", ConstitutionSequence = 1, InputType = "00", Formula = "", RoundFormula = "{0}" } }, CancellationToken.None).Wait();
            });
            // The remaining price-table kinds get files holding only their template, so a search
            // meets no row except Y1.
            Master(DBFilePath.GetYardstickCommonTable("2024", "04", 1, "01", "S1"), (c, t) => { });
            Master(DBFilePath.GetMachineOperationStandardCategory("2024", "04", 1, "01"), (c, t) => { });
            Master(DBFilePath.GetConstructionPackageStandardCategory("2024", "04", 1, "01"), (c, t) => { });
            // Called after every price-table file above exists.
            TestFolder.MakePriceTableStores();
        }

        /// <summary>
        /// The estimate opened again as the start screen opens it once its unit-price kind's
        /// master files are there (empty but for what a test writes), showing the heading "土工"
        /// with its 砕石 row selected.
        /// </summary>
        static Core.Managers.ConstructionManager OpenWithMasters()
        {
            // These masters exist but hold no rows, so opening the estimate finds each file and
            // reads nothing from it.
            Master(DBFilePath.GetCorrectionCode(), (c, t) => { });
            Master(DBFilePath.GetCorrection("2024", "04", 1), (c, t) => { });
            Master(DBFilePath.GetSiteClosingCorrectionAccomplishCode(), (c, t) => { });
            Master(DBFilePath.GetExpenseKindAggregate("2024", "04", 1), (c, t) => { });
            Master(DBFilePath.GetBasicUnitPriceAggregate(), (c, t) => { });
            var construction = Estimate.Open().Construction;
            var kind = construction.UnitPriceKind;
            // The kinds are set to the same 2024/04 rev 1 and category 01 that the master file
            // paths use; with any other values the files above would not be the ones opened.
            kind.MachineLoss = new MachineLossUnitPriceKindEntity(new MachineLossYearElement("2024"), new MachineLossMonthElement("04"), new MachineLossRevisionElement(1), new MachineLossCategoryCodeElement("01"));
            kind.Correction = new CorrectionUnitPriceKindEntity(new CorrectionYearElement("2024"), new CorrectionMonthElement("04"), new CorrectionRevisionElement(1));
            kind.ExpenseKindAggregate = new ExpenseKindAggregateUnitPriceKindEntity(new ExpenseKindAggregateYearElement("2024"), new ExpenseKindAggregateMonthElement("04"), new ExpenseKindAggregateRevisionElement(1));
            // Adds a yardstick rounding rule of the default price-table type to the estimate's
            // rounding settings.
            construction.RoundSetting.Yardsticks.Add(new YardstickRoundSettingEntity { PriceTableType = PriceTableType.Default });
            // Reset comes after the kinds are set and the files written. Both searches in the
            // tests go through these two accessors.
            construction.BasicUnitPriceAccessor.Reset();
            construction.PriceTableAccessor.Reset();
            construction.ExistsUnitPriceKindDB.Value = true;
            // The tests go on with the manager App holds after this call, which is what the method
            // returns rather than a manager built from construction.
            App.ReflectConstruction(construction, string.Empty);

            // The shown heading is 土工 and the selected row is its first child, 砕石. Add places new
            // stacks under the shown heading, and overwrite mode starts from the selected row.
            var heading = construction.StackNodes.Select(x => x.Stack).OfType<ClassificationStackEntity>().First(x => x.Name.Value == "土工");
            construction.RpDisplayStackId.Value = heading.StackId;
            construction.RpSelectedStackId.Value = construction.StackNodes.GetChildStacks(heading.StackId).First().StackId;
            return App.RpConstructionManager.Value;
        }

        /// <summary>
        /// The basic unit price selection as KisoTankaSearchResultViewModel finds a row and
        /// BasicUnitPriceRegistManager.Register makes its stack (the manager itself takes the
        /// screen's rows, whose colours need WPF, so it cannot load under Mono): the stack carries
        /// the catalogue's name, price and unit and goes under the shown heading.
        /// </summary>
        [SQLiteFact]
        public void AFoundBasicUnitPriceBecomesAStackUnderTheShownHeading()
        {
            TestFolder.Reset();
            App.LoadSettings();
            BasicUnitPriceMasters();
            var manager = OpenWithMasters();
            var construction = manager.Construction;

            // The keyword is written in half-width kana while the catalogue name is full-width.
            // The single hit is 生コンクリート.
            var found = Assert.Single(construction.BasicUnitPriceAccessor.GetBasicUnitPriceListBySearch("ｺﾝｸﾘｰﾄ", CancellationToken.None));
            var stack = Assert.IsType<BasicUnitPriceStackEntity>(found.BasicUnitPriceInformation.CreateStack(manager.StackManager, null));
            // The new stack is added after the heading's existing row, so the order checked below
            // is 砕石, then 生コンクリート.
            manager.StackManager.Add(construction.RpDisplayStackId.Value, stack);

            Assert.Equal(new[] { "砕石", "生コンクリート" }, construction.StackNodes.GetChildStacks(construction.RpDisplayStackId.Value).OfType<StackEntity>().Select(x => x.Name.Value));
            // UnitPrice holds text, so it is parsed before it is compared with the catalogue's
            // 15000.
            Assert.Equal(15000m, decimal.Parse(stack.UnitPrice.Value));
            Assert.Equal("m3", stack.Unit.Value);
        }

        /// <summary>
        /// The basic unit price registration as KisoTankaSentakuViewModelBase.Entry joins it around
        /// Register (made and added as the test above does): the step, closed under the reason
        /// Register gives in add mode, is the added stack that Entry records, and undo removes it.
        /// </summary>
        [SQLiteFact]
        public void ARegisteredBasicUnitPriceClosesAnAddStackStepThatUndoRemoves()
        {
            TestFolder.Reset();
            App.LoadSettings();
            BasicUnitPriceMasters();
            var manager = OpenWithMasters();
            var construction = manager.Construction;
            var found = Assert.Single(construction.BasicUnitPriceAccessor.GetBasicUnitPriceListBySearch("ｺﾝｸﾘｰﾄ", CancellationToken.None));

            // Everything between StartTransactionMode and ExitTransactionMode with the same id
            // becomes one undo step.
            var id = UndoRedo.StartTransactionMode();
            manager.StackManager.Add(construction.RpDisplayStackId.Value, found.BasicUnitPriceInformation.CreateStack(manager.StackManager, null));
            UndoRedo.ExitTransactionMode(id, AddUndoStackReasonType.AddOrExchangeBasicUnitPrice, new UndoRedoStackView(DocumentViewType.Stack, DocumentViewType.Stack));

            // Undo returns AddStack, not the AddOrExchangeBasicUnitPrice reason passed to
            // ExitTransactionMode. After the undo, only 砕石 remains under the heading.
            Assert.Equal(AddUndoStackReasonType.AddStack, UndoRedo.Undo());
            Assert.Equal(new[] { "砕石" }, construction.StackNodes.GetChildStacks(construction.RpDisplayStackId.Value).OfType<StackEntity>().Select(x => x.Name.Value));
        }

        /// <summary>
        /// The price table selection as DaikaSentakuTableViewModel's search and
        /// DaikaSentakuViewModel's RcRegistrationButton join it: a keyword finds the yardstick, the
        /// manager builds and prices its table for the estimate's standard (its one row the
        /// catalogue's concrete, 0.5 m3 at 15000) and registers it, with its row, under the shown
        /// heading.
        /// </summary>
        [SQLiteFact]
        public void AFoundPriceTableIsPricedAndRegisteredUnderTheShownHeading()
        {
            TestFolder.Reset();
            App.LoadSettings();
            BasicUnitPriceMasters();
            PriceTableMasters();
            var manager = OpenWithMasters();
            var construction = manager.Construction;
            var standard = construction.UnitPriceKind.SelectedPriceTableStandard;
            // The year, month and revision come from the estimate's selected standard, so the
            // selection uses the same 2024/04 rev 1 files the masters wrote.
            var years = new YearMonthRevisionListItemViewModel(standard.PriceTableStandardYear.Value, standard.PriceTableStandardMonth.Value, standard.PriceTableStandardRevision.Value);

            // Searching by keyword under the estimate's standard returns exactly one hit, Y1.
            var hit = Assert.Single(construction.PriceTableAccessor.GetPriceTableListBySearch(standard, "型枠", CancellationToken.None));
            var item = new PriceTableListItemViewModel(new PriceTableListItemAdapter(hit, null), years);
            var selection = new PriceTableSelectionManager(manager.StackManager);
            // Builds and prices the table for Y1; RegistToDocument(false) then adds it under the
            // shown heading and returns the new stack.
            selection.CreateNewPriceTable(new SelectionStandard(years), item.ToStandardCategoryEntity(), item.ToPriceTableListValueEntity());
            var yardstick = Assert.IsType<YardstickStackEntity>(selection.RegistToDocument(false));

            Assert.Equal("Y1", yardstick.YardstickCode.Value);
            Assert.Equal(7500m, decimal.Parse(yardstick.UnitPrice.Value));
            Assert.Equal(new[] { "砕石", "型枠" }, construction.StackNodes.GetChildStacks(construction.RpDisplayStackId.Value).OfType<StackEntity>().Select(x => x.Name.Value));
            // The yardstick stack holds exactly one child: the concrete constitution row, with
            // quantity 0.5 and unit price 15000.
            var row = Assert.IsType<BasicUnitPriceStackEntity>(Assert.Single(construction.StackNodes.GetChildStacks(yardstick.StackId)));
            Assert.Equal(("生コンクリート", 0.5m, 15000m), (row.Name.Value, decimal.Parse(row.SourceQuantity.Value), decimal.Parse(row.UnitPrice.Value)));
        }
        /// <summary>
        /// Several tables registered at once in overwrite mode (RcTemporaryRegistrationButton):
        /// the first takes the selected row's place and keeps its quantity, the one past the last
        /// row is added after it.
        /// </summary>
        [SQLiteFact]
        public void TablesRegisteredInOverwriteModeReplaceFromTheSelectedRow()
        {
            TestFolder.Reset();
            App.LoadSettings();
            BasicUnitPriceMasters();
            PriceTableMasters();
            var manager = OpenWithMasters();
            var construction = manager.Construction;
            var standard = construction.UnitPriceKind.SelectedPriceTableStandard;
            var years = new YearMonthRevisionListItemViewModel(standard.PriceTableStandardYear.Value, standard.PriceTableStandardMonth.Value, standard.PriceTableStandardRevision.Value);
            var item = new PriceTableListItemViewModel(new PriceTableListItemAdapter(construction.PriceTableAccessor.GetPriceTableListBySearch(standard, "型枠", CancellationToken.None).Single(), null), years);

            // The same table is passed twice. Under 土工 the selected row 砕石 is the only child, so
            // the first table takes its place and the second falls past the last row and is added
            // after it.
            var stacks = new PriceTableSelectionManager(manager.StackManager).TemporaryMultiRegistToDocument(years, new[] { item, item }, Privizo.Common.StackEditMode.Overwrite).ToArray();

            Assert.Equal(2, stacks.Length);
            var rows = construction.StackNodes.GetChildStacks(construction.RpDisplayStackId.Value).OfType<YardstickStackEntity>().ToArray();
            // 砕石 is gone: both children are now 型枠 yardsticks.
            Assert.Equal(new[] { "型枠", "型枠" }, construction.StackNodes.GetChildStacks(construction.RpDisplayStackId.Value).OfType<StackEntity>().Select(x => x.Name.Value));
            // The first keeps 砕石's quantity of 3; the added one has quantity 1.
            Assert.Equal(new[] { 3m, 1m }, rows.Select(x => decimal.Parse(x.SourceQuantity.Value)));
        }
    }
}
