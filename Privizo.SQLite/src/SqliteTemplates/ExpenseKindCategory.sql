-- Schema of ExpenseKindCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_ExpenseKindCategories (
    ExpenseKindCategoryCode TEXT,
    ExpenseKindCategoryName TEXT,
    DisplayOrder INTEGER
);
