-- Schema of ConstructionPackageYears.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_ConstructionPackageYears (
    ConstructionPackageYear TEXT,
    ConstructionPackageMonth TEXT,
    ConstructionPackageRevision INTEGER
);
