-- Schema of Version.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_Versions (
    FileName TEXT,
    Version INTEGER
);
