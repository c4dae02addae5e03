-- Schema of BasicUnitPriceAggregate.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_BasicUnitPriceAggregates (
    BasicUnitPriceAggregateCategoryCode TEXT,
    BasicUnitPriceAggregateCategoryName TEXT,
    BasicUnitPriceType INTEGER,
    DisplayOrder INTEGER
);
CREATE TABLE C_OriginalBasicUnitPricesToAggregates (
    BasicUnitPriceAggregateCategoryCode TEXT,
    DefaultSetting INTEGER,
    DisplayOrder INTEGER
);
