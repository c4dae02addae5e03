-- Schema of ExpenseKindAggregate.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_ExpenseKindAggregates (
    ExpenseKindAggregateCode TEXT,
    ExpenseKindAggregateName TEXT,
    Remarks TEXT,
    DisplayOrder INTEGER,
    ExpenseKindAggregateType INTEGER
);
CREATE TABLE M_ExpenseKindAggregatePDFMatchingRegularExpressions (
    ExpenseKindAggregateRegexSequence INTEGER,
    ExpenseKindAggregateRegex TEXT,
    ExpenseKindAggregateCode TEXT
);
CREATE TABLE C_DetailsToExpenseKindAggregates (
    ExpenseKindAggregateCode TEXT,
    DefaultSetting INTEGER
);
