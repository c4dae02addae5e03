-- Schema of CorrectionYears.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_CorrectionYears (
    CorrectionYear TEXT,
    CorrectionMonth TEXT,
    CorrectionRevision INTEGER
);
