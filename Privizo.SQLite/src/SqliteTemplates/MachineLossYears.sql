-- Schema of MachineLossYears.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_MachineLossYears (
    MachineLossYear TEXT,
    MachineLossMonth TEXT,
    MachineLossRevision INTEGER
);
