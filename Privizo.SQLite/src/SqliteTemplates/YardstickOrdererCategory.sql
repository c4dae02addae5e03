-- Schema of YardstickOrdererCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_YardstickOrdererCategories (
    YardstickOrdererCategoryCode TEXT,
    YardstickOrdererCategoryName TEXT,
    DisplayOrder INTEGER
);
