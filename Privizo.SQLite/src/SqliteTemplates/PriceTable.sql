-- Schema of PriceTable.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_PriceTableHierarchies (
    Node INTEGER,
    ParentNode INTEGER,
    ElementType INTEGER,
    CategoryCode TEXT,
    CategoryName TEXT,
    PriceTableCode TEXT,
    DisplayOrder INTEGER
);
