-- Schema of UnitPriceKind.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE C_UnitPriceKindsToBasicUnitPrices (
    BasicUnitPriceYear TEXT,
    BasicUnitPriceMonth TEXT,
    BasicUnitPriceRevision INTEGER,
    BasicUnitPriceCategoryCode TEXT,
    Priority INTEGER
);
CREATE TABLE C_UnitPriceKindsToCorrections (
    CorrectionYear TEXT,
    CorrectionMonth TEXT,
    CorrectionRevision INTEGER
);
CREATE TABLE C_UnitPriceKindsToExpenseKindAggregates (
    ExpenseKindAggregateYear TEXT,
    ExpenseKindAggregateMonth TEXT,
    ExpenseKindAggregateRevision INTEGER
);
CREATE TABLE C_UnitPriceKindsToExpenseKinds (
    ExpenseKindYear TEXT,
    ExpenseKindMonth TEXT,
    ExpenseKindRevision INTEGER,
    ExpenseKindCategoryCode TEXT,
    IsDefault INTEGER
);
CREATE TABLE C_UnitPriceKindsToMachineLosses (
    MachineLossYear TEXT,
    MachineLossMonth TEXT,
    MachineLossRevision INTEGER,
    MachineLossCategoryCode TEXT
);
CREATE TABLE C_UnitPriceKindsToPriceTables (
    PriceTableStandardYear TEXT,
    PriceTableStandardMonth TEXT,
    PriceTableStandardRevision INTEGER,
    PriceTableYear TEXT,
    PriceTableMonth TEXT,
    PriceTableRevision INTEGER,
    PriceTableOrdererCategoryCode TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE C_UnitPriceKindsToPriceTableStandards (
    PriceTableStandardYear TEXT,
    PriceTableStandardMonth TEXT,
    PriceTableStandardRevision INTEGER,
    IsDefault INTEGER
);
CREATE TABLE C_UnitPriceKindsToReports (
    ReportYear TEXT,
    ReportMonth TEXT,
    ReportRevision INTEGER,
    ReportCategoryCode TEXT,
    Priority INTEGER
);
CREATE TABLE C_UnitPriceKindsToSiteClosingCorrections (
    SiteClosingCorrectionYear TEXT,
    SiteClosingCorrectionMonth TEXT,
    SiteClosingCorrectionRevision INTEGER,
    SiteClosingCorrectionOrdererCategoryCode TEXT
);
CREATE TABLE C_UnitPriceKindsToStackAreas (
    StackAreaYear TEXT,
    StackAreaMonth TEXT,
    StackAreaRevision INTEGER,
    StackAreaOrdererCategoryCode TEXT
);
