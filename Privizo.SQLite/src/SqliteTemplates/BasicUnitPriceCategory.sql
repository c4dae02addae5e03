-- Schema of BasicUnitPriceCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_BasicUnitPriceCategories (
    BasicUnitPriceCategoryCode TEXT,
    BasicUnitPriceCategoryName TEXT,
    DisplayOrder INTEGER
);
