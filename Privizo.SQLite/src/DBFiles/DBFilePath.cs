/*
 * Paths of the master database files, relative to SQLite:InitialDirectory. The updaters (005) write
 * each file at this path and the DB-file classes read it from there. Every kind of file has its own
 * file name, which also names its schema script (SqliteTemplates) and is what SQLiteMigration
 * searches for; versioned files lie in folders named after their keys.
 */
using System.IO;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Every method returns a relative path and touches no file system, so callers join it to a
    /// root, as the DB-file classes do with SQLiteConfiguration.InitialDirectory. Unversioned files
    /// sit directly in that root, while versioned ones nest kind, year, month and revision, then
    /// any category codes.
    /// </summary>
    public static class DBFilePath
    {
        /// <summary>
        /// This extension is appended to every file name, the _BK backups included, so each path
        /// ends in .sqlite3.
        /// </summary>
        private const string Extension = ".sqlite3";

        /// <summary>
        /// Builds kind/year/month/revision/codes.../fileName.sqlite3 through Path.Combine, which
        /// uses the platform separator. With no codes, params passes an empty array, so only the
        /// four fixed folders come before the file.
        /// </summary>
        private static string Versioned(string kind, string fileName, string year, string month, short revision, params string[] codes)
        {
            // The array holds four fixed folders, the codes and one file name. Two codes give 2 +
            // 5 = 7 slots, with the codes at indexes 4 and 5 and the file at 6.
            var parts = new string[codes.Length + 5];
            parts[0] = kind;
            parts[1] = year;
            parts[2] = month;
            // Year and month are used verbatim and the revision gets no padding, so 4 and 04 name
            // different folders and revision 2 becomes folder 2.
            parts[3] = revision.ToString();
            // The codes keep their call order, so the first code becomes the outer folder, and
            // swapping the orderer and standard codes points to a different folder.
            codes.CopyTo(parts, 4);
            // The file name is written last, after any codes, so the file always sits in the
            // deepest folder.
            parts[parts.Length - 1] = fileName + Extension;
            // Path.Combine throws ArgumentNullException when any part is null, and a rooted part
            // discards every part before it.
            return Path.Combine(parts);
        }
        /// <summary>
        /// These files have no version keys and lie directly in the root, so each call returns only
        /// the file name.
        /// </summary>
        public static string GetMaster() => "Master" + Extension;
        public static string GetVersion() => "Version" + Extension;
        public static string GetNotification() => "Notification" + Extension;
        public static string GetPDF() => "PDF" + Extension;
        public static string GetLicense() => "License" + Extension;
        public static string GetRoundSetting() => "RoundSetting" + Extension;
        public static string GetCorrectionCode() => "CorrectionCode" + Extension;
        public static string GetSiteClosingCorrectionAccomplishCode() => "SiteClosingCorrectionAccomplishCode" + Extension;
        public static string GetBasicUnitPriceAggregate() => "BasicUnitPriceAggregate" + Extension;
        /// <summary>
        /// Backup names add _BK before the extension and sit in the same root beside their
        /// namesakes.
        /// </summary>
        public static string GetMasterBackup() => "Master_BK" + Extension;
        public static string GetCorrectionCodeBackup() => "CorrectionCode_BK" + Extension;
        public static string GetSiteClosingCorrectionAccomplishCodeBackup() => "SiteClosingCorrectionAccomplishCode_BK" + Extension;
        public static string GetBasicUnitPriceAggregateBackup() => "BasicUnitPriceAggregate_BK" + Extension;
        public static string GetLicenseBackup() => "License_BK" + Extension;
        /// <summary>
        /// The ...Years files are unversioned too, one per kind, and lie at the root rather than
        /// inside that kind's folder.
        /// </summary>
        public static string GetBasicUnitPriceYears() => "BasicUnitPriceYears" + Extension;
        public static string GetConstructionPackageYears() => "ConstructionPackageYears" + Extension;
        public static string GetCorrectionYears() => "CorrectionYears" + Extension;
        public static string GetExpenseKindYears() => "ExpenseKindYears" + Extension;
        public static string GetExpenseKindAggregateYears() => "ExpenseKindAggregateYears" + Extension;
        public static string GetMachineLossYears() => "MachineLossYears" + Extension;
        public static string GetMachineOperationYears() => "MachineOperationYears" + Extension;
        public static string GetPriceTableYears() => "PriceTableYears" + Extension;
        public static string GetReportYears() => "ReportYears" + Extension;
        public static string GetSiteClosingCorrectionYears() => "SiteClosingCorrectionYears" + Extension;
        public static string GetStackAreaYears() => "StackAreaYears" + Extension;
        public static string GetYardstickYears() => "YardstickYears" + Extension;
        /// <summary>
        /// Three-key files follow; GetCorrection with Y, M, 2 returns
        /// Correction/Y/M/2/Correction.sqlite3. The folder kind and the file name can differ, as
        /// with BasicUnitPrice and BasicUnitPriceCategory.
        /// </summary>
        public static string GetBasicUnitPriceCategory(string year, string month, short revision) => Versioned("BasicUnitPrice", "BasicUnitPriceCategory", year, month, revision);
        public static string GetConstructionPackageOrdererCategory(string year, string month, short revision) => Versioned("ConstructionPackage", "ConstructionPackageOrdererCategory", year, month, revision);
        public static string GetCorrection(string year, string month, short revision) => Versioned("Correction", "Correction", year, month, revision);
        public static string GetExpenseKindAggregate(string year, string month, short revision) => Versioned("ExpenseKindAggregate", "ExpenseKindAggregate", year, month, revision);
        /// <summary>
        /// Category files lie one level above the files keyed by their codes:
        /// ExpenseKind/Y/M/2/ExpenseKindCategory.sqlite3 sits over
        /// ExpenseKind/Y/M/2/C/ExpenseKind.sqlite3.
        /// </summary>
        public static string GetExpenseKindCategory(string year, string month, short revision) => Versioned("ExpenseKind", "ExpenseKindCategory", year, month, revision);
        public static string GetMachineLossCategory(string year, string month, short revision) => Versioned("MachineLoss", "MachineLossCategory", year, month, revision);
        public static string GetMachineOperationOrdererCategory(string year, string month, short revision) => Versioned("MachineOperation", "MachineOperationOrdererCategory", year, month, revision);
        public static string GetPriceTableOrdererCategory(string year, string month, short revision) => Versioned("PriceTable", "PriceTableOrdererCategory", year, month, revision);
        public static string GetReportCategory(string year, string month, short revision) => Versioned("Report", "ReportCategory", year, month, revision);
        public static string GetSiteClosingCorrectionOrdererCategory(string year, string month, short revision) => Versioned("SiteClosingCorrection", "SiteClosingCorrectionOrdererCategory", year, month, revision);
        public static string GetYardstickOrdererCategory(string year, string month, short revision) => Versioned("Yardstick", "YardstickOrdererCategory", year, month, revision);
        public static string GetStackAreaOrdererCategory(string year, string month, short revision) => Versioned("StackArea", "StackAreaOrdererCategory", year, month, revision);
        /// <summary>
        /// Single-code files add that code as a folder after the revision. GetBasicUnitPrice with
        /// Y, M, 2, C returns BasicUnitPrice/Y/M/2/C/BasicUnitPrice.sqlite3.
        /// </summary>
        public static string GetBasicUnitPrice(string year, string month, short revision, string categoryCode) => Versioned("BasicUnitPrice", "BasicUnitPrice", year, month, revision, categoryCode);
        public static string GetExpenseKind(string year, string month, short revision, string categoryCode) => Versioned("ExpenseKind", "ExpenseKind", year, month, revision, categoryCode);
        /// <summary>
        /// For the same keys this shares the folder of GetExpenseKind, and only the file name tells
        /// the two apart.
        /// </summary>
        public static string GetExpenseKindCommonTable(string year, string month, short revision, string categoryCode) => Versioned("ExpenseKind", "ExpenseKindCommonTable", year, month, revision, categoryCode);
        public static string GetMachineLoss(string year, string month, short revision, string categoryCode) => Versioned("MachineLoss", "MachineLoss", year, month, revision, categoryCode);
        public static string GetReport(string year, string month, short revision, string categoryCode) => Versioned("Report", "Report", year, month, revision, categoryCode);
        /// <summary>
        /// Here the single code is an orderer category. For ConstructionPackage, MachineOperation,
        /// PriceTable and Yardstick, its folder is also the parent of the two-code folders.
        /// </summary>
        public static string GetConstructionPackageStandardCategory(string year, string month, short revision, string ordererCategoryCode) => Versioned("ConstructionPackage", "ConstructionPackageStandardCategory", year, month, revision, ordererCategoryCode);
        public static string GetMachineOperationStandardCategory(string year, string month, short revision, string ordererCategoryCode) => Versioned("MachineOperation", "MachineOperationStandardCategory", year, month, revision, ordererCategoryCode);
        public static string GetPriceTableKind(string year, string month, short revision, string ordererCategoryCode) => Versioned("PriceTable", "PriceTableKind", year, month, revision, ordererCategoryCode);
        public static string GetPriceTableStandardCategory(string year, string month, short revision, string ordererCategoryCode) => Versioned("PriceTable", "PriceTableStandardCategory", year, month, revision, ordererCategoryCode);
        public static string GetSiteClosingCorrection(string year, string month, short revision, string ordererCategoryCode) => Versioned("SiteClosingCorrection", "SiteClosingCorrection", year, month, revision, ordererCategoryCode);
        public static string GetStackArea(string year, string month, short revision, string ordererCategoryCode) => Versioned("StackArea", "StackArea", year, month, revision, ordererCategoryCode);
        public static string GetYardstickStandardCategory(string year, string month, short revision, string ordererCategoryCode) => Versioned("Yardstick", "YardstickStandardCategory", year, month, revision, ordererCategoryCode);
        /// <summary>
        /// Two-code files nest the orderer code, then the standard code. GetConstructionPackage
        /// with Y, M, 2, O, S returns ConstructionPackage/Y/M/2/O/S/ConstructionPackage.sqlite3,
        /// the same folder as its CommonTable file.
        /// </summary>
        public static string GetConstructionPackage(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) => Versioned("ConstructionPackage", "ConstructionPackage", year, month, revision, ordererCategoryCode, standardCategoryCode);
        public static string GetConstructionPackageCommonTable(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) => Versioned("ConstructionPackage", "ConstructionPackageCommonTable", year, month, revision, ordererCategoryCode, standardCategoryCode);
        public static string GetMachineOperation(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) => Versioned("MachineOperation", "MachineOperation", year, month, revision, ordererCategoryCode, standardCategoryCode);
        public static string GetMachineOperationCommonTable(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) => Versioned("MachineOperation", "MachineOperationCommonTable", year, month, revision, ordererCategoryCode, standardCategoryCode);
        public static string GetPriceTable(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) => Versioned("PriceTable", "PriceTable", year, month, revision, ordererCategoryCode, standardCategoryCode);
        public static string GetYardstick(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) => Versioned("Yardstick", "Yardstick", year, month, revision, ordererCategoryCode, standardCategoryCode);
        public static string GetYardstickCommonTable(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) => Versioned("Yardstick", "YardstickCommonTable", year, month, revision, ordererCategoryCode, standardCategoryCode);
        /// <summary>
        /// This path is built without Versioned because the district code comes before the year.
        /// District D with Y, M, 2 returns UnitPriceKind/D/Y/M/2/UnitPriceKind.sqlite3.
        /// </summary>
        public static string GetUnitPriceKind(string unitPriceDistrictCode, string year, string month, short revision) => Path.Combine("UnitPriceKind", unitPriceDistrictCode, year, month, revision.ToString(), "UnitPriceKind" + Extension);
    }
}
