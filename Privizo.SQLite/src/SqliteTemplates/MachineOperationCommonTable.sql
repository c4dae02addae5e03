-- Schema of MachineOperationCommonTable.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_MachineOperationCommonTables (
    CommonTableCode TEXT,
    CommonTableNumber TEXT,
    CommonTableTitle TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_MachineOperationCommonTableCells (
    CommonTableCode TEXT,
    CommonTableCell TEXT,
    CommonTableCellType INTEGER,
    CommonTableCellValue TEXT
);
CREATE TABLE M_MachineOperationCommonTableRemarks (
    CommonTableCode TEXT,
    CommonTableRemarksSequence INTEGER,
    Remarks TEXT
);
