-- Schema of Report.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_Reports (
    ReportCode TEXT,
    ReportName TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_ReportConstitutions (
    ReportCode TEXT,
    ReportTemplateCode TEXT,
    ConstitutionSequence INTEGER
);
CREATE TABLE M_ReportTemplates (
    ReportTemplateCode TEXT,
    ReportTemplateName TEXT,
    ReportTemplateType INTEGER,
    ReportTemplateData TEXT
);
