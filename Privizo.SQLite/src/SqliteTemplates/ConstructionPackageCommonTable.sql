-- Schema of ConstructionPackageCommonTable.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_ConstructionPackageCommonTables (
    CommonTableCode TEXT,
    CommonTableNumber TEXT,
    CommonTableTitle TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_ConstructionPackageCommonTableCells (
    CommonTableCode TEXT,
    CommonTableCell TEXT,
    CommonTableCellType INTEGER,
    CommonTableCellValue TEXT
);
CREATE TABLE M_ConstructionPackageCommonTableRemarks (
    CommonTableCode TEXT,
    CommonTableRemarksSequence INTEGER,
    Remarks TEXT
);
