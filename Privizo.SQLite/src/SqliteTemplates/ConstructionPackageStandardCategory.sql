-- Schema of ConstructionPackageStandardCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_ConstructionPackageStandardCategories (
    ConstructionPackageStandardCategoryCode TEXT,
    ConstructionPackageStandardCategoryName TEXT,
    DisplayOrder INTEGER
);
