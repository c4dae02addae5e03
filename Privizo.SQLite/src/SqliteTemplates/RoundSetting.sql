-- Schema of RoundSetting.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_RoundSettings (
    RoundSettingCode TEXT,
    RoundSettingName TEXT,
    IsAdvancedSetting INTEGER,
    IsDivideLevel INTEGER,
    IsAddUp1Yen INTEGER,
    IsRateOnlyCalculation INTEGER,
    IsEnableMultiSundryExpenseRound INTEGER,
    MinusRoundDirection INTEGER,
    Remarks TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_RoundSettingDetails (
    RoundSettingCode TEXT,
    Category01 TEXT,
    Category02 TEXT,
    Category03 TEXT,
    Category04 TEXT,
    Category05 TEXT,
    Category06 TEXT,
    Category07 TEXT,
    Category08 TEXT,
    Category09 TEXT,
    IsYenStop INTEGER,
    YenStopLength INTEGER,
    YenStopMethod INTEGER,
    IsSignificantDigits INTEGER,
    SignificantDigitsLength INTEGER,
    SignificantDigitsMethod INTEGER,
    RoundLength INTEGER,
    RoundMethod INTEGER
);
CREATE TABLE C_OrderersToRoundSettings (
    OrdererCode TEXT,
    RoundSettingCode TEXT
);
