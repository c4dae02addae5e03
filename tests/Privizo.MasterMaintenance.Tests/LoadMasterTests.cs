/*
 * Runs each master kind's model on a workbook that Book writes in that reader's layout, with the
 * arguments the maintenance page passes, then counts the rows the model left in MariaDB. Kinds
 * pairs each reader name with a load action and a COUNT query. The theory writes a workbook when
 * the reader has a layout, calls the action and requires a count of at least 1. Two further tests
 * check that a reader error leaves the category table empty, and that duplicating yardstick common
 * tables copies every table, remark and cell row to the other category. The collection attribute
 * makes these tests run one after another with the other tests in the MariaDB collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Tests;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Xunit;

namespace Privizo.MasterMaintenance.Tests
{
    /// <summary>
    /// Each master kind: a workbook in its reader's layout goes through the model the page calls
    /// (with the page's arguments), and its rows are found in MariaDB.
    /// </summary>
    [Collection("MariaDB")]
    public class LoadMasterTests
    {
        /// <summary>
        /// The SQL in Kinds and in the tests below writes the year as the literal '2097', so a
        /// change here must be made there too.
        /// </summary>
        internal const string Year = "2097";
        /// <summary>
        /// Month and revision go with Year to every yearly model, but the queries filter on the
        /// year alone.
        /// </summary>
        internal const string Month = "01";
        internal const short Revision = 1;
        /// <summary>
        /// The user code passed to every model that takes one.
        /// </summary>
        private const int User = 951;

        /// <summary>
        /// Passed to the models that take a timestamp; no query checks it.
        /// </summary>
        private static readonly DateTime Now = new DateTime(2024, 4, 1, 9, 0, 0);

        /// <summary>
        /// Maps each reader name to the load the page runs and a COUNT(*) query for a row the
        /// workbook supplies. The models are called in several shapes: Load with arguments, or a
        /// constructor followed by Load, Execute or a named method. For ExpenseKindAggregateExcel
        /// and RoundSettingExcel only the constructor is called, so their query finds rows only if
        /// the constructor writes them. Several queries join two tables, so both must be filled.
        /// PriceTableOrdererCategoryExcel multiplies two counts, giving 0 unless both tables hold
        /// PO01. PriceTableHierarchyExcel joins the table to itself to check that CP01's parent row
        /// is named 土工.
        /// </summary>
        private static readonly Dictionary<string, (Action<string> load, string sql)> Kinds = new Dictionary<string, (Action<string>, string)>
        {
            // UnitModel.Load takes a list of paths and no timestamp; the count passes when M_Units
            // holds m or kg.
            ["UnitExcel"] = (path => new UnitModel().Load(new List<string> { path }, new UnitExcelVersion(), User),
                "SELECT COUNT(*) FROM M_Units WHERE Unit IN ('m', 'kg')"),
            ["LicenseDistrictExcel"] = (path => new LoadLicenseDistrictModel().Load(path, new LicenseDistrictExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM M_LicenseDistricts WHERE LicenseDistrictCode = 'LD01' AND LicenseDistrictName = '関東' AND ProjectKindCode = 0"),
            ["NotificationExcel"] = (path => new LoadNotificationModel().Load(path, new NotificationExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM M_Notifications WHERE NotificationCode = 'N001' AND Subject = '新年度版のお知らせ' AND Contents = '新しい単価を公開しました'"),
            ["OrdererExcel"] = (path => new LoadOrdererModel().Load(path, new OrdererExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM M_Orderers MO JOIN C_LicenseDistrictsToOrderers C ON C.OrdererCode = MO.OrdererCode WHERE MO.OrdererCode = 'OR01' AND MO.OrdererName = '横浜市' AND C.LicenseDistrictCode = 'LD01'"),
            ["PDFParserExcel"] = (path => new LoadPDFParserModel().Load(path, new PDFParserExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM M_PDFParsers MP JOIN C_OrderersToPDFParsers C ON C.PDFParserType = MP.PDFParserType WHERE MP.PDFParserType = 7 AND C.OrdererCode = 'OR01'"),
            ["BasicUnitPriceCategoryExcel"] = (path => new LoadBasicUnitPriceCategoryModel().Load(Year, Month, Revision, path, new BasicUnitPriceCategoryExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM M_BasicUnitPriceCategories WHERE BasicUnitPriceYear = '2097' AND BasicUnitPriceCategoryCode = 'BC01' AND BasicUnitPriceCategoryName = '土木資材'"),
            ["ExpenseKindCategoryExcel"] = (path => new LoadExpenseKindCategoryModel().Load(Year, Month, Revision, path, new ExpenseKindCategoryExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM M_ExpenseKindCategories WHERE ExpenseKindYear = '2097' AND ExpenseKindCategoryCode = 'EC01'"),
            ["MachineLossCategoryExcel"] = (path => new LoadMachineLossCategoryModel().Load(Year, Month, Revision, path, new MachineLossCategoryExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM M_MachineLossCategories WHERE MachineLossYear = '2097' AND MachineLossCategoryCode = 'ML01'"),
            ["ReportCategoryExcel"] = (path => new LoadReportCategoryModel().Load(Year, Month, Revision, path, new ReportCategoryExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM M_ReportCategories WHERE ReportYear = '2097' AND ReportCategoryCode = 'RC01'"),
            ["StackAreaOrdererCategoryExcel"] = (path => new LoadStackAreaOrdererCategoryModel(Year, Month, Revision, path, new StackAreaOrdererCategoryExcelVersion(), User, Now).Execute(),
                "SELECT COUNT(*) FROM M_StackAreaOrdererCategories WHERE StackAreaYear = '2097' AND StackAreaOrdererCategoryCode = 'SO01'"),
            ["CorrectionCodeExcel"] = (path => new LoadCorrectionCodeModel(path, new CorrectionCodeExcelVersion(), User).LoadCorrectionCodes(),
                "SELECT COUNT(*) FROM M_CorrectionCodes MC JOIN M_CorrectionTargetBasicUnitPriceTypes T ON T.CorrectionCode = MC.CorrectionCode WHERE MC.CorrectionCode = 'CR001' AND MC.PriorityOrder = 3"),
            ["SiteClosingCorrectionAccomplishCodeExcel"] = (path => new LoadSiteClosingCorrectionAccomplishCodeModel(path, new SiteClosingCorrectionAccomplishCodeExcelVersion(), User).LoadSiteClosingCorrectionAccomplishCodes(),
                "SELECT COUNT(*) FROM M_SiteClosingCorrectionAccomplishCodes WHERE AccomplishCode = 'AC01' AND AccomplishName = '4週8休'"),
            ["PriceTableOrdererCategoryExcel"] = (path => new PriceTableOrdererCategoryModel().Load(Year, Month, Revision, path, new PriceTableOrdererCategoryExcelVersion(), User, Now),
                "SELECT (SELECT COUNT(*) FROM M_PriceTableOrdererCategories WHERE PriceTableYear = '2097' AND PriceTableOrdererCategoryCode = 'PO01') * (SELECT COUNT(*) FROM M_YardstickOrdererCategories WHERE YardstickYear = '2097' AND YardstickOrdererCategoryCode = 'PO01')"),
            ["PriceTableStandardCategoryExcel"] = (path => new PriceTableStandardCategoryModel().Load(Year, Month, Revision, "PO01", path, new PriceTableStandardCategoryExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM M_ConstructionPackageStandardCategories WHERE ConstructionPackageYear = '2097' AND ConstructionPackageOrdererCategoryCode = 'PO01' AND ConstructionPackageStandardCategoryCode = 'PS01'"),
            ["PriceTableHierarchyExcel"] = (path => new PriceTableHierarchyModel().Load(Year, Month, Revision, "PO01", "PS01", path, new PriceTableHierarchyExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM M_PriceTableHierarchies C JOIN M_PriceTableHierarchies P ON P.Node = C.ParentNode AND P.PriceTableYear = C.PriceTableYear AND P.PriceTableStandardCategoryCode = C.PriceTableStandardCategoryCode WHERE C.PriceTableYear = '2097' AND C.PriceTableCode = 'CP01' AND P.CategoryName = '土工'"),
            ["ExpenseKindHierarchyExcel"] = (path => new LoadExpenseKindHierarchyModel().Load(Year, Month, Revision, "EC01", path, new ExpenseKindHierarchyExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM M_ExpenseKindHierarchies WHERE ExpenseKindYear = '2097' AND ExpenseKindCategoryCode = 'EC01' AND ExpenseKindCode = 'E001'"),
            ["BasicUnitPriceHierarchyExcel"] = (path =>
                {
                    // This kind needs two steps on one model. ReadExcel parses the workbook and
                    // Load writes what it parsed, so Load must come second.
                    var model = new LoadBasicUnitPriceHierarchyModel(Year, Month, Revision, "BC01", path, new BasicUnitPriceHierarchyExcelVersion(), User, Now);
                    // Wait blocks until the task ends and rethrows a failure wrapped in
                    // AggregateException. CancellationToken.None means the step is never
                    // cancelled.
                    model.ReadExcel(System.Threading.CancellationToken.None).Wait();
                    // Writes the parsed rows into the basic unit price hierarchy of category BC01.
                    model.Load(System.Threading.CancellationToken.None).Wait();
                },
                "SELECT COUNT(*) FROM M_BasicUnitPriceHierarchies WHERE BasicUnitPriceYear = '2097' AND BasicUnitPriceCategoryCode = 'BC01' AND BasicUnitPriceCode = 'B001'"),
            ["StackAreaExcel"] = (path => new LoadStackAreaModel(Year, Month, Revision, "SO01", path, new StackAreaExcelVersion(), User).Execute(),
                "SELECT COUNT(*) FROM M_StackAreas A JOIN M_StackAreaHierarchies H ON H.StackAreaCode = A.StackAreaCode AND H.StackAreaYear = A.StackAreaYear WHERE A.StackAreaYear = '2097' AND A.StackAreaCode = 'SA01' AND A.StackAreaName = '本工事'"),
            ["UnitPriceDistrictExcel"] = (path => new LoadUnitPriceDistrictModel().Load(path, new UnitPriceDistrictExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM M_UnitPriceDistricts D JOIN C_OrderersToUnitPriceDistricts C ON C.UnitPriceDistrictCode = D.UnitPriceDistrictCode WHERE D.UnitPriceDistrictCode = 'UD01' AND C.OrdererCode = 'OR01'"),
            ["SiteClosingCorrectionOrdererCategoryExcel"] = (path => new LoadSiteClosingCorrectionOrdererCategoryModel(Year, Month, Revision, path, new SiteClosingCorrectionOrdererCategoryExcelVersion(), User, Now).Execute(),
                "SELECT COUNT(*) FROM M_SiteClosingCorrectionOrdererCategories WHERE SiteClosingCorrectionYear = '2097' AND SiteClosingCorrectionOrdererCategoryCode = 'SC01' AND EstimateAreaEnabled = 1"),
            ["BasicUnitPriceAggregateExcel"] = (path => new LoadBasicUnitPriceAggregateModel(path, new BasicUnitPriceAggregateExcelVersion(), User, Now).LoadBasicUnitPriceAggregate(),
                "SELECT COUNT(*) FROM M_BasicUnitPriceAggregates A JOIN C_OriginalBasicUnitPricesToAggregates O ON O.BasicUnitPriceAggregateCategoryCode = A.BasicUnitPriceAggregateCategoryCode WHERE A.BasicUnitPriceAggregateCategoryCode = 'BA01' AND O.DefaultSetting = 1"),
            ["BasicUnitPriceToAggregateExcel"] = (path => new LoadBasicUnitPriceToAggregateModel(Year, Month, Revision, "BC01", path, new BasicUnitPriceToAggregateExcelVersion()).LoadBasicUnitPricesToAggregates(),
                "SELECT COUNT(*) FROM C_BasicUnitPricesToAggregates WHERE BasicUnitPriceYear = '2097' AND BasicUnitPriceCategoryCode = 'BC01' AND BasicUnitPriceAggregateCategoryCode IN ('BA01', 'BA02')"),
            ["ExpenseKindAggregateExcel"] = (path => new LoadExpenseKindAggregateModel(Year, Month, Revision, path, new ExpenseKindAggregateExcelVersion(), User),
                "SELECT COUNT(*) FROM M_ExpenseKindAggregates A JOIN M_ExpenseKindAggregatePDFMatchingRegularExpressions R ON R.ExpenseKindAggregateCode = A.ExpenseKindAggregateCode AND R.ExpenseKindAggregateYear = A.ExpenseKindAggregateYear WHERE A.ExpenseKindAggregateYear = '2097' AND A.ExpenseKindAggregateCode = 'EA01'"),
            ["OrdererRoundSettingExcel"] = (path => new LoadOrdererRoundSettingModel().Load(path, new OrdererRoundSettingExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM C_OrderersToRoundSettings WHERE OrdererCode = 'OR01' AND RoundSettingCode = 'RS01'"),
            ["ReportExcel"] = (path => new LoadReportModel(Year, Month, Revision, "RC01", new List<string> { path }, new ReportExcelVersion(), User).Load(),
                "SELECT COUNT(*) FROM M_Reports R JOIN M_ReportConstitutions C ON C.ReportCode = R.ReportCode AND C.ReportYear = R.ReportYear WHERE R.ReportYear = '2097' AND R.ReportCode = 'R001'"),
            ["ConstructionPackageStandardAreaBasicUnitPriceExcel"] = (path => new LoadConstructionPackageStandardAreaBasicUnitPriceModel(path, new ConstructionPackageStandardAreaBasicUnitPriceExcelVersion(), Year, Month, Revision, "PO01", "PS01", User, Now).Load(),
                "SELECT COUNT(*) FROM M_ConstructionPackageStandardAreaBasicUnitPrices WHERE ConstructionPackageYear = '2097' AND StandardAreaBasicUnitPriceCode = 'B001' AND StandardAreaBasicUnitPrice = '1200'"),
            ["ConstructionPackageFormulaExcel"] = (path => new LoadConstructionPackageFormulaModel().Load(Year, Month, Revision, "PO01", "PS01", new List<string> { path }, new ConstructionPackageFormulaExcelVersion(), User),
                "SELECT COUNT(*) FROM M_ConstructionPackageFormulaTypes T JOIN M_ConstructionPackageFormulas F ON F.FormulaType = T.FormulaType AND F.ConstructionPackageYear = T.ConstructionPackageYear WHERE T.ConstructionPackageYear = '2097' AND T.FormulaTypeName = '支給品費' AND F.Formula = 'P*Q'"),
            ["ExpenseKindCommonTableExcel"] = (path => new LoadExpenseKindCommonTableModel().Load(Year, Month, Revision, "EC01", new List<string> { path }, new ExpenseKindCommonTableExcelVersion(), User),
                "SELECT COUNT(*) FROM M_ExpenseKindCommonTables T JOIN M_ExpenseKindCommonTableCells C ON C.CommonTableCode = T.CommonTableCode AND C.ExpenseKindYear = T.ExpenseKindYear WHERE T.ExpenseKindYear = '2097' AND T.CommonTableCode = 'T004' AND C.CommonTableCellValue = '率'"),
            ["YardstickPDFConditionExcel"] = (path => new LoadYardstickPDFConditionModel(Year, Month, Revision, "PO01", "PS01", new List<string> { path }, new YardstickPDFConditionExcelVersion(), User).Execute(),
                "SELECT COUNT(*) FROM M_YardstickPDFConditions P JOIN M_YardstickPDFConditionDetails D ON D.YardstickCode = P.YardstickCode AND D.YardstickYear = P.YardstickYear WHERE P.YardstickYear = '2097' AND P.YardstickCode = 'Y001' AND D.ConditionSequence = 1 AND D.ConditionTitleRegex = '^施工規模'"),
            ["RoundSettingExcel"] = (path => new LoadRoundSettingModel(path, new RoundSettingExcelVersion(), User, Now),
                "SELECT COUNT(*) FROM M_RoundSettings S JOIN M_RoundSettingDetails D ON D.RoundSettingCode = S.RoundSettingCode WHERE S.RoundSettingCode = 'RS01' AND S.RoundSettingName = '標準端数'"),
            ["MachineOperationExcel"] = (path => new LoadMachineOperationModel(Year, Month, Revision, "PO01", "PS01", new List<string> { path }, new MachineOperationExcelVersion(), User).Load(),
                "SELECT COUNT(*) FROM M_MachineOperations WHERE MachineOperationYear = '2097' AND MachineOperationCode = 'M001' AND MachineOperationDisplayCode = 'M-1'"),
            ["ConstructionPackageExcel"] = (path => new LoadConstructionPackageModel(Year, Month, Revision, "PO01", "PS01", new List<string> { path }, new ConstructionPackageExcelVersion(), User, Now).Load(),
                "SELECT COUNT(*) FROM M_ConstructionPackages WHERE ConstructionPackageYear = '2097' AND ConstructionPackageCode = 'CP01' AND ConstructionPackageDisplayCode = 'CP-1'"),
            ["ExpenseKindExcel"] = (path => new LoadExpenseKindModel().Load(Year, Month, Revision, "EC01", new List<string> { path }, new ExpenseKindExcelVersion(), User),
                "SELECT COUNT(*) FROM M_ExpenseKinds K JOIN M_ExpenseKindConstitutions C ON C.ExpenseKindCode = K.ExpenseKindCode AND C.ExpenseKindYear = K.ExpenseKindYear WHERE K.ExpenseKindYear = '2097' AND K.ExpenseKindCode = 'E001'"),
            ["MachineOperationPDFConditionExcel"] = (_ => new LoadMachineOperationPDFConditionModel(Year, Month, Revision, "PO01", "PS01", new List<string> { PDFCondition("機械運転", new MachineOperationPDFConditionExcelVersion()) }, new MachineOperationPDFConditionExcelVersion(), User).Execute(),
                "SELECT COUNT(*) FROM M_MachineOperationPDFConditions P JOIN M_MachineOperationPDFConditionDetails D ON D.MachineOperationCode = P.MachineOperationCode AND D.MachineOperationYear = P.MachineOperationYear WHERE P.MachineOperationYear = '2097' AND P.MachineOperationCode = 'X001' AND D.ConditionTitleRegex = '^施工規模'"),
            ["ConstructionPackagePDFConditionExcel"] = (_ => new LoadConstructionPackagePDFConditionModel(Year, Month, Revision, "PO01", "PS01", new List<string> { PDFCondition("施工パッケージ", new ConstructionPackagePDFConditionExcelVersion()) }, new ConstructionPackagePDFConditionExcelVersion(), User).Execute(),
                "SELECT COUNT(*) FROM M_ConstructionPackagePDFConditions P JOIN M_ConstructionPackagePDFConditionDetails D ON D.ConstructionPackageCode = P.ConstructionPackageCode AND D.ConstructionPackageYear = P.ConstructionPackageYear WHERE P.ConstructionPackageYear = '2097' AND P.ConstructionPackageCode = 'X001' AND D.ConditionTitleRegex = '^施工規模'"),
            ["BasicUnitPriceMemoExcel"] = (path => new LoadBasicUnitPriceMemoModel(Year, Month, Revision, "BC02", new[] { path }, new BasicUnitPriceMemoExcelVersion(), User).Load(),
                "SELECT COUNT(*) FROM M_BasicUnitPrices P JOIN M_BasicUnitPriceDetails D ON D.BasicUnitPriceCode = P.BasicUnitPriceCode AND D.BasicUnitPriceYear = P.BasicUnitPriceYear WHERE P.BasicUnitPriceYear = '2097' AND P.BasicUnitPriceCode = 'B200' AND D.Remarks = '注記'"),
            ["BasicUnitPriceRateDetailExcel"] = (path => new LoadBasicUnitPriceRateDetailModel(Year, Month, Revision, "BC02", new[] { path }, new BasicUnitPriceRateDetailExcelVersion(), User).Load(),
                "SELECT COUNT(*) FROM M_RateDetails WHERE BasicUnitPriceYear = '2097' AND BasicUnitPriceCode = 'B300' AND RateFormula = 'P*0.5'"),
            ["BasicUnitPriceSundryExpenseExcel"] = (path => new LoadBasicUnitPriceSundryExpenseModel(Year, Month, Revision, "BC02", new[] { path }, new BasicUnitPriceSundryExpenseExcelVersion(), User).Load(),
                "SELECT COUNT(*) FROM M_SundryExpenseRates WHERE BasicUnitPriceYear = '2097' AND BasicUnitPriceCode = 'B400' AND Rate = 7"),
            ["MachineOperationCommonTableExcel"] = (path => new LoadMachineOperationCommonTableModel().Load(Year, Month, Revision, "PO01", "PS01", new List<string> { path }, new MachineOperationCommonTableExcelVersion(), User),
                "SELECT COUNT(*) FROM M_MachineOperationCommonTables T JOIN M_MachineOperationCommonTableCells C ON C.CommonTableCode = T.CommonTableCode AND C.MachineOperationYear = T.MachineOperationYear WHERE T.MachineOperationYear = '2097' AND T.CommonTableCode = 'T002' AND C.CommonTableCellValue = '時間'"),
            ["ConstructionPackageCommonTableExcel"] = (path => new LoadConstructionPackageCommonTableModel().Load(Year, Month, Revision, "PO01", "PS01", new List<string> { path }, new ConstructionPackageCommonTableExcelVersion(), User),
                "SELECT COUNT(*) FROM M_ConstructionPackageCommonTables T JOIN M_ConstructionPackageCommonTableCells C ON C.CommonTableCode = T.CommonTableCode AND C.ConstructionPackageYear = T.ConstructionPackageYear WHERE T.ConstructionPackageYear = '2097' AND T.CommonTableCode = 'T003' AND C.CommonTableCellValue = '係数'"),
            ["BasicUnitPriceToCorrectionExcel"] = (path => new LoadBasicUnitPriceToCorrectionModel(new FilePathElement(path), new BasicUnitPriceToCorrectionExcelVersion(), new BasicUnitPriceYearElement(Year), new BasicUnitPriceMonthElement(Month), new BasicUnitPriceRevisionElement(Revision), new BasicUnitPriceCategoryCodeElement("BC01")).Load(),
                "SELECT COUNT(*) FROM C_BasicUnitPricesToCorrections WHERE BasicUnitPriceYear = '2097' AND BasicUnitPriceCategoryCode = 'BC01' AND BasicUnitPriceCode = 'B002' AND CorrectionCode = 'H001' AND DefaultSettingValue = '20'"),
            ["BasicUnitPriceToExpenseKindAggregateExcel"] = (path => new LoadBasicUnitPriceToExpenseKindAggregateModel(new FilePathElement(path), new BasicUnitPriceToExpenseKindAggregateExcelVersion(), new BasicUnitPriceYearElement(Year), new BasicUnitPriceMonthElement(Month), new BasicUnitPriceRevisionElement(Revision), new BasicUnitPriceCategoryCodeElement("BC01")).Load(),
                "SELECT COUNT(*) FROM C_BasicUnitPricesToExpenseKindAggregates WHERE BasicUnitPriceYear = '2097' AND BasicUnitPriceCategoryCode = 'BC01' AND BasicUnitPriceCode = 'B001' AND ExpenseKindAggregateCode = 'EA01' AND DefaultSetting = 1"),
            ["YardstickToCorrectionExcel"] = (path => new LoadYardstickToCorrectionModel(new FilePathElement(path), new YardstickToCorrectionExcelVersion(), new YardstickYearElement(Year), new YardstickMonthElement(Month), new YardstickRevisionElement(Revision), new YardstickOrdererCategoryCodeElement("PO01"), new YardstickStandardCategoryCodeElement("PS01")).Load(),
                "SELECT COUNT(*) FROM C_YardsticksToCorrections WHERE YardstickYear = '2097' AND YardstickStandardCategoryCode = 'PS01' AND YardstickCode = 'Y001' AND CorrectionCode = 'H002' AND DefaultSettingValue = '16'"),
            ["YardstickToExpenseKindAggregateExcel"] = (path => new LoadYardstickToExpenseKindAggregateModel(new FilePathElement(path), new YardstickToExpenseKindAggregateExcelVersion(), new YardstickYearElement(Year), new YardstickMonthElement(Month), new YardstickRevisionElement(Revision), new YardstickOrdererCategoryCodeElement("PO01"), new YardstickStandardCategoryCodeElement("PS01")).Load(),
                "SELECT COUNT(*) FROM C_YardsticksToExpenseKindAggregates WHERE YardstickYear = '2097' AND YardstickStandardCategoryCode = 'PS01' AND YardstickCode = 'Y001' AND ExpenseKindAggregateCode = 'EA02' AND DefaultSetting = 1"),
            ["MachineOperationToCorrectionExcel"] = (path => new LoadMachineOperationToCorrectionModel(new FilePathElement(path), new MachineOperationToCorrectionExcelVersion(), new MachineOperationYearElement(Year), new MachineOperationMonthElement(Month), new MachineOperationRevisionElement(Revision), new MachineOperationOrdererCategoryCodeElement("PO01"), new MachineOperationStandardCategoryCodeElement("PS01")).Load(),
                "SELECT COUNT(*) FROM C_MachineOperationsToCorrections WHERE MachineOperationYear = '2097' AND MachineOperationStandardCategoryCode = 'PS01' AND MachineOperationCode = 'M001' AND CorrectionCode = 'H003' AND DefaultSettingValue = '17'"),
            ["MachineOperationToExpenseKindAggregateExcel"] = (path => new LoadMachineOperationToExpenseKindAggregateModel(new FilePathElement(path), new MachineOperationToExpenseKindAggregateExcelVersion(), new MachineOperationYearElement(Year), new MachineOperationMonthElement(Month), new MachineOperationRevisionElement(Revision), new MachineOperationOrdererCategoryCodeElement("PO01"), new MachineOperationStandardCategoryCodeElement("PS01")).Load(),
                "SELECT COUNT(*) FROM C_MachineOperationsToExpenseKindAggregates WHERE MachineOperationYear = '2097' AND MachineOperationStandardCategoryCode = 'PS01' AND MachineOperationCode = 'M001' AND ExpenseKindAggregateCode = 'EA03' AND DefaultSetting = 1"),
            ["ConstructionPackageToCorrectionExcel"] = (path => new LoadConstructionPackageToCorrectionModel(new FilePathElement(path), new ConstructionPackageToCorrectionExcelVersion(), new ConstructionPackageYearElement(Year), new ConstructionPackageMonthElement(Month), new ConstructionPackageRevisionElement(Revision), new ConstructionPackageOrdererCategoryCodeElement("PO01"), new ConstructionPackageStandardCategoryCodeElement("PS01")).Load(),
                "SELECT COUNT(*) FROM C_ConstructionPackagesToCorrections WHERE ConstructionPackageYear = '2097' AND ConstructionPackageStandardCategoryCode = 'PS01' AND ConstructionPackageCode = 'CP01' AND CorrectionCode = 'H004' AND DefaultSettingValue = '18'"),
            ["ConstructionPackageToExpenseKindAggregateExcel"] = (path => new LoadConstructionPackageToExpenseKindAggregateModel(new FilePathElement(path), new ConstructionPackageToExpenseKindAggregateExcelVersion(), new ConstructionPackageYearElement(Year), new ConstructionPackageMonthElement(Month), new ConstructionPackageRevisionElement(Revision), new ConstructionPackageOrdererCategoryCodeElement("PO01"), new ConstructionPackageStandardCategoryCodeElement("PS01")).Load(),
                "SELECT COUNT(*) FROM C_ConstructionPackagesToExpenseKindAggregates WHERE ConstructionPackageYear = '2097' AND ConstructionPackageStandardCategoryCode = 'PS01' AND ConstructionPackageCode = 'CP01' AND ExpenseKindAggregateCode = 'EA04' AND DefaultSetting = 1"),
        };

        /// <summary>The yardstick PDF-condition layout, which the other two PDF-condition readers share but for the code's label and the version.</summary>
        private static string PDFCondition(string itemName, BaseExcelVersion version) =>
            Book.Write("YardstickPDFConditionExcel", $"基本情報 | A1={itemName}コード（内部用） | B1=X001", $"バージョン | B1={version.Name}");

        /// <summary>
        /// One theory case per Kinds key, whether or not the reader has a layout.
        /// </summary>
        public static IEnumerable<object[]> KindNames => Kinds.Keys.Select(k => new object[] { k });

        /// <summary>
        /// Each master kind runs as its own case, named by its reader.
        /// </summary>
        [Theory]
        [MemberData(nameof(KindNames))]
        public void WorkbookOfEachMasterKindLandsInMariaDB(string reader)
        {
            // Kinds without a layout in layouts.txt get a null path. The two PDF-condition kinds
            // ignore the argument and write their own workbook from the yardstick layout through
            // PDFCondition.
            var path = Book.Readers.Any(x => (string)x[0] == reader) ? Book.Write(reader) : null;

            // Runs the model as the page would; any exception fails the case.
            Kinds[reader].load(path);

            // Requires at least one row rather than an exact count, so rows left by earlier runs
            // under the same key do not fail it. The reader name is the failure message.
            Assert.True(Db.Scalar<long>(Kinds[reader].sql) >= 1, reader);
        }

        /// <summary>
        /// The load must stop at the reader error with no category row of the year left in the
        /// table.
        /// </summary>
        [Fact]
        public void ReaderErrorLeavesTheMasterAsItWas()
        {
            // Empties the year first, so the count below can be nonzero only if the failed load
            // wrote something.
            Db.Execute("DELETE FROM M_BasicUnitPriceCategories WHERE BasicUnitPriceYear = '2097'");
            // Version 2 in the バージョン sheet makes the reader reject the workbook, as in the
            // UnitExcel case of ExcelReaderTests.
            var path = Book.Write("BasicUnitPriceCategoryExcel", "バージョン | B2=2");

            Assert.ThrowsAny<Exception>(() => new LoadBasicUnitPriceCategoryModel().Load(Year, Month, Revision, path, new BasicUnitPriceCategoryExcelVersion(), User, Now));
            // Nothing for the year remains after the failed load.
            Assert.Equal(0, Db.Scalar<long>("SELECT COUNT(*) FROM M_BasicUnitPriceCategories WHERE BasicUnitPriceYear = '2097'"));
        }

        [Fact]
        public void PastedCommonTablesCarryTheirRemarksAndCellsToTheOtherCategory()
        {
            // All three tables are emptied for the year, so the counts below come only from this
            // test's load and copy.
            Db.Execute("DELETE FROM M_YardstickCommonTables WHERE YardstickYear = '2097'");
            Db.Execute("DELETE FROM M_YardstickCommonTableRemarks WHERE YardstickYear = '2097'");
            Db.Execute("DELETE FROM M_YardstickCommonTableCells WHERE YardstickYear = '2097'");
            var model = new LoadYardstickCommonTableModel();
            // Loads the workbook's common tables into orderer category PO01 and standard category
            // PS01, month 01, revision 1.
            model.Load(Year, Month, Revision, "PO01", "PS01", new List<string> { Book.Write("YardstickCommonTableExcel") }, new YardstickCommonTableExcelVersion(), User);

            // Copies from PO01/PS01, month 01, revision 1 into PO02/PS02, month 02, revision 2 of
            // the same year.
            model.Duplicate(Year, Month, Revision, "PO01", "PS01", Year, "02", 2, "PO02", "PS02", User);

            // The same comparison is made for the tables, their remarks and their cells.
            foreach (var table in new[] { "M_YardstickCommonTables", "M_YardstickCommonTableRemarks", "M_YardstickCommonTableCells" })
            {
                // The source count takes every PS01 row of the year, which after the deletes are
                // only the loaded ones. The target count requires the copy's full key and table
                // code T001. For the counts to agree, every row must be copied under the new key
                // and all of the workbook's tables must be T001.
                Assert.Equal(
                    Db.Scalar<long>($"SELECT COUNT(*) FROM {table} WHERE YardstickYear = '2097' AND YardstickStandardCategoryCode = 'PS01'"),
                    Db.Scalar<long>($"SELECT COUNT(*) FROM {table} WHERE YardstickYear = '2097' AND YardstickMonth = '02' AND YardstickRevision = 2 AND YardstickOrdererCategoryCode = 'PO02' AND YardstickStandardCategoryCode = 'PS02' AND CommonTableCode = 'T001'"));
            }
        }
    }
}
