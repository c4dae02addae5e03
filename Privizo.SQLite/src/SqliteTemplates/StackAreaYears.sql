-- Schema of StackAreaYears.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_StackAreaYears (
    StackAreaYear TEXT,
    StackAreaMonth TEXT,
    StackAreaRevision INTEGER
);
