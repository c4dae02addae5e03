-- Schema of PDF.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_PDFParsers (
    PDFParserType INTEGER,
    PDFParserName TEXT,
    Remarks TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE C_OrderersToPDFParsers (
    OrdererCode TEXT,
    PDFParserType INTEGER
);
