-- Schema of Yardstick.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_YardstickConditions (
    YardstickCode TEXT,
    ConditionCode TEXT,
    Node INTEGER,
    ParentNode INTEGER,
    ConditionItemDisplayCode TEXT,
    ConditionItemCode TEXT,
    ConditionTitle TEXT,
    ConditionTitleAlias TEXT,
    InputType TEXT,
    ConditionConvertData TEXT,
    RecommendFormula TEXT,
    CanNotPDFMatching INTEGER,
    Annotation TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_YardstickConditionDeployments (
    YardstickCode TEXT,
    TargetPriceTableCode TEXT,
    TargetPriceTableType TEXT,
    TargetConditionCode TEXT,
    TargetConditionItemCode TEXT,
    TextInputValue TEXT,
    BasicUnitPriceCode TEXT,
    Name TEXT,
    StandardName TEXT,
    Unit TEXT,
    Quantity REAL,
    UnitPrice REAL
);
CREATE TABLE M_YardstickConditionDisableConditions (
    YardstickCode TEXT,
    DisableConditionSequence INTEGER,
    DisableConditionFormula TEXT,
    DisableConditionCode TEXT,
    DisableConditionItemCode TEXT
);
CREATE TABLE M_YardstickConditionInheritedConditions (
    YardstickCode TEXT,
    ConditionCode TEXT,
    ConditionItemCode TEXT,
    InheritedPriceTableType TEXT,
    InheritedPriceTableCode TEXT,
    InheritedConditionCode TEXT,
    InheritedConditionItemCode TEXT
);
CREATE TABLE M_YardstickConditionInputValues (
    YardstickCode TEXT,
    ConditionCode TEXT,
    Node INTEGER,
    DefaultInputValueFormula TEXT,
    PlaceHolderValueFormula TEXT,
    InputCheckFormula TEXT
);
CREATE TABLE M_YardstickConditionMaterialSelections (
    YardstickCode TEXT,
    ConditionCode TEXT,
    ConditionItemCode TEXT,
    BasicUnitPriceCode TEXT,
    RecommendFormula TEXT,
    Remarks TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_YardstickConditionSelectionValues (
    YardstickCode TEXT,
    ConditionCode TEXT,
    Node INTEGER,
    SelectionValue TEXT
);
CREATE TABLE M_YardstickCorrectionConditions (
    YardstickCode TEXT,
    CorrectionConditionSequence INTEGER,
    CorrectionTargetConstitutionSequence INTEGER,
    CorrectionTargetBasicUnitPriceCodeFormula TEXT,
    CorrectionCodeFormula TEXT,
    CorrectionValueFormula TEXT
);
CREATE TABLE M_Yardsticks (
    YardstickCode TEXT,
    YardstickDisplayCode TEXT,
    YardstickName TEXT,
    YardstickNameKana TEXT,
    YardstickNameAlias TEXT,
    YardstickStandardName TEXT,
    PriceTableType INTEGER,
    UnitFormula TEXT,
    UnitPriceRoundFormula TEXT,
    Document TEXT,
    UpdateDate TEXT,
    StatementYearMonth TEXT,
    Remarks TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_YardstickFreeLoanMachinePrices (
    YardstickCode TEXT,
    ConstitutionSequence INTEGER,
    ExpenseKindAggregateCode TEXT,
    SelectionFormula TEXT,
    InputType TEXT,
    Formula TEXT,
    RoundFormula TEXT
);
CREATE TABLE M_YardstickPDFConditions (
    YardstickCode TEXT,
    UpdateDate TEXT
);
CREATE TABLE M_YardstickPDFConditionDetails (
    YardstickCode TEXT,
    ConditionSequence INTEGER,
    ConditionCode TEXT,
    ConditionItemCode TEXT,
    ConditionTitleRegex TEXT
);
CREATE TABLE M_YardstickRemarks (
    YardstickCode TEXT,
    YardstickRemarksSequence INTEGER,
    Remarks TEXT
);
CREATE TABLE M_YardstickSuppliedGoodsSelections (
    YardstickCode TEXT,
    ConstitutionSequence INTEGER,
    ExpenseKindAggregateCode TEXT,
    SelectionFormula TEXT
);
CREATE TABLE C_YardsticksToCorrections (
    YardstickCode TEXT,
    CorrectionCode TEXT,
    DefaultSetting TEXT,
    DefaultSettingValue TEXT
);
CREATE TABLE C_YardsticksToExpenseKindAggregates (
    YardstickCode TEXT,
    ExpenseKindAggregateCode TEXT,
    DefaultSetting INTEGER
);
CREATE TABLE M_YardstickUnitPriceTableConstitutionAggregates (
    YardstickCode TEXT,
    ConstitutionAggregateSequence INTEGER,
    ConstitutionSequence INTEGER
);
CREATE TABLE M_YardstickUnitPriceTableConstitutions (
    YardstickCode TEXT,
    ConstitutionSequence INTEGER,
    ConstitutionName TEXT,
    ConstitutionStandardName TEXT,
    Unit TEXT,
    Quantity TEXT,
    Summary TEXT,
    ReferenceType TEXT,
    ReferenceCodeFormula TEXT,
    ConstitutionNameFormula TEXT,
    ConstitutionStandardNameFormula TEXT,
    UnitFormula TEXT,
    HiddenFormula TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_YardstickUnitPriceTableConstitutionPrices (
    YardstickCode TEXT,
    ConstitutionSequence INTEGER,
    InputType TEXT,
    Formula TEXT,
    RoundFormula TEXT
);
CREATE TABLE M_YardstickUnitPriceTableConstitutionQuantities (
    YardstickCode TEXT,
    ConstitutionSequence INTEGER,
    InputType TEXT,
    Formula TEXT,
    RoundFormula TEXT
);
CREATE TABLE M_YardstickUnitPriceTableConstitutionRates (
    YardstickCode TEXT,
    ConstitutionSequence INTEGER,
    InputType TEXT,
    Formula TEXT,
    RoundFormula TEXT
);
CREATE TABLE M_YardstickUnitPriceTableConstitutionUnitPrices (
    YardstickCode TEXT,
    ConstitutionSequence INTEGER,
    InputType TEXT,
    Formula TEXT,
    RoundFormula TEXT
);
CREATE TABLE M_YardstickUnitPriceTables (
    YardstickCode TEXT,
    UnitPriceTableName TEXT,
    QuantitySurveyFormula TEXT,
    Unit TEXT
);
CREATE TABLE M_YardstickUnitPriceTableRemarks (
    YardstickCode TEXT,
    YardstickUnitPriceTableRemarksSequence INTEGER,
    Remarks TEXT
);
