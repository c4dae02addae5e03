-- Schema of SiteClosingCorrection.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_SiteClosingCorrectionAccomplishes (
    SiteClosingSection INTEGER,
    AccomplishCode TEXT,
    AccomplishOrder INTEGER,
    LocalAccomplishName TEXT,
    DefaultSetting INTEGER
);
CREATE TABLE M_SiteClosingCorrectionKinds (
    SiteClosingSection INTEGER,
    CorrectionKindSequence INTEGER,
    CorrectionKindName TEXT
);
CREATE TABLE M_SiteClosingCorrectionRates (
    SiteClosingSection INTEGER,
    AccomplishCode TEXT,
    CorrectionKindSequence INTEGER,
    CorrectionRate REAL
);
CREATE TABLE M_SiteClosingBasicUnitPriceCorrections (
    SiteClosingSection INTEGER,
    CorrectionKindSequence INTEGER,
    TargetBasicUnitPriceType INTEGER,
    CorrectionDisplayName TEXT,
    CorrectionIconFileName TEXT,
    CorrectionTarget INTEGER,
    UnitPriceRoundFormula TEXT
);
CREATE TABLE M_SiteClosingExpenseCorrections (
    SiteClosingSection INTEGER,
    CorrectionKindSequence INTEGER,
    FormulaParameter TEXT
);
CREATE TABLE M_SiteClosingCorrections (
    SiteClosingSection INTEGER,
    MarketUnitPriceCorrectionDisplayName TEXT,
    MarketUnitPriceCorrectionIconFileName TEXT,
    StandardUnitPriceCorrectionDisplayName TEXT,
    StandardUnitPriceCorrectionIconFileName TEXT
);
