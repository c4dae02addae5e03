-- Schema of SiteClosingCorrectionOrdererCategory.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_SiteClosingCorrectionOrdererCategories (
    SiteClosingCorrectionOrdererCategoryCode TEXT,
    SiteClosingCorrectionOrdererCategoryName TEXT,
    EstimateAreaEnabled INTEGER
);
