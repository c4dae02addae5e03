/*
 * Fixed keys of the masters the user makes: the user's own basic unit prices, the unit prices
 * registered from documents, and the user's own price tables. They are the values under which
 * these rows are stored beside the downloaded masters, which use real years and categories.
 */
namespace Privizo.Core.Entities
{
    /// <summary>
    /// Only CategoryCode differs between this class and RegistrationBasicUnitPriceConstant; year,
    /// month and revision fill the key fields that the downloaded masters use for a real period.
    /// </summary>
    public static class OriginalBasicUnitPriceConstant
    {
        /// <summary>
        /// A get-only property with an initializer is set once when the class is first used and
        /// cannot be reassigned.
        /// </summary>
        public static string Year { get; } = "0000";
        public static string Month { get; } = "00";
        public static short Revision { get; } = 0;
        public static string CategoryCode { get; } = "ORIGINAL";
    }

    /// <summary>
    /// These rows use the same year, month and revision as the user's own basic unit prices, so the
    /// category code alone keeps the two sets apart.
    /// </summary>
    public static class RegistrationBasicUnitPriceConstant
    {
        public static string Year { get; } = "0000";
        public static string Month { get; } = "00";
        public static short Revision { get; } = 0;
        public static string CategoryCode { get; } = "REGISTRATION";
    }

    public static class OriginalPriceTableConstant
    {
        /// <summary>
        /// The price table category code is the same string as
        /// OriginalBasicUnitPriceConstant.CategoryCode, but the two are used in different key
        /// fields.
        /// </summary>
        public static string OriginalPriceTableOrdererCategoryCode { get; } = "ORIGINAL";
        public static string OriginalPriceTableOrdererCategoryName { get; } = "独自単価表";

        public static string OriginalYardstickYear { get; } = "0000";
        public static string OriginalYardstickMonth { get; } = "00";
        public static short OriginalYardstickRevision { get; } = 0;
        /// <summary>
        /// Being expression-bodied, this always follows OriginalPriceTableOrdererCategoryCode. The
        /// same holds for the machine operation and construction package codes, so the three kinds
        /// of user table share one orderer category and differ only in standard category code.
        /// </summary>
        public static string OriginalYardstickOrdererCategoryCode => OriginalPriceTableOrdererCategoryCode;
        public static string OriginalYardstickStandardCategoryCode { get; } = "YARDSTICK";
        public static string OriginalYardstickStandardCategoryName { get; } = "独自歩掛";

        public static string OriginalMachineOperationYear { get; } = "0000";
        public static string OriginalMachineOperationMonth { get; } = "00";
        public static short OriginalMachineOperationRevision { get; } = 0;
        public static string OriginalMachineOperationOrdererCategoryCode => OriginalPriceTableOrdererCategoryCode;
        public static string OriginalMachineOperationStandardCategoryCode { get; } = "MACHINEOPERATION";
        public static string OriginalMachineOperationStandardCategoryName { get; } = "独自機械運転";

        public static string OriginalConstructionPackageYear { get; } = "0000";
        public static string OriginalConstructionPackageMonth { get; } = "00";
        public static short OriginalConstructionPackageRevision { get; } = 0;
        public static string OriginalConstructionPackageOrdererCategoryCode => OriginalPriceTableOrdererCategoryCode;
        public static string OriginalConstructionPackageStandardCategoryCode { get; } = "CONSTRUCTIONPACKAGE";
        public static string OriginalConstructionPackageStandardCategoryName { get; } = "独自施工パッケージ";

        /// <summary>
        /// Each read builds a new StandardCategoryEntity from the year, month, revision, orderer
        /// and standard category codes of its kind. Callers get separate instances, and the
        /// category names are not part of them.
        /// </summary>
        public static StandardCategoryEntity OriginalYardstickStandardCategoryEntity => new StandardCategoryEntity(OriginalYardstickYear, OriginalYardstickMonth, OriginalYardstickRevision, OriginalYardstickOrdererCategoryCode, OriginalYardstickStandardCategoryCode);
        public static StandardCategoryEntity OriginalMachineOperationStandardCategoryEntity => new StandardCategoryEntity(OriginalMachineOperationYear, OriginalMachineOperationMonth, OriginalMachineOperationRevision, OriginalMachineOperationOrdererCategoryCode, OriginalMachineOperationStandardCategoryCode);
        public static StandardCategoryEntity OriginalConstructionPackageStandardCategoryEntity => new StandardCategoryEntity(OriginalConstructionPackageYear, OriginalConstructionPackageMonth, OriginalConstructionPackageRevision, OriginalConstructionPackageOrdererCategoryCode, OriginalConstructionPackageStandardCategoryCode);
    }

    /// <summary>Codes for master rows that come without one.</summary>
    public static class UniqueCode
    {
        /// <summary>
        /// The "N" format gives 32 hexadecimal digits with no hyphens or braces, and each call
        /// makes a new value.
        /// </summary>
        public static string Generate() => System.Guid.NewGuid().ToString("N");
    }
}
