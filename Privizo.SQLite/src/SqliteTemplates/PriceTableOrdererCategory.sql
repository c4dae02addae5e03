-- Schema of PriceTableOrdererCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_PriceTableOrdererCategories (
    PriceTableOrdererCategoryCode TEXT,
    PriceTableOrdererCategoryName TEXT,
    DisplayOrder INTEGER
);
