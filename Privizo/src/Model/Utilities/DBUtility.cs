/*
 * Static helpers that read price-table data from one of two stores. The first is the standard
 * price-table databases, opened per year, month, revision, orderer category and standard category
 * through DB library objects. The second is the user-defined (original) price table, read through
 * a DbContext by code alone. The stack-based overloads check the stack type first: Original stack
 * types go to the user-defined store and every other type goes to the standard store. Condition
 * lookups return an empty sequence for user-defined items without touching any database. The
 * existence checks only test whether a database file is present on disk, and the basic unit price
 * methods follow the same standard-versus-user-defined split.
 */
using System.Linq;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Model.OriginalBasicUnitPrice;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;

namespace Privizo.Model.Utilities
{
    /// <summary>
    /// 単価表ファイル利用ユーティリティクラスです。
    /// </summary>
    public static class DBUtility
    {
        #region Public exists methods

        /// <summary>
        /// ライセンスDBファイルの有無を取得します。
        /// </summary>
        /// <returns></returns>
        public static bool ExistsLicenseDB()
        {
            // LicenseDBFile supplies the path, and only the presence of that file is tested. A
            // file that is present but unreadable still counts as existing.
            var licensesDBFile = new SQLite.DBFiles.LicenseDBFile();

            var existsLicenseDB = System.IO.File.Exists(licensesDBFile.DatabaseFilePath);

            return existsLicenseDB;
        }

        /// <summary>
        /// 単価区分DB(Data Base)の有無を取得します。
        /// </summary>
        /// <param name="construction"></param>
        /// <returns></returns>
        public static bool ExistsUnitPriceKindDB(ConstructionEntity construction)
        {
            // Unwraps the district code and the unit-price year, month and revision from the
            // construction and passes them to the string overload, so both overloads check the
            // same file.
            var unitPriceDistrictCode = construction.UnitPriceDistrictCode.Value;
            var unitPriceYearValue = construction.UnitPriceYear.UnitPriceKindYear.Value;
            var unitPriceMonthValue = construction.UnitPriceYear.UnitPriceKindMonth.Value;
            var unitPriceRevisionValue = construction.UnitPriceYear.UnitPriceKindRevision.Value;

            return ExistsUnitPriceKindDB(unitPriceDistrictCode, unitPriceYearValue, unitPriceMonthValue, unitPriceRevisionValue);
        }

