-- Schema of ConstructionPackageOrdererCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_ConstructionPackageOrdererCategories (
    ConstructionPackageOrdererCategoryCode TEXT,
    ConstructionPackageOrdererCategoryName TEXT,
    DisplayOrder INTEGER
);
