-- Schema of BasicUnitPriceYears.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_BasicUnitPriceYears (
    BasicUnitPriceYear TEXT,
    BasicUnitPriceMonth TEXT,
    BasicUnitPriceRevision INTEGER
);
