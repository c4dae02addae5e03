-- Schema of ExpenseKind.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_ExpenseKindApplicationTypes (
    ExpenseKindCode TEXT,
    Sequence INTEGER,
    ApplicationTypeName TEXT
);
CREATE TABLE M_ExpenseKindConditions (
    ExpenseKindCode TEXT,
    ConditionCode TEXT,
    Node INTEGER,
    ParentNode INTEGER,
    ConditionItemCode TEXT,
    ConditionTitle TEXT,
    ConditionTitleAlias TEXT,
    ConditionTitleRegex TEXT,
    InputType TEXT,
    RecommendFormula TEXT,
    CanNotPDFMatching INTEGER,
    Annotation TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_ExpenseKindConditionDisableConditions (
    ExpenseKindCode TEXT,
    DisableConditionSequence INTEGER,
    DisableConditionFormula TEXT,
    DisableConditionCode TEXT,
    DisableConditionItemCode TEXT
);
CREATE TABLE M_ExpenseKindConditionInputValues (
    ExpenseKindCode TEXT,
    ConditionCode TEXT,
    Node INTEGER,
    DefaultInputValueFormula TEXT,
    PlaceHolderValueFormula TEXT,
    InputCheckFormula TEXT
);
CREATE TABLE M_ExpenseKindConditionSelectionValues (
    ExpenseKindCode TEXT,
    ConditionCode TEXT,
    Node INTEGER,
    SelectionValue TEXT
);
CREATE TABLE M_ExpenseKindConstitutions (
    ExpenseKindCode TEXT,
    ConstitutionSequence INTEGER,
    ExpenseKindItemCode TEXT,
    ExpenseKindItemLevel INTEGER,
    ExpenseKindItemName TEXT,
    ConstructionCostConstitutionType INTEGER,
    CombineAdditionTargetType INTEGER,
    IsDeemedAssignLine INTEGER,
    IsReferSingleColumn INTEGER,
    EditableType INTEGER,
    IsHiddenReportMainAreaItem INTEGER,
    IsHiddenReportNotMainAreaItem INTEGER,
    HiddenFormula TEXT,
    Formula TEXT,
    RoundFormula TEXT,
    CommentFormula TEXT,
    CommentRoundFormula TEXT,
    ConstructionPriceAdjustmentSequenceFormula TEXT,
    ConstructionPriceAdjustmentMinimumLimit REAL,
    Remarks TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_ExpenseKinds (
    ExpenseKindCode TEXT,
    ExpenseKindName TEXT,
    ExpenseKindNameKana TEXT,
    ExpenseKindNameAlias TEXT,
    ExpenseKindNameRegex TEXT,
    ExpenseKindStandardName TEXT,
    WorkPeriodCalculationMethod INTEGER,
    Document TEXT,
    ApplicableYearVersionStartDate TEXT,
    ApplicableYearVersionEndDate TEXT,
    UpdateDate TEXT,
    Remarks TEXT,
    OrderingSourceAncillaryInformation TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_ExpenseKindHierarchies (
    Node INTEGER,
    ParentNode INTEGER,
    ElementType INTEGER,
    CategoryCode TEXT,
    CategoryName TEXT,
    ExpenseKindCode TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_ExpenseKindLimitPriceRoundFormulas (
    ExpenseKindCode TEXT,
    RoundFormula TEXT
);
CREATE TABLE M_ExpenseKindRandomCoefficients (
    ExpenseKindCode TEXT,
    CoefficientSequence INTEGER,
    Coefficient REAL
);
CREATE TABLE M_ExpenseKindRemarks (
    ExpenseKindCode TEXT,
    ExpenseKindRemarksSequence INTEGER,
    Remarks TEXT
);
CREATE TABLE C_ExpenseKindsToExpenseKindAggregates (
    ExpenseKindCode TEXT,
    ExpenseKindAggregateCode TEXT
);
