-- Schema of License.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_UnitPriceYears (
    UnitPriceDistrictCode TEXT,
    UnitPriceYear TEXT,
    UnitPriceMonth TEXT,
    UnitPriceRevision INTEGER,
    IsOldData INTEGER
);
CREATE TABLE M_LicenseDistricts (
    LicenseDistrictCode TEXT,
    LicenseDistrictName TEXT,
    ProjectKindCode INTEGER,
    DisplayOrder INTEGER
);
CREATE TABLE M_Orderers (
    OrdererCode TEXT,
    OrdererName TEXT,
    DefaultStackViewType INTEGER,
    DefaultStackFixLevel INTEGER,
    DisplayOrder INTEGER
);
CREATE TABLE M_UnitPriceDistricts (
    UnitPriceDistrictCode TEXT,
    UnitPriceDistrictName TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE C_LicenseDistrictsToOrderers (
    LicenseDistrictCode TEXT,
    OrdererCode TEXT
);
CREATE TABLE C_LicensesToLicenseDistricts (
    ProductKey TEXT,
    LicenseDistrictCode TEXT
);
CREATE TABLE C_OrderersToUnitPriceDistricts (
    OrdererCode TEXT,
    UnitPriceDistrictCode TEXT
);
