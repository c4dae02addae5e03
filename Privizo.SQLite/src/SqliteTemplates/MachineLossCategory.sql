-- Schema of MachineLossCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_MachineLossCategories (
    MachineLossCategoryCode TEXT,
    MachineLossCategoryName TEXT,
    DisplayOrder INTEGER
);
