-- Schema of PriceTableStandardCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_PriceTableStandardCategories (
    PriceTableStandardCategoryCode TEXT,
    PriceTableStandardCategoryName TEXT,
    DisplayOrder INTEGER
);
