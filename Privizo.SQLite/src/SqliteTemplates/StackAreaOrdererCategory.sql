-- Schema of StackAreaOrdererCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_StackAreaOrdererCategories (
    StackAreaOrdererCategoryCode TEXT,
    StackAreaOrdererCategoryName TEXT,
    DisplayOrder INTEGER
);
