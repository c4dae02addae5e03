-- Schema of ExpenseKindYears.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_ExpenseKindYears (
    ExpenseKindYear TEXT,
    ExpenseKindMonth TEXT,
    ExpenseKindRevision INTEGER
);
