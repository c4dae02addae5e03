-- Schema of Master.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_Units (
    Unit TEXT,
    DisplayOrder INTEGER
);
