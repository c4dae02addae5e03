-- Schema of MachineOperationStandardCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_MachineOperationStandardCategories (
    MachineOperationStandardCategoryCode TEXT,
    MachineOperationStandardCategoryName TEXT,
    DisplayOrder INTEGER
);
