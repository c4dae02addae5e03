-- Schema of ReportYears.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_ReportYears (
    ReportYear TEXT,
    ReportMonth TEXT,
    ReportRevision INTEGER
);
