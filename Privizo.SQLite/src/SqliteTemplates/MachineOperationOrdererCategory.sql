-- Schema of MachineOperationOrdererCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_MachineOperationOrdererCategories (
    MachineOperationOrdererCategoryCode TEXT,
    MachineOperationOrdererCategoryName TEXT,
    DisplayOrder INTEGER
);
