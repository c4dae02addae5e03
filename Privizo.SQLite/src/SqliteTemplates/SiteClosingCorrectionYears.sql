-- Schema of SiteClosingCorrectionYears.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_SiteClosingCorrectionYears (
    SiteClosingCorrectionYear TEXT,
    SiteClosingCorrectionMonth TEXT,
    SiteClosingCorrectionRevision INTEGER
);
