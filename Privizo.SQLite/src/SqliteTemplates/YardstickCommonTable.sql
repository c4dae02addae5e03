-- Schema of YardstickCommonTable.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_YardstickCommonTables (
    CommonTableCode TEXT,
    CommonTableNumber TEXT,
    CommonTableTitle TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_YardstickCommonTableCells (
    CommonTableCode TEXT,
    CommonTableCell TEXT,
    CommonTableCellType INTEGER,
    CommonTableCellValue TEXT
);
CREATE TABLE M_YardstickCommonTableRemarks (
    CommonTableCode TEXT,
    CommonTableRemarksSequence INTEGER,
    Remarks TEXT
);
