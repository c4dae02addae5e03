-- Schema of MachineOperationYears.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_MachineOperationYears (
    MachineOperationYear TEXT,
    MachineOperationMonth TEXT,
    MachineOperationRevision INTEGER
);
