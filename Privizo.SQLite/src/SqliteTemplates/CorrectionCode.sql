-- Schema of CorrectionCode.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_CorrectionCodes (
    CorrectionCode TEXT,
    CorrectionName TEXT,
    CorrectionIconFileName TEXT,
    CorrectionType TEXT,
    CorrectionTarget INTEGER,
    Remarks TEXT,
    CanNotPDFMatching INTEGER,
    CorrectionNameRegex TEXT,
    PriorityOrder INTEGER
);
CREATE TABLE M_CorrectionTargetBasicUnitPriceTypes (
    CorrectionCode TEXT,
    TargetBasicUnitPriceTypeSequence INTEGER,
    TargetBasicUnitPriceType INTEGER
);
