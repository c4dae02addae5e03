-- Schema of PriceTableKind.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_PriceTableKinds (
    YardstickYear TEXT,
    YardstickMonth TEXT,
    YardstickRevision INTEGER,
    ConstructionPackageYear TEXT,
    ConstructionPackageMonth TEXT,
    ConstructionPackageRevision INTEGER
);
