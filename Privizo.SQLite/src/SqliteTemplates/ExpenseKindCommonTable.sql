-- Schema of ExpenseKindCommonTable.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_ExpenseKindCommonTables (
    CommonTableCode TEXT,
    CommonTableNumber TEXT,
    CommonTableTitle TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_ExpenseKindCommonTableCells (
    CommonTableCode TEXT,
    CommonTableCell TEXT,
    CommonTableCellType INTEGER,
    CommonTableCellValue TEXT
);
CREATE TABLE M_ExpenseKindCommonTableRemarks (
    CommonTableCode TEXT,
    CommonTableRemarksSequence INTEGER,
    Remarks TEXT
);
