-- Schema of ReportCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_ReportCategories (
    ReportCategoryCode TEXT,
    ReportCategoryName TEXT,
    DisplayOrder INTEGER
);
