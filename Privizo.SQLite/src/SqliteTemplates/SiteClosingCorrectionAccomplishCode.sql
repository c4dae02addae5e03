-- Schema of SiteClosingCorrectionAccomplishCode.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_SiteClosingCorrectionAccomplishCodes (
    AccomplishCode TEXT,
    AccomplishName TEXT,
    Remarks TEXT
);
