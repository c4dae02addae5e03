-- Schema of YardstickYears.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_YardstickYears (
    YardstickYear TEXT,
    YardstickMonth TEXT,
    YardstickRevision INTEGER
);
