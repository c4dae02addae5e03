-- Schema of YardstickStandardCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_YardstickStandardCategories (
    YardstickStandardCategoryCode TEXT,
    YardstickStandardCategoryName TEXT,
    DisplayOrder INTEGER
);
