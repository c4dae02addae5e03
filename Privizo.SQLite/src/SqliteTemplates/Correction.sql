-- Schema of Correction.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_Corrections (
    CorrectionCode TEXT,
    Priority INTEGER,
    DisplayOrder INTEGER
);
CREATE TABLE M_CorrectionConstantValues (
    CorrectionCode TEXT,
    ConstantValue TEXT
);
CREATE TABLE M_CorrectionInputValues (
    CorrectionCode TEXT,
    DefaultInputValue TEXT,
    PlaceHolderValue TEXT,
    InputCheckFormula TEXT
);
CREATE TABLE M_CorrectionSelectionValues (
    CorrectionCode TEXT,
    SelectionSequence INTEGER,
    SelectionValue TEXT,
    SelectionDisplayValue TEXT,
    SelectionIconFileName TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_CorrectionTableSelectionValues (
    CorrectionCode TEXT,
    Cell TEXT,
    CellType INTEGER,
    CellValue TEXT,
    CellIconFileName TEXT
);
CREATE TABLE M_CorrectionRoundSettings (
    CorrectionCode TEXT,
    IsYenStop INTEGER,
    YenStopLength INTEGER,
    YenStopMethod INTEGER,
    IsSignificantDigits INTEGER,
    SignificantDigitsLength INTEGER,
    SignificantDigitsMethod INTEGER,
    RoundLength INTEGER,
    RoundMethod INTEGER
);
CREATE TABLE C_DetailsToCorrections (
    CorrectionCode TEXT,
    DefaultSetting INTEGER,
    DefaultSettingValue TEXT
);