        /// <summary>
        /// 単価表スタックへの保存有無を取得します。
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        public static bool ExistsInOriginalPriceDB(PriceTableStackEntity stack)
        {
            // Each case needs both the interface and the matching Original stack type. A standard
            // stack, a null stack (type patterns never match null) or any other type falls to
            // default and yields false. Cases are tried top to bottom, so a stack that implements
            // several of these interfaces is judged by the first case whose type and guard both
            // match.
            switch (stack)
            {
                case IYardstickStack entity when entity.StackType.Value == Types.StackType.OriginalYardstick:
                    // Existence means the user-defined lookup for this code returned an entity
                    // rather than null.
                    return GetOriginalYardstickDBEntity(entity.YardstickCode.Value) != null;
                case IMachineOperationStack entity when entity.StackType.Value == Types.StackType.OriginalMachineOperation:
                    return GetOriginalMachineOperationDBEntity(entity.MachineOperationCode.Value) != null;
                case IConstructionPackageStack entity when entity.StackType.Value == Types.StackType.OriginalConstructionPackage:
                    return GetOriginalConstructionPackageDBEntity(entity.ConstructionPackageCode.Value) != null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 単価区分DB(Data Base)の有無を取得します。
        /// </summary>
        /// <param name="unitPriceDistrictCode"></param>
        /// <param name="unitPriceYearValue"></param>
        /// <param name="unitPriceMonthValue"></param>
        /// <param name="unitPriceRevisionValue"></param>
        /// <returns></returns>
        public static bool ExistsUnitPriceKindDB(string unitPriceDistrictCode, string unitPriceYearValue, string unitPriceMonthValue, short unitPriceRevisionValue)
        {
            // UnitPriceKindDBFile computes the file location from these four values, and this
            // method only tests whether that path exists.
            var unitPriceKindDB = new SQLite.DBFiles.UnitPriceKindDBFile(unitPriceDistrictCode, unitPriceYearValue, unitPriceMonthValue, unitPriceRevisionValue);

            return System.IO.File.Exists(unitPriceKindDB.DatabaseFilePath);
        }

        #endregion

        #region Public get methods

        /// <summary>
        /// 積算用単価表DB(Data Base)の工種テーブルを取得します。
        /// </summary>
        /// <param name="yardstick"></param>
        /// <returns></returns>
        public static YardstickDBEntity GetYardstickDBEntity(this IYardstickStack yardstick)
        {
            // Original yardstick stacks are resolved from the user-defined table by code alone.
            // Every other stack type is treated as standard and needs all five catalogue keys plus
            // the code.
            switch (yardstick.StackType.Value)
            {
                case Types.StackType.OriginalYardstick:
                    return GetOriginalYardstickDBEntity(yardstick.YardstickCode.Value);
                default:
                    // Delegates to the key-based overload so that every standard yardstick lookup
                    // goes through one path.
                    return GetYardstickDBEntity(
                        yardstick.YardstickYear.Value,
                        yardstick.YardstickMonth.Value,
                        yardstick.YardstickRevision.Value,
                        yardstick.YardstickOrdererCategoryCode.Value,
                        yardstick.YardstickStandardCategoryCode.Value,
                        yardstick.YardstickCode.Value);
            }
        }

        /// <summary>
        /// 積算用単価表DB(Data Base)の工種テーブルを取得します。
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <param name="yardstickStandardCategoryCode"></param>
        /// <param name="yardstickCode"></param>
        /// <returns></returns>
        public static YardstickDBEntity GetYardstickDBEntity(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode,
            string yardstickCode)
        {
            // The library is scoped to one year, month, revision, orderer category and standard
            // category, and the using block disposes it once Select has picked the row by code.
            using (var yardstickDB = new YardstickDBLibrary(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode))
            {
                return yardstickDB.Select(yardstickCode);
            }
        }

        /// <summary>
        /// 独自単価表の工種テーブルを取得します。
        /// </summary>
        /// <param name="yardstickCode"></param>
        /// <returns></returns>
        public static YardstickDBEntity GetOriginalYardstickDBEntity(string yardstickCode)
        {
            // Creates a new context for each call. FirstOrDefault returns null when no row has
            // this code, and the null-conditional operator then skips ToYardstick, so an unknown
            // code yields null rather than an exception.
            using (var dbContext = new OriginalPriceTableDbContext())
            {
                // The same OriginalPriceTables set backs yardsticks, machine operations and
                // construction packages. The conversion method, not the query, decides which
                // entity shape comes back.
                return dbContext.OriginalPriceTables
                    .FirstOrDefault(x => x.PriceTableCode == yardstickCode)?
                    .ToYardstick();
            }
        }

        /// <summary>
        /// 積算用単価表DB(Data Base)の工種条件テーブルを取得します。
        /// </summary>
        /// <param name="yardstick"></param>
        /// <returns></returns>
        public static System.Collections.Generic.IEnumerable<YardstickConditionExtensionDBEntity> GetYardstickConditions(IYardstickStack yardstick)
        {
            // User-defined yardsticks have no condition rows, so an empty sequence is returned and
            // callers can enumerate without a null check.
            switch (yardstick.StackType.Value)
            {
                case Types.StackType.OriginalYardstick:
                    return System.Linq.Enumerable.Empty<YardstickConditionExtensionDBEntity>();
                default:
                    // Opens the condition library for the stack's catalogue keys and selects the
                    // conditions for the yardstick code, returning them from inside the using
                    // block.
                    using (var yardstickConditionDB = new YardstickConditionExtensionAllDBLibrary(yardstick.YardstickYear.Value, yardstick.YardstickMonth.Value,
                        yardstick.YardstickRevision.Value, yardstick.YardstickOrdererCategoryCode.Value, yardstick.YardstickStandardCategoryCode.Value))
                    {
                        return yardstickConditionDB.Select(yardstick.YardstickCode.Value);
                    }
            }
        }

        /// <summary>
        /// 積算用単価表DB(Data Base)の機械経費の算定式テーブルを取得します。
        /// </summary>
        /// <param name="machineOperation"></param>
        /// <returns></returns>
        public static MachineOperationDBEntity GetMachineOperationDBEntity(this IMachineOperationStack machineOperation)
        {
            // Same split as for yardsticks: OriginalMachineOperation reads the user-defined table
            // by code, and any other type queries the standard database with the stack's five
            // keys.
            switch (machineOperation.StackType.Value)
            {
                case Types.StackType.OriginalMachineOperation:
                    return GetOriginalMachineOperationDBEntity(machineOperation.MachineOperationCode.Value);
                default:
                    return GetMachineOperationDBEntity(
                        machineOperation.MachineOperationYear.Value,
                        machineOperation.MachineOperationMonth.Value,
                        machineOperation.MachineOperationRevision.Value,
                        machineOperation.MachineOperationOrdererCategoryCode.Value,
                        machineOperation.MachineOperationStandardCategoryCode.Value,
                        machineOperation.MachineOperationCode.Value);
            }
        }

        /// <summary>
        /// 積算用単価表DB(Data Base)の機械経費の算定式テーブルを取得します。
        /// </summary>
        /// <param name="machineOperationYear"></param>
        /// <param name="machineOperationMonth"></param>
        /// <param name="machineOperationRevision"></param>
        /// <param name="machineOpetarionOrdererCategoryCode"></param>
        /// <param name="machineOperationStandardCategoryCode"></param>
        /// <param name="machineOperationCode"></param>
        /// <returns></returns>
        public static MachineOperationDBEntity GetMachineOperationDBEntity(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOpetarionOrdererCategoryCode,
            string machineOperationStandardCategoryCode,
            string machineOperationCode)
        {
            // Opens the machine-operation library for one catalogue (year, month, revision,
            // orderer category, standard category) and selects the row by code before the library
            // is disposed.
            using (var machineOperationDB = new MachineOperationDBLibrary(machineOperationYear, machineOperationMonth, machineOperationRevision,
                machineOpetarionOrdererCategoryCode, machineOperationStandardCategoryCode))
            {
                return machineOperationDB.Select(machineOperationCode);
            }
        }

        /// <summary>
        /// 独自単価表の機械経費の算定式テーブルを取得します。
        /// </summary>
        /// <param name="machineOperationCode"></param>
        /// <returns></returns>
        public static MachineOperationDBEntity GetOriginalMachineOperationDBEntity(string machineOperationCode)
        {
            // Returns null when no user-defined row has this code, and otherwise the row converted
            // by ToMachineOperation.
            using (var dbContext = new OriginalPriceTableDbContext())
            {
                return dbContext.OriginalPriceTables
                    .FirstOrDefault(x => x.PriceTableCode == machineOperationCode)?
                    .ToMachineOperation();
            }
        }

        /// <summary>
        /// 積算用単価表DB(Data Base)の機械経費の算定式条件テーブルを取得します。
        /// </summary>
        /// <param name="machineOperation"></param>
        /// <returns></returns>
        public static System.Collections.Generic.IEnumerable<MachineOperationConditionExtensionDBEntity> GetMachineOperationConditions(IMachineOperationStack machineOperation)
        {
            // User-defined machine operations yield an empty sequence, never null. Standard ones
            // read their conditions from the catalogue selected by the stack's year, month,
            // revision and category codes.
            switch (machineOperation.StackType.Value)
            {
                case Types.StackType.OriginalMachineOperation:
                    return System.Linq.Enumerable.Empty<MachineOperationConditionExtensionDBEntity>();
                default:
                    using (var machineOperationConditionDB = new MachineOperationConditionExtensionDBLibrary(machineOperation.MachineOperationYear.Value, machineOperation.MachineOperationMonth.Value,
                        machineOperation.MachineOperationRevision.Value, machineOperation.MachineOperationOrdererCategoryCode.Value, machineOperation.MachineOperationStandardCategoryCode.Value))
                    {
                        return machineOperationConditionDB.Select(machineOperation.MachineOperationCode.Value);
                    }
            }
        }

        /// <summary>
        /// 積算用単価表DB(Data Base)の管理工種テーブルを取得します。
        /// </summary>
        /// <param name="constructionPackage"></param>
        /// <returns></returns>
        public static ConstructionPackageDBEntity GetConstructionPackageDBEntity(this IConstructionPackageStack constructionPackage)
        {
            // Same split for construction packages: OriginalConstructionPackage goes to the
            // user-defined table, and every other type goes to the standard database.
            switch (constructionPackage.StackType.Value)
            {
                case Types.StackType.OriginalConstructionPackage:
                    return GetOriginalConstructionPackageDBEntity(constructionPackage.ConstructionPackageCode.Value);
                default:
                    return GetConstructionPackageDBEntity(
                        constructionPackage.ConstructionPackageYear.Value,
                        constructionPackage.ConstructionPackageMonth.Value,
                        constructionPackage.ConstructionPackageRevision.Value,
                        constructionPackage.ConstructionPackageOrdererCategoryCode.Value,
                        constructionPackage.ConstructionPackageStandardCategoryCode.Value,
                        constructionPackage.ConstructionPackageCode.Value);
            }
        }

        /// <summary>
        /// 積算用単価表DB(Data Base)の管理工種テーブルを取得します。
        /// </summary>
        /// <param name="constructionPackageYear"></param>
        /// <param name="constructionPackageMonth"></param>
        /// <param name="constructionPackageRevision"></param>
        /// <param name="constructionPackageOrdererCategoryCode"></param>
        /// <param name="constructionPackageStandardCategoryCode"></param>
        /// <param name="constructionPackageCode"></param>
        /// <returns></returns>
        public static ConstructionPackageDBEntity GetConstructionPackageDBEntity(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode,
            string constructionPackageCode)
        {
            // Opens the construction-package library for one catalogue and selects the row by code
            // before the library is disposed.
            using (var constructionPackageDB = new ConstructionPackageDBLibrary(constructionPackageYear, constructionPackageMonth, constructionPackageRevision,
                constructionPackageOrdererCategoryCode, constructionPackageStandardCategoryCode))
            {
                return constructionPackageDB.Select(constructionPackageCode);
            }
        }

        /// <summary>
        /// 独自単価表の管理工種テーブルを取得します。
        /// </summary>
        /// <param name="constructionPackageCode"></param>
        /// <returns></returns>
        public static ConstructionPackageDBEntity GetOriginalConstructionPackageDBEntity(string constructionPackageCode)
        {
            // Looks up the user-defined row by code and converts it with ToConstructionPackage.
            // The result is null when the code is absent.
            using (var dbContext = new OriginalPriceTableDbContext())
            {
                return dbContext.OriginalPriceTables
                    .FirstOrDefault(x => x.PriceTableCode == constructionPackageCode)?
                    .ToConstructionPackage();
            }
        }

        /// <summary>
        /// 積算用単価表DB(Data Base)の管理工種条件テーブルを取得します。
        /// </summary>
        /// <param name="constructionPackage"></param>
        /// <returns></returns>
        public static System.Collections.Generic.IEnumerable<ConstructionPackageConditionExtensionDBEntity> GetConstructionPackageConditions(IConstructionPackageStack constructionPackage)
        {
            // User-defined construction packages get an empty condition sequence. Standard ones
            // are read from the catalogue given by the stack's keys.
            switch (constructionPackage.StackType.Value)
            {
                case Types.StackType.OriginalConstructionPackage:
                    return System.Linq.Enumerable.Empty<ConstructionPackageConditionExtensionDBEntity>();
                default:
                    using (var constructionPackageConditionDB = new ConstructionPackageConditionExtensionDBLibrary(constructionPackage.ConstructionPackageYear.Value,
                        constructionPackage.ConstructionPackageMonth.Value, constructionPackage.ConstructionPackageRevision.Value,
                        constructionPackage.ConstructionPackageOrdererCategoryCode.Value, constructionPackage.ConstructionPackageStandardCategoryCode.Value))
                    {
                        return constructionPackageConditionDB.Select(constructionPackage.ConstructionPackageCode.Value);
                    }
            }
        }

        #endregion

        #region Public basic unit price methods

        /// <summary>
        /// Every user-defined basic unit price read below is gated on this check, so a missing
        /// database file yields null results and no library is created.
        /// </summary>
        public static bool IsAvailableOriginalBasicUnitPriceDBFile()
            => OriginalBasicUnitPriceDBManager.IsAvailableDBFile();

        /// <summary>
        /// Returns null in two cases: the user-defined database file is unavailable, or no entry
        /// has this code. Aggregates and corrections are read only after the main entry has been
        /// found.
        /// </summary>
        public static BasicUnitPriceDBEntitySet GetOriginalBasicUnitPrice(string basicUnitPriceCode)
        {
            if (IsAvailableOriginalBasicUnitPriceDBFile())
            {
                var originalBasicUnitPriceDBLibrary = new OriginalBasicUnitPriceExtensionDBLibrary();

                var originalBasicUnitPriceExtensionDBEntity = originalBasicUnitPriceDBLibrary.Select(basicUnitPriceCode);

                if (originalBasicUnitPriceExtensionDBEntity != null)
                {
                    var originalBasicUnitPriceAggregateSettingDBEntities = originalBasicUnitPriceDBLibrary.SelectAggregates(basicUnitPriceCode);

                    var originalBasicUnitPriceToCorrectionDBEntities = originalBasicUnitPriceDBLibrary.SelectCorrections(basicUnitPriceCode);

                    // Only the entry, its aggregate settings and its corrections are filled in.
                    // The remaining slots get null or empty sequences of unit conversions,
                    // addition rates, coefficients and standard unit prices, so consumers of a
                    // user-defined set must not expect those parts.
                    return new BasicUnitPriceDBEntitySet(
                        originalBasicUnitPriceExtensionDBEntity,
                        originalBasicUnitPriceAggregateSettingDBEntities,
                        originalBasicUnitPriceToCorrectionDBEntities,
                        null,
                        null,
                        System.Linq.Enumerable.Empty<BasicUnitPriceUnitConversionDBEntity>(),
                        System.Linq.Enumerable.Empty<BasicUnitPriceAdditionRateDBEntity>(),
                        System.Linq.Enumerable.Empty<BasicUnitPriceCoefficientDBEntity>(),
                        null,
                        System.Linq.Enumerable.Empty<StandardUnitPriceDBEntity>());
                }
            }

            return null;
        }

        public static BasicUnitPriceDBEntitySet GetBasicUnitPriceData(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string basicUnitPriceCode)
        {
            // The library is built from the year, month, revision and category code and handed to
            // BasicUnitPriceDBConnectionPool, which performs the read for the given code.
            var dbLibrary = new BasicUnitPriceCommonDBLibrary(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode);
            return BasicUnitPriceDBConnectionPool.SelectBasicUnitPrice(dbLibrary, basicUnitPriceCode);
        }

        public static (System.Collections.Generic.IEnumerable<ExpenseKindAggregateSettingDBEntity>, System.Collections.Generic.IEnumerable<BasicUnitPriceToCorrectionDBEntity>)
            GetBasicUnitPriceExpensesAndCorrectionsData(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision,
                string basicUnitPriceCategoryCode, string basicUnitPriceCode)
        {
            // One library instance serves both reads, so the expense-kind aggregates and the
            // corrections come from the same year, month, revision and category.
            var dbLibrary = new BasicUnitPriceCommonDBLibrary(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode);
            var expenseKindAggregateSettingDBEntities = BasicUnitPriceDBConnectionPool.SelectBasicUnitPriceExpenseKindAggregates(dbLibrary, basicUnitPriceCode);

            var basicUnitPriceToCorrectionDBEntities = BasicUnitPriceDBConnectionPool.SelectBasicUnitPriceCorrections(dbLibrary, basicUnitPriceCode);

            // Tuple order is aggregate settings first and corrections second, the same as in the
            // user-defined variant below.
            return (expenseKindAggregateSettingDBEntities, basicUnitPriceToCorrectionDBEntities);
        }

        public static (System.Collections.Generic.IEnumerable<ExpenseKindAggregateSettingDBEntity>, System.Collections.Generic.IEnumerable<BasicUnitPriceToCorrectionDBEntity>)
            GetOriginalBasicUnitPriceExpensesAndCorrectionsData(string basicUnitPriceCode)
        {
            // Unlike GetOriginalBasicUnitPrice, this does not first confirm that the main entry
            // exists. It reads aggregates and corrections for the code directly.
            if (IsAvailableOriginalBasicUnitPriceDBFile())
            {
                var originalBasicUnitPriceDBLibrary = new OriginalBasicUnitPriceExtensionDBLibrary();

                var originalBasicUnitPriceAggregateSettingDBEntities = originalBasicUnitPriceDBLibrary.SelectAggregates(basicUnitPriceCode);

                var originalBasicUnitPriceToCorrectionDBEntities = originalBasicUnitPriceDBLibrary.SelectCorrections(basicUnitPriceCode);

                return (originalBasicUnitPriceAggregateSettingDBEntities, originalBasicUnitPriceToCorrectionDBEntities);
            }

            // Both items are null, not empty, when the file is unavailable, so callers must
            // null-check each one before enumerating.
            return (null, null);
        }

        #endregion
    }
}
