-- Schema of ExpenseKindAggregateYears.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_ExpenseKindAggregateYears (
    ExpenseKindAggregateYear TEXT,
    ExpenseKindAggregateMonth TEXT,
    ExpenseKindAggregateRevision INTEGER
);
