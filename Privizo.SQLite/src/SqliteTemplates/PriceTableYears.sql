-- Schema of PriceTableYears.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_PriceTableYears (
    PriceTableYear TEXT,
    PriceTableMonth TEXT,
    PriceTableRevision INTEGER
);
