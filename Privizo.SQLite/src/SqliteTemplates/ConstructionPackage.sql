-- Schema of ConstructionPackage.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_ConstructionPackageConditions (
    ConstructionPackageCode TEXT,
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
CREATE TABLE M_ConstructionPackageConditionDeployments (
    ConstructionPackageCode TEXT,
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
CREATE TABLE M_ConstructionPackageConditionDisableConditions (
    ConstructionPackageCode TEXT,
    DisableConditionSequence INTEGER,
    DisableConditionFormula TEXT,
    DisableConditionCode TEXT,
    DisableConditionItemCode TEXT
);
CREATE TABLE M_ConstructionPackageConditionInheritedConditions (
    ConstructionPackageCode TEXT,
    ConditionCode TEXT,
    ConditionItemCode TEXT,
    InheritedPriceTableType TEXT,
    InheritedPriceTableCode TEXT,
    InheritedConditionCode TEXT,
    InheritedConditionItemCode TEXT
);
CREATE TABLE M_ConstructionPackageConditionInputValues (
    ConstructionPackageCode TEXT,
    ConditionCode TEXT,
    Node INTEGER,
    DefaultInputValueFormula TEXT,
    PlaceHolderValueFormula TEXT,
    InputCheckFormula TEXT
);
CREATE TABLE M_ConstructionPackageConditionMaterialSelections (
    ConstructionPackageCode TEXT,
    ConditionCode TEXT,
    ConditionItemCode TEXT,
    BasicUnitPriceCode TEXT,
    RecommendFormula TEXT,
    Remarks TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_ConstructionPackageConditionPaths (
    ConstructionPackageCode TEXT,
    ConstitutionSequence INTEGER,
    ConditionSequence INTEGER,
    ConditionCode TEXT,
    ConditionItemCode TEXT
);
CREATE TABLE M_ConstructionPackageConditionPathValids (
    ConstructionPackageCode TEXT,
    ConditionCode TEXT
);
CREATE TABLE M_ConstructionPackageConditionSelectionValues (
    ConstructionPackageCode TEXT,
    ConditionCode TEXT,
    Node INTEGER,
    SelectionValue TEXT
);
CREATE TABLE M_ConstructionPackageContitutionRateTables (
    ConstructionPackageCode TEXT,
    ConstitutionSequence INTEGER,
    StandardUnitPrice TEXT,
    AdjustmentNumerator REAL,
    AdjustmentDenominator REAL,
    Remarks TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_ConstructionPackageCorrectionConditions (
    ConstructionPackageCode TEXT,
    CorrectionConditionSequence INTEGER,
    CorrectionTargetConstitutionSequence INTEGER,
    CorrectionTargetBasicUnitPriceCodeFormula TEXT,
    CorrectionCodeFormula TEXT,
    CorrectionValueFormula TEXT
);
CREATE TABLE M_ConstructionPackages (
    ConstructionPackageCode TEXT,
    ConstructionPackageDisplayCode TEXT,
    ConstructionPackageName TEXT,
    ConstructionPackageNameKana TEXT,
    ConstructionPackageNameAlias TEXT,
    ConstructionPackageStandardName TEXT,
    Unit TEXT,
    UnitPriceRoundFormula TEXT,
    Document TEXT,
    UpdateDate TEXT,
    StatementYearMonth TEXT,
    Remarks TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_ConstructionPackageFormulas (
    FormulaType INTEGER,
    FormulaSequence INTEGER,
    Formula TEXT,
    RoundInheritedType TEXT,
    RoundFormula TEXT
);
CREATE TABLE M_ConstructionPackageFormulaTypes (
    FormulaType INTEGER,
    FormulaTypeName TEXT,
    DisplayFormula TEXT,
    Remarks TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_ConstructionPackageFreeLoanMachineSelections (
    ConstructionPackageCode TEXT,
    ConstitutionSequence INTEGER,
    ConstitutionItemKey TEXT,
    ExpenseKindAggregateCode TEXT,
    SelectionFormula TEXT
);
CREATE TABLE M_ConstructionPackageFreeLoanMachineValuations (
    ConstructionPackageCode TEXT,
    ConstitutionSequence INTEGER,
    ConstitutionItemKey TEXT,
    FormulaType INTEGER,
    FormulaSequence INTEGER,
    Formula TEXT,
    RoundFormula TEXT
);
CREATE TABLE M_ConstructionPackagePDFConditions (
    ConstructionPackageCode TEXT,
    UpdateDate TEXT
);
CREATE TABLE M_ConstructionPackagePDFConditionDetails (
    ConstructionPackageCode TEXT,
    ConditionSequence INTEGER,
    ConditionCode TEXT,
    ConditionItemCode TEXT,
    ConditionTitleRegex TEXT
);
CREATE TABLE M_ConstructionPackageRemarks (
    ConstructionPackageCode TEXT,
    ConstructionPackageRemarksSequence INTEGER,
    Remarks TEXT
);
CREATE TABLE M_ConstructionPackageStandardAreaBasicUnitPrices (
    StandardBasicUnitPriceCode TEXT,
    StandardBasicUnitPrice TEXT
);
CREATE TABLE M_ConstructionPackageSuppliedGoodsSelections (
    ConstructionPackageCode TEXT,
    ConstitutionSequence INTEGER,
    ConstitutionItemKey TEXT,
    ExpenseKindAggregateCode TEXT,
    SelectionFormula TEXT
);
CREATE TABLE C_ConstructionPackagesToCorrections (
    ConstructionPackageCode TEXT,
    CorrectionCode TEXT,
    DefaultSetting INTEGER,
    DefaultSettingValue TEXT
);
CREATE TABLE C_ConstructionPackagesToExpenseKindAggregates (
    ConstructionPackageCode TEXT,
    ExpenseKindAggregateCode TEXT,
    DefaultSetting INTEGER
);
CREATE TABLE M_ConstructionPackageIndividualRoundSettings (
    ConstructionPackageCode TEXT,
    RoundSettingSequence INTEGER,
    RoundSettingItemKey TEXT,
    RoundFormula TEXT
);
CREATE TABLE M_ConstructionPackageContitutionRateItems (
    ConstructionPackageCode TEXT,
    ConstitutionSequence INTEGER,
    ConstitutionItemKey TEXT,
    MachineLaborMaterialConstitutionRate TEXT,
    ReferenceType TEXT,
    StandardAreaReferenceCodeFormula TEXT,
    StandardAreaUnitPriceFormula TEXT,
    StandardAreaUnitPriceRoundFormula TEXT,
    EstimateAreaReferenceCodeFormula TEXT,
    EstimateAreaUnitPriceFormula TEXT,
    EstimateAreaUnitPriceRoundFormula TEXT,
    RepresentativeMachineLaborMaterialStandardName TEXT,
    AdjustmentNumerator REAL,
    AdjustmentDenominator REAL,
    DisplayOrder INTEGER
);
