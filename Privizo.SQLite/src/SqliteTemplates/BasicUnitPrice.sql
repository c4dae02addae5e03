-- Schema of BasicUnitPrice.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_BasicUnitPriceAdditionRates (
    BasicUnitPriceCode TEXT,
    BasicUnitPriceSequence INTEGER,
    AdditionSymbol TEXT,
    AdditionName TEXT,
    AdditionRate REAL
);
CREATE TABLE M_BasicUnitPriceCoefficients (
    BasicUnitPriceCode TEXT,
    BasicUnitPriceSequence INTEGER,
    CoefficientSymbol TEXT,
    CoefficientName TEXT,
    Coefficient REAL
);
CREATE TABLE M_BasicUnitPrices (
    BasicUnitPriceCode TEXT,
    BasicUnitPriceDisplayCode TEXT,
    BasicUnitPriceName TEXT,
    BasicUnitPriceNameKana TEXT,
    BasicUnitPriceNameAlias TEXT,
    BasicUnitPriceStandardName TEXT,
    BasicUnitPriceAggregateCategoryCode TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_BasicUnitPriceDetails (
    BasicUnitPriceCode TEXT,
    BasicUnitPriceSequence INTEGER,
    BasicUnitPriceType INTEGER,
    Unit TEXT,
    UnitPrice REAL,
    UnitPriceType INTEGER,
    IsNotSiteClosingCorrectionTarget INTEGER,
    Document TEXT,
    SelectionUnitPrice TEXT,
    UpdateDate TEXT,
    Remarks TEXT
);
CREATE TABLE M_BasicUnitPriceHierarchies (
    Node INTEGER,
    ParentNode INTEGER,
    ElementType INTEGER,
    CategoryCode TEXT,
    CategoryName TEXT,
    BasicUnitPriceCode TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_BasicUnitPriceRoundSettings (
    BasicUnitPriceCode TEXT,
    IsYenStop INTEGER,
    YenStopLength INTEGER,
    YenStopMethod INTEGER,
    IsSignificantDigits INTEGER,
    SignificantDigitsLength INTEGER,
    SignificantDigitsMethod INTEGER,
    RoundLength INTEGER,
    RoundMethod INTEGER
);
CREATE TABLE M_BasicUnitPriceUnitConversions (
    BasicUnitPriceCode TEXT,
    BasicUnitPriceUnitSequence INTEGER,
    Unit TEXT,
    Factor REAL,
    RoundFormula TEXT
);
CREATE TABLE M_StandardUnitPrices (
    BasicUnitPriceCode TEXT,
    BasicUnitPriceSequence INTEGER,
    StandardUnitPriceSequence INTEGER,
    NightCorrectionState INTEGER,
    SnowCorrectionState INTEGER,
    TimeConstraintCorrectionState INTEGER,
    AccomplishCode TEXT,
    UnitPrice REAL,
    Document TEXT
);
CREATE TABLE M_MarketUnitPriceSiteClosingCoefficients (
    CoefficientCode TEXT,
    AccomplishCode TEXT,
    CoefficientName TEXT,
    CoefficientSection TEXT,
    Coefficient REAL
);
CREATE TABLE M_MarketUnitPriceSiteClosingCorrections (
    BasicUnitPriceCode TEXT,
    BasicUnitPriceSequence INTEGER,
    CoefficientCode TEXT
);
CREATE TABLE M_RateDetails (
    BasicUnitPriceCode TEXT,
    BasicUnitPriceSequence INTEGER,
    RateSequence INTEGER,
    DisplayName TEXT,
    MinimumValue TEXT,
    MaximumValue TEXT,
    RateDisplayName TEXT,
    RateFormula TEXT
);
CREATE TABLE M_SundryExpenseRates (
    BasicUnitPriceCode TEXT,
    BasicUnitPriceSequence INTEGER,
    Rate REAL
);
CREATE TABLE C_BasicUnitPricesToAggregates (
    BasicUnitPriceAggregateCategoryCode TEXT,
    DefaultSetting INTEGER,
    DisplayOrder INTEGER
);
CREATE TABLE C_BasicUnitPricesToCorrections (
    BasicUnitPriceCode TEXT,
    CorrectionCode TEXT,
    DefaultSetting INTEGER,
    DefaultSettingValue TEXT,
    DefaultInvalidSetting INTEGER
);
CREATE TABLE C_BasicUnitPricesToExpenseKindAggregates (
    BasicUnitPriceCode TEXT,
    ExpenseKindAggregateCode TEXT,
    DefaultSetting INTEGER
);
CREATE TABLE M_BusinessLossPreventionRates (
    BasicUnitPriceCode TEXT,
    BasicUnitPriceSequence INTEGER,
    RateSequence INTEGER,
    DisplayName TEXT,
    MinimumValue TEXT,
    MaximumValue TEXT,
    Rate REAL
);
