-- Schema of the embedded template TemporaryLicense.sqlite3 (an empty database holding this one
-- table). TemporaryLicenseDbLibrary inserts positionally: ProductKey, EncryptedStartDate,
-- EncryptedEndDate. Rebuild the template with: sqlite3 TemporaryLicense.sqlite3 < TemporaryLicense.sql
CREATE TABLE M_TemporaryLicenses (
    ProductKey TEXT NOT NULL PRIMARY KEY,
    EncryptedStartDate TEXT NOT NULL,
    EncryptedEndDate TEXT NOT NULL
);
