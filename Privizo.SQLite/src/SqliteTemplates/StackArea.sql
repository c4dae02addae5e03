-- Schema of StackArea.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_StackAreas (
    StackAreaCode TEXT,
    StackAreaName TEXT,
    StackAreaType INTEGER
);
CREATE TABLE M_StackAreaHierarchies (
    Node INTEGER,
    ParentNode INTEGER,
    StackAreaCode TEXT,
    DisplayOrder INTEGER
);
