-- Schema of MachineOperation.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_MachineOperationConditions (
    MachineOperationCode TEXT,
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
CREATE TABLE M_MachineOperationConditionDeployments (
    MachineOperationCode TEXT,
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
CREATE TABLE M_MachineOperationConditionDisableConditions (
    MachineOperationCode TEXT,
    DisableConditionSequence INTEGER,
    DisableConditionFormula TEXT,
    DisableConditionCode TEXT,
    DisableConditionItemCode TEXT
);
CREATE TABLE M_MachineOperationConditionInheritedConditions (
    MachineOperationCode TEXT,
    ConditionCode TEXT,
    ConditionItemCode TEXT,
    InheritedPriceTableType TEXT,
    InheritedPriceTableCode TEXT,
    InheritedConditionCode TEXT,
    InheritedConditionItemCode TEXT
);
CREATE TABLE M_MachineOperationConditionInputValues (
    MachineOperationCode TEXT,
    ConditionCode TEXT,
    Node INTEGER,
    DefaultInputValueFormula TEXT,
    PlaceHolderValueFormula TEXT,
    InputCheckFormula TEXT
);
CREATE TABLE M_MachineOperationConditionMaterialSelections (
    MachineOperationCode TEXT,
    ConditionCode TEXT,
    ConditionItemCode TEXT,
    BasicUnitPriceCode TEXT,
    RecommendFormula TEXT,
    Remarks TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_MachineOperationConditionSelectionValues (
    MachineOperationCode TEXT,
    ConditionCode TEXT,
    Node INTEGER,
    SelectionValue TEXT
);
CREATE TABLE M_MachineOperationCorrectionConditions (
    MachineOperationCode TEXT,
    CorrectionConditionSequence INTEGER,
    CorrectionTargetConstitutionSequence INTEGER,
    CorrectionTargetBasicUnitPriceCodeFormula TEXT,
    CorrectionCodeFormula TEXT,
    CorrectionValueFormula TEXT
);
CREATE TABLE M_MachineOperations (
    MachineOperationCode TEXT,
    MachineOperationDisplayCode TEXT,
    MachineOperationName TEXT,
    MachineOperationNameKana TEXT,
    MachineOperationNameAlias TEXT,
    MachineOperationStandardName TEXT,
    PriceTableType INTEGER,
    QuantitySurveyFormula TEXT,
    UnitFormula TEXT,
    UnitPriceRoundFormula TEXT,
    Document TEXT,
    UpdateDate TEXT,
    StatementYearMonth TEXT,
    Remarks TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_MachineOperationFreeLoanMachinePrices (
    MachineOperationCode TEXT,
    ConstitutionSequence INTEGER,
    ExpenseKindAggregateCode TEXT,
    SelectionFormula TEXT,
    InputType TEXT,
    Formula TEXT,
    RoundFormula TEXT
);
CREATE TABLE M_MachineOperationPDFConditions (
    MachineOperationCode TEXT,
    UpdateDate TEXT
);
CREATE TABLE M_MachineOperationPDFConditionDetails (
    MachineOperationCode TEXT,
    ConditionSequence INTEGER,
    ConditionCode TEXT,
    ConditionItemCode TEXT,
    ConditionTitleRegex TEXT
);
CREATE TABLE M_MachineOperationRemarks (
    MachineOperationCode TEXT,
    MachineOperationRemarksSequence INTEGER,
    Remarks TEXT
);
CREATE TABLE M_MachineOperationSuppliedGoodsSelections (
    MachineOperationCode TEXT,
    ConstitutionSequence INTEGER,
    ExpenseKindAggregateCode TEXT,
    SelectionFormula TEXT
);
CREATE TABLE C_MachineOperationsToCorrections (
    MachineOperationCode TEXT,
    CorrectionCode TEXT,
    DefaultSetting TEXT,
    DefaultSettingValue TEXT
);
CREATE TABLE C_MachineOperationsToExpenseKindAggregates (
    MachineOperationCode TEXT,
    ExpenseKindAggregateCode TEXT,
    DefaultSetting INTEGER
);
CREATE TABLE M_MachineOperationUnitPriceTableConstitutionAggregates (
    MachineOperationCode TEXT,
    ConstitutionAggregateSequence INTEGER,
    ConstitutionSequence INTEGER
);
CREATE TABLE M_MachineOperationUnitPriceTableConstitutions (
    MachineOperationCode TEXT,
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
CREATE TABLE M_MachineOperationUnitPriceTableConstitutionPrices (
    MachineOperationCode TEXT,
    ConstitutionSequence INTEGER,
    InputType TEXT,
    Formula TEXT,
    RoundFormula TEXT
);
CREATE TABLE M_MachineOperationUnitPriceTableConstitutionQuantities (
    MachineOperationCode TEXT,
    ConstitutionSequence INTEGER,
    InputType TEXT,
    Formula TEXT,
    RoundSettingKind INTEGER,
    RoundFormula TEXT
);
CREATE TABLE M_MachineOperationUnitPriceTableConstitutionRates (
    MachineOperationCode TEXT,
    ConstitutionSequence INTEGER,
    InputType TEXT,
    Formula TEXT,
    RoundFormula TEXT
);
CREATE TABLE M_MachineOperationUnitPriceTableConstitutionUnitPrices (
    MachineOperationCode TEXT,
    ConstitutionSequence INTEGER,
    InputType TEXT,
    Formula TEXT,
    RoundFormula TEXT
);
