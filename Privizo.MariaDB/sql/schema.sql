-- MariaDB schema of the master database (010 Privizo.MariaDB).
-- Column order follows the positional INSERTs of the DAOs; types follow the DB entities.
-- Tables that a DAO upserts (ON DUPLICATE KEY UPDATE) have the primary key that upsert needs;
-- the others carry a unique key over their identifying columns.
-- The stored procedures Insert*From{CRI,ERA}* that BasicUnitPrice{,Detail,Hierarchy}Dao and
-- MachineLoss{,Detail,Hierarchy}Dao call are in procedures.sql beside this file, loaded after it.

CREATE TABLE C_BasicUnitPricesToAggregates (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceAggregateCategoryCode VARCHAR(64),
  DefaultSetting BOOLEAN,
  DisplayOrder BIGINT,
  UNIQUE KEY UK_C_BasicUnitPricesToAggregates (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, BasicUnitPriceAggregateCategoryCode)
);

CREATE TABLE C_BasicUnitPricesToCorrections (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceCode VARCHAR(64) NOT NULL,
  CorrectionCode VARCHAR(64) NOT NULL,
  DefaultSetting SMALLINT,
  DefaultSettingValue TEXT,
  DefaultInvalidSetting SMALLINT,
  UNIQUE KEY UK_C_BasicUnitPricesToCorrections (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, BasicUnitPriceCode, CorrectionCode)
);

CREATE TABLE C_BasicUnitPricesToExpenseKindAggregates (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceCode VARCHAR(64) NOT NULL,
  ExpenseKindAggregateCode VARCHAR(64) NOT NULL,
  DefaultSetting SMALLINT,
  UNIQUE KEY UK_C_BasicUnitPricesToExpenseKindAggregates (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, BasicUnitPriceCode, ExpenseKindAggregateCode)
);

CREATE TABLE C_ConstructionPackagesToCorrections (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  CorrectionCode VARCHAR(64) NOT NULL,
  DefaultSetting SMALLINT,
  DefaultSettingValue TEXT,
  UNIQUE KEY UK_C_ConstructionPackagesToCorrections (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, CorrectionCode)
);

CREATE TABLE C_ConstructionPackagesToExpenseKindAggregates (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ExpenseKindAggregateCode VARCHAR(64) NOT NULL,
  DefaultSetting SMALLINT,
  UNIQUE KEY UK_C_ConstructionPackagesToExpenseKindAggregates (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ExpenseKindAggregateCode)
);

CREATE TABLE C_DetailsToCorrections (
  CorrectionYear VARCHAR(10) NOT NULL,
  CorrectionMonth VARCHAR(10) NOT NULL,
  CorrectionRevision SMALLINT NOT NULL,
  CorrectionCode VARCHAR(64) NOT NULL,
  DefaultSetting SMALLINT,
  DefaultSettingValue TEXT,
  UNIQUE KEY UK_C_DetailsToCorrections (CorrectionYear, CorrectionMonth, CorrectionRevision, CorrectionCode)
);

CREATE TABLE C_DetailsToExpenseKindAggregates (
  ExpenseKindAggregateYear VARCHAR(10) NOT NULL,
  ExpenseKindAggregateMonth VARCHAR(10) NOT NULL,
  ExpenseKindAggregateRevision SMALLINT NOT NULL,
  ExpenseKindAggregateCode VARCHAR(64) NOT NULL,
  DefaultSetting SMALLINT,
  UNIQUE KEY UK_C_DetailsToExpenseKindAggregates (ExpenseKindAggregateYear, ExpenseKindAggregateMonth, ExpenseKindAggregateRevision, ExpenseKindAggregateCode)
);

CREATE TABLE C_ExpenseKindsToExpenseKindAggregates (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  ExpenseKindCode VARCHAR(64) NOT NULL,
  ExpenseKindAggregateCode VARCHAR(64) NOT NULL,
  UNIQUE KEY UK_C_ExpenseKindsToExpenseKindAggregates (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ExpenseKindCode, ExpenseKindAggregateCode)
);

CREATE TABLE C_LicenseDistrictsToOrderers (
  LicenseDistrictCode VARCHAR(64) NOT NULL,
  OrdererCode VARCHAR(64) NOT NULL,
  UNIQUE KEY UK_C_LicenseDistrictsToOrderers (LicenseDistrictCode, OrdererCode)
);

CREATE TABLE C_LicensesToLicenseDistricts (
  ProductKey VARCHAR(64) NOT NULL,
  LicenseDistrictCode VARCHAR(64) NOT NULL,
  UNIQUE KEY UK_C_LicensesToLicenseDistricts (ProductKey, LicenseDistrictCode)
);

CREATE TABLE C_MachineOperationsToCorrections (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  CorrectionCode VARCHAR(64) NOT NULL,
  DefaultSetting SMALLINT,
  DefaultSettingValue TEXT,
  UNIQUE KEY UK_C_MachineOperationsToCorrections (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, CorrectionCode)
);

CREATE TABLE C_MachineOperationsToExpenseKindAggregates (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ExpenseKindAggregateCode VARCHAR(64) NOT NULL,
  DefaultSetting SMALLINT,
  UNIQUE KEY UK_C_MachineOperationsToExpenseKindAggregates (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ExpenseKindAggregateCode)
);

CREATE TABLE C_NotificationsToLicenses (
  NotificationCode VARCHAR(64) NOT NULL,
  ProductKey VARCHAR(64) NOT NULL,
  UNIQUE KEY UK_C_NotificationsToLicenses (NotificationCode, ProductKey)
);

CREATE TABLE C_OrderersToPDFParsers (
  OrdererCode VARCHAR(64) NOT NULL,
  PDFParserType INT,
  UNIQUE KEY UK_C_OrderersToPDFParsers (OrdererCode, PDFParserType)
);

CREATE TABLE C_OrderersToRoundSettings (
  OrdererCode VARCHAR(64) NOT NULL,
  RoundSettingCode VARCHAR(64) NOT NULL,
  UNIQUE KEY UK_C_OrderersToRoundSettings (OrdererCode, RoundSettingCode)
);

CREATE TABLE C_OrderersToUnitPriceDistricts (
  OrdererCode VARCHAR(64) NOT NULL,
  UnitPriceDistrictCode VARCHAR(64) NOT NULL,
  UNIQUE KEY UK_C_OrderersToUnitPriceDistricts (OrdererCode, UnitPriceDistrictCode)
);

CREATE TABLE C_OriginalBasicUnitPricesToAggregates (
  BasicUnitPriceAggregateCategoryCode VARCHAR(64),
  DefaultSetting BOOLEAN,
  DisplayOrder BIGINT,
  UNIQUE KEY UK_C_OriginalBasicUnitPricesToAggregates (BasicUnitPriceAggregateCategoryCode)
);

CREATE TABLE C_PriceTableStandardYearsToPriceTableKinds (
  PriceTableStandardYear VARCHAR(10) NOT NULL,
  PriceTableStandardMonth VARCHAR(10) NOT NULL,
  PriceTableStandardRevision SMALLINT NOT NULL,
  PriceTableYear VARCHAR(10) NOT NULL,
  PriceTableMonth VARCHAR(10) NOT NULL,
  PriceTableRevision SMALLINT NOT NULL,
  PriceTableOrdererCategoryCode VARCHAR(64) NOT NULL,
  UNIQUE KEY UK_C_PriceTableStandardYearsToPriceTableKinds (PriceTableStandardYear, PriceTableStandardMonth, PriceTableStandardRevision, PriceTableYear, PriceTableMonth, PriceTableRevision, PriceTableOrdererCategoryCode)
);

CREATE TABLE C_UnitPriceKindsToBasicUnitPrices (
  UnitPriceDistrictCode VARCHAR(64) NOT NULL,
  UnitPriceYear VARCHAR(10) NOT NULL,
  UnitPriceMonth VARCHAR(10) NOT NULL,
  UnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  Priority SMALLINT,
  UNIQUE KEY UK_C_UnitPriceKindsToBasicUnitPrices (UnitPriceDistrictCode, UnitPriceYear, UnitPriceMonth, UnitPriceRevision, BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode)
);

CREATE TABLE C_UnitPriceKindsToCorrections (
  UnitPriceDistrictCode VARCHAR(64) NOT NULL,
  UnitPriceYear VARCHAR(10) NOT NULL,
  UnitPriceMonth VARCHAR(10) NOT NULL,
  UnitPriceRevision SMALLINT NOT NULL,
  CorrectionYear VARCHAR(10) NOT NULL,
  CorrectionMonth VARCHAR(10) NOT NULL,
  CorrectionRevision SMALLINT NOT NULL,
  UNIQUE KEY UK_C_UnitPriceKindsToCorrections (UnitPriceDistrictCode, UnitPriceYear, UnitPriceMonth, UnitPriceRevision, CorrectionYear, CorrectionMonth, CorrectionRevision)
);

CREATE TABLE C_UnitPriceKindsToExpenseKindAggregates (
  UnitPriceDistrictCode VARCHAR(64) NOT NULL,
  UnitPriceYear VARCHAR(10) NOT NULL,
  UnitPriceMonth VARCHAR(10) NOT NULL,
  UnitPriceRevision SMALLINT NOT NULL,
  ExpenseKindAggregateYear VARCHAR(10) NOT NULL,
  ExpenseKindAggregateMonth VARCHAR(10) NOT NULL,
  ExpenseKindAggregateRevision SMALLINT NOT NULL,
  UNIQUE KEY UK_C_UnitPriceKindsToExpenseKindAggregates (UnitPriceDistrictCode, UnitPriceYear, UnitPriceMonth, UnitPriceRevision, ExpenseKindAggregateYear, ExpenseKindAggregateMonth, ExpenseKindAggregateRevision)
);

CREATE TABLE C_UnitPriceKindsToExpenseKinds (
  UnitPriceDistrictCode VARCHAR(64) NOT NULL,
  UnitPriceYear VARCHAR(10) NOT NULL,
  UnitPriceMonth VARCHAR(10) NOT NULL,
  UnitPriceRevision SMALLINT NOT NULL,
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  IsDefault BOOLEAN,
  UNIQUE KEY UK_C_UnitPriceKindsToExpenseKinds (UnitPriceDistrictCode, UnitPriceYear, UnitPriceMonth, UnitPriceRevision, ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode)
);

CREATE TABLE C_UnitPriceKindsToMachineLosses (
  UnitPriceDistrictCode VARCHAR(64) NOT NULL,
  UnitPriceYear VARCHAR(10) NOT NULL,
  UnitPriceMonth VARCHAR(10) NOT NULL,
  UnitPriceRevision SMALLINT NOT NULL,
  MachineLossYear VARCHAR(10) NOT NULL,
  MachineLossMonth VARCHAR(10) NOT NULL,
  MachineLossRevision SMALLINT NOT NULL,
  MachineLossCategoryCode VARCHAR(64) NOT NULL,
  UNIQUE KEY UK_C_UnitPriceKindsToMachineLosses (UnitPriceDistrictCode, UnitPriceYear, UnitPriceMonth, UnitPriceRevision, MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode)
);

CREATE TABLE C_UnitPriceKindsToPriceTableStandards (
  UnitPriceDistrictCode VARCHAR(64) NOT NULL,
  UnitPriceYear VARCHAR(10) NOT NULL,
  UnitPriceMonth VARCHAR(10) NOT NULL,
  UnitPriceRevision SMALLINT NOT NULL,
  PriceTableStandardYear VARCHAR(10) NOT NULL,
  PriceTableStandardMonth VARCHAR(10) NOT NULL,
  PriceTableStandardRevision SMALLINT NOT NULL,
  IsDefault BOOLEAN,
  UNIQUE KEY UK_C_UnitPriceKindsToPriceTableStandards (UnitPriceDistrictCode, UnitPriceYear, UnitPriceMonth, UnitPriceRevision, PriceTableStandardYear, PriceTableStandardMonth, PriceTableStandardRevision)
);

CREATE TABLE C_UnitPriceKindsToPriceTables (
  UnitPriceDistrictCode VARCHAR(64) NOT NULL,
  UnitPriceYear VARCHAR(10) NOT NULL,
  UnitPriceMonth VARCHAR(10) NOT NULL,
  UnitPriceRevision SMALLINT NOT NULL,
  PriceTableStandardYear VARCHAR(10) NOT NULL,
  PriceTableStandardMonth VARCHAR(10) NOT NULL,
  PriceTableStandardRevision SMALLINT NOT NULL,
  PriceTableYear VARCHAR(10) NOT NULL,
  PriceTableMonth VARCHAR(10) NOT NULL,
  PriceTableRevision SMALLINT NOT NULL,
  PriceTableOrdererCategoryCode VARCHAR(64) NOT NULL,
  DisplayOrder BIGINT,
  UNIQUE KEY UK_C_UnitPriceKindsToPriceTables (UnitPriceDistrictCode, UnitPriceYear, UnitPriceMonth, UnitPriceRevision, PriceTableStandardYear, PriceTableStandardMonth, PriceTableStandardRevision, PriceTableYear, PriceTableMonth, PriceTableRevision, PriceTableOrdererCategoryCode)
);

CREATE TABLE C_UnitPriceKindsToReports (
  UnitPriceDistrictCode VARCHAR(64) NOT NULL,
  UnitPriceYear VARCHAR(10) NOT NULL,
  UnitPriceMonth VARCHAR(10) NOT NULL,
  UnitPriceRevision SMALLINT NOT NULL,
  ReportYear VARCHAR(10) NOT NULL,
  ReportMonth VARCHAR(10) NOT NULL,
  ReportRevision SMALLINT NOT NULL,
  ReportCategoryCode VARCHAR(64) NOT NULL,
  Priority SMALLINT,
  UNIQUE KEY UK_C_UnitPriceKindsToReports (UnitPriceDistrictCode, UnitPriceYear, UnitPriceMonth, UnitPriceRevision, ReportYear, ReportMonth, ReportRevision, ReportCategoryCode)
);

CREATE TABLE C_UnitPriceKindsToSiteClosingCorrections (
  UnitPriceDistrictCode VARCHAR(64) NOT NULL,
  UnitPriceYear VARCHAR(10) NOT NULL,
  UnitPriceMonth VARCHAR(10) NOT NULL,
  UnitPriceRevision SMALLINT NOT NULL,
  SiteClosingCorrectionYear VARCHAR(10) NOT NULL,
  SiteClosingCorrectionMonth VARCHAR(10) NOT NULL,
  SiteClosingCorrectionRevision SMALLINT NOT NULL,
  SiteClosingCorrectionOrdererCategoryCode VARCHAR(64) NOT NULL,
  SiteClosingCorrectionOrdererCategoryName TEXT,
  UNIQUE KEY UK_C_UnitPriceKindsToSiteClosingCorrections (UnitPriceDistrictCode, UnitPriceYear, UnitPriceMonth, UnitPriceRevision, SiteClosingCorrectionYear, SiteClosingCorrectionMonth, SiteClosingCorrectionRevision, SiteClosingCorrectionOrdererCategoryCode)
);

CREATE TABLE C_UnitPriceKindsToStackAreas (
  UnitPriceDistrictCode VARCHAR(64) NOT NULL,
  UnitPriceYear VARCHAR(10) NOT NULL,
  UnitPriceMonth VARCHAR(10) NOT NULL,
  UnitPriceRevision SMALLINT NOT NULL,
  StackAreaYear VARCHAR(10) NOT NULL,
  StackAreaMonth VARCHAR(10) NOT NULL,
  StackAreaRevision SMALLINT NOT NULL,
  StackAreaOrdererCategoryCode VARCHAR(64) NOT NULL,
  UNIQUE KEY UK_C_UnitPriceKindsToStackAreas (UnitPriceDistrictCode, UnitPriceYear, UnitPriceMonth, UnitPriceRevision, StackAreaYear, StackAreaMonth, StackAreaRevision, StackAreaOrdererCategoryCode)
);

CREATE TABLE C_YardsticksToCorrections (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  CorrectionCode VARCHAR(64) NOT NULL,
  DefaultSetting SMALLINT,
  DefaultSettingValue TEXT,
  UNIQUE KEY UK_C_YardsticksToCorrections (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, CorrectionCode)
);

CREATE TABLE C_YardsticksToExpenseKindAggregates (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ExpenseKindAggregateCode VARCHAR(64) NOT NULL,
  DefaultSetting SMALLINT,
  UNIQUE KEY UK_C_YardsticksToExpenseKindAggregates (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ExpenseKindAggregateCode)
);

CREATE TABLE M_BasicUnitPriceAdditionRates (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceCode VARCHAR(64) NOT NULL,
  BasicUnitPriceSequence SMALLINT NOT NULL,
  AdditionSymbol TEXT,
  AdditionName TEXT,
  AdditionRate DECIMAL(38,10),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_BasicUnitPriceAdditionRates (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, BasicUnitPriceCode, BasicUnitPriceSequence)
);

CREATE TABLE M_BasicUnitPriceAggregates (
  BasicUnitPriceAggregateCategoryCode VARCHAR(64),
  BasicUnitPriceAggregateCategoryName TEXT,
  BasicUnitPriceType SMALLINT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_BasicUnitPriceAggregates (BasicUnitPriceAggregateCategoryCode)
);

CREATE TABLE M_BasicUnitPriceCategories (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceCategoryName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_BasicUnitPriceCategories (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode)
);

CREATE TABLE M_BasicUnitPriceCoefficients (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceCode VARCHAR(64) NOT NULL,
  BasicUnitPriceSequence SMALLINT NOT NULL,
  CoefficientSymbol TEXT,
  CoefficientName TEXT,
  Coefficient DECIMAL(38,10),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_BasicUnitPriceCoefficients (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, BasicUnitPriceCode, BasicUnitPriceSequence)
);

CREATE TABLE M_BasicUnitPriceDetails (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceCode VARCHAR(64) NOT NULL,
  BasicUnitPriceSequence SMALLINT NOT NULL,
  BasicUnitPriceType SMALLINT,
  Unit TEXT,
  UnitPrice DECIMAL(38,10),
  UnitPriceType SMALLINT,
  IsNotSiteClosingCorrectionTarget BOOLEAN,
  Document TEXT,
  SelectionUnitPrice TEXT,
  UpdateDate DATETIME,
  Remarks TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, BasicUnitPriceCode, BasicUnitPriceSequence)
);

CREATE TABLE M_BasicUnitPriceHierarchies (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  ParentNode BIGINT,
  ElementType SMALLINT,
  CategoryCode VARCHAR(64),
  CategoryName TEXT,
  BasicUnitPriceCode VARCHAR(64),
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_BasicUnitPriceHierarchies (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, Node, CategoryCode, BasicUnitPriceCode)
);

CREATE TABLE M_BasicUnitPriceRoundSettings (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceCode VARCHAR(64) NOT NULL,
  IsYenStop INT,
  YenStopLength INT,
  YenStopMethod INT,
  IsSignificantDigits INT,
  SignificantDigitsLength INT,
  SignificantDigitsMethod INT,
  RoundLength INT,
  RoundMethod INT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_BasicUnitPriceRoundSettings (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, BasicUnitPriceCode)
);

CREATE TABLE M_BasicUnitPriceUnitConversions (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceCode VARCHAR(64) NOT NULL,
  BasicUnitPriceUnitSequence SMALLINT NOT NULL,
  Unit VARCHAR(64),
  Factor DECIMAL(38,10),
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_BasicUnitPriceUnitConversions (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, BasicUnitPriceCode, BasicUnitPriceUnitSequence, Unit)
);

CREATE TABLE M_BasicUnitPriceYears (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_BasicUnitPriceYears (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision)
);

CREATE TABLE M_BasicUnitPrices (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceCode VARCHAR(64) NOT NULL,
  BasicUnitPriceDisplayCode TEXT,
  BasicUnitPriceName TEXT,
  BasicUnitPriceNameKana TEXT,
  BasicUnitPriceNameAlias TEXT,
  BasicUnitPriceStandardName TEXT,
  BasicUnitPriceAggregateCategoryCode TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, BasicUnitPriceCode)
);

CREATE TABLE M_CRIBasicUnitPriceCategories1 (
  CRIBasicUnitPriceYear VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceMonth VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceRevision SMALLINT NOT NULL,
  CRIBasicUnitPriceDistrictCode VARCHAR(64) NOT NULL,
  CRICategory1Code VARCHAR(64) NOT NULL,
  CRICategory1Name TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CRIBasicUnitPriceCategories1 (CRIBasicUnitPriceYear, CRIBasicUnitPriceMonth, CRIBasicUnitPriceRevision, CRIBasicUnitPriceDistrictCode, CRICategory1Code)
);

CREATE TABLE M_CRIBasicUnitPriceCategories2 (
  CRIBasicUnitPriceYear VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceMonth VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceRevision SMALLINT NOT NULL,
  CRIBasicUnitPriceDistrictCode VARCHAR(64) NOT NULL,
  CRICategory1Code VARCHAR(64) NOT NULL,
  CRICategory2Code VARCHAR(64) NOT NULL,
  CRICategory2Name TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CRIBasicUnitPriceCategories2 (CRIBasicUnitPriceYear, CRIBasicUnitPriceMonth, CRIBasicUnitPriceRevision, CRIBasicUnitPriceDistrictCode, CRICategory1Code, CRICategory2Code)
);

CREATE TABLE M_CRIBasicUnitPriceCategories3 (
  CRIBasicUnitPriceYear VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceMonth VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceRevision SMALLINT NOT NULL,
  CRIBasicUnitPriceDistrictCode VARCHAR(64) NOT NULL,
  CRICategory1Code VARCHAR(64) NOT NULL,
  CRICategory2Code VARCHAR(64) NOT NULL,
  CRICategory3Code VARCHAR(64) NOT NULL,
  CRICategory3Name TEXT,
  CRICategory3ShortName TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CRIBasicUnitPriceCategories3 (CRIBasicUnitPriceYear, CRIBasicUnitPriceMonth, CRIBasicUnitPriceRevision, CRIBasicUnitPriceDistrictCode, CRICategory1Code, CRICategory2Code, CRICategory3Code)
);

CREATE TABLE M_CRIBasicUnitPriceCities (
  CRIBasicUnitPriceYear VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceMonth VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceRevision SMALLINT NOT NULL,
  CRIBasicUnitPriceDistrictCode VARCHAR(64) NOT NULL,
  CRICityCode VARCHAR(64) NOT NULL,
  CRICityName TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CRIBasicUnitPriceCities (CRIBasicUnitPriceYear, CRIBasicUnitPriceMonth, CRIBasicUnitPriceRevision, CRIBasicUnitPriceDistrictCode, CRICityCode)
);

CREATE TABLE M_CRIBasicUnitPriceDistricts (
  CRIBasicUnitPriceYear VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceMonth VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceRevision SMALLINT NOT NULL,
  CRIBasicUnitPriceDistrictCode VARCHAR(64) NOT NULL,
  CRIBasicUnitPriceDistrictName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CRIBasicUnitPriceDistricts (CRIBasicUnitPriceYear, CRIBasicUnitPriceMonth, CRIBasicUnitPriceRevision, CRIBasicUnitPriceDistrictCode)
);

CREATE TABLE M_CRIBasicUnitPriceUnits (
  CRIBasicUnitPriceYear VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceMonth VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceRevision SMALLINT NOT NULL,
  CRIBasicUnitPriceDistrictCode VARCHAR(64) NOT NULL,
  CRIUnitCode VARCHAR(64) NOT NULL,
  CRIUnitName TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CRIBasicUnitPriceUnits (CRIBasicUnitPriceYear, CRIBasicUnitPriceMonth, CRIBasicUnitPriceRevision, CRIBasicUnitPriceDistrictCode, CRIUnitCode)
);

CREATE TABLE M_CRIBasicUnitPriceYears (
  CRIBasicUnitPriceYear VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceMonth VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CRIBasicUnitPriceYears (CRIBasicUnitPriceYear, CRIBasicUnitPriceMonth, CRIBasicUnitPriceRevision)
);

CREATE TABLE M_CRIBasicUnitPrices (
  CRIBasicUnitPriceYear VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceMonth VARCHAR(10) NOT NULL,
  CRIBasicUnitPriceRevision SMALLINT NOT NULL,
  CRIBasicUnitPriceDistrictCode VARCHAR(64) NOT NULL,
  CRICategory1Code VARCHAR(64) NOT NULL,
  CRICategory2Code VARCHAR(64) NOT NULL,
  CRICategory3Code VARCHAR(64) NOT NULL,
  CRICategory4Code VARCHAR(64) NOT NULL,
  CRIItemName TEXT,
  CRIStandardName TEXT,
  CRIDistributionStageCode VARCHAR(64),
  CRITransactionKindCode VARCHAR(64),
  CRIHandoverCode VARCHAR(64),
  CRIUnitCode VARCHAR(64),
  CRICityCode VARCHAR(64),
  CRIUnitPriceType TEXT,
  CRIUnitPrice TEXT,
  CRIPostedPage TEXT,
  CRIExplanatoryNote TEXT,
  CRIOperationYears TEXT,
  CRIProvidedCityCode VARCHAR(64),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CRIBasicUnitPrices (CRIBasicUnitPriceYear, CRIBasicUnitPriceMonth, CRIBasicUnitPriceRevision, CRIBasicUnitPriceDistrictCode, CRICategory1Code, CRICategory2Code, CRICategory3Code, CRICategory4Code, CRIDistributionStageCode, CRITransactionKindCode, CRIHandoverCode, CRIUnitCode, CRICityCode, CRIProvidedCityCode)
);

CREATE TABLE M_ConstructionPackageCommonTableCells (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  CommonTableCode VARCHAR(64) NOT NULL,
  CommonTableCell VARCHAR(64) NOT NULL,
  CommonTableCellType SMALLINT,
  CommonTableCellValue TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageCommonTableCells (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, CommonTableCode, CommonTableCell)
);

CREATE TABLE M_ConstructionPackageCommonTableRemarks (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  CommonTableCode VARCHAR(64) NOT NULL,
  CommonTableRemarksSequence SMALLINT NOT NULL,
  Remarks TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageCommonTableRemarks (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, CommonTableCode, CommonTableRemarksSequence)
);

CREATE TABLE M_ConstructionPackageCommonTables (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  CommonTableCode VARCHAR(64) NOT NULL,
  CommonTableNumber TEXT,
  CommonTableTitle TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, CommonTableCode)
);

CREATE TABLE M_ConstructionPackageConditionDeployments (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  TargetPriceTableCode VARCHAR(64) NOT NULL,
  TargetPriceTableType TEXT,
  TargetConditionCode VARCHAR(64),
  TargetConditionItemCode VARCHAR(64),
  TextInputValue TEXT,
  BasicUnitPriceCode VARCHAR(64),
  Name TEXT,
  StandardName TEXT,
  Unit VARCHAR(64),
  Quantity DECIMAL(38,10),
  UnitPrice DECIMAL(38,10),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageConditionDeployments (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, TargetPriceTableCode, TargetConditionCode, TargetConditionItemCode, BasicUnitPriceCode, Unit)
);

CREATE TABLE M_ConstructionPackageConditionDisableConditions (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  DisableConditionSequence SMALLINT NOT NULL,
  DisableConditionFormula TEXT,
  DisableConditionCode VARCHAR(64),
  DisableConditionItemCode VARCHAR(64),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageConditionDisableConditions (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, DisableConditionSequence, DisableConditionCode, DisableConditionItemCode)
);

CREATE TABLE M_ConstructionPackageConditionInheritedConditions (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  ConditionItemCode VARCHAR(64),
  InheritedPriceTableType TEXT,
  InheritedPriceTableCode VARCHAR(64),
  InheritedConditionCode VARCHAR(64),
  InheritedConditionItemCode VARCHAR(64),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageConditionInheritedConditions (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConditionCode, ConditionItemCode, InheritedPriceTableCode, InheritedConditionCode, InheritedConditionItemCode)
);

CREATE TABLE M_ConstructionPackageConditionInputValues (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  DefaultInputValueFormula TEXT,
  PlaceHolderValueFormula TEXT,
  InputCheckFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageConditionInputValues (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConditionCode, Node)
);

CREATE TABLE M_ConstructionPackageConditionMaterialSelections (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  ConditionItemCode VARCHAR(64),
  BasicUnitPriceCode VARCHAR(64),
  RecommendFormula TEXT,
  Remarks TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageConditionMaterialSelections (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConditionCode, ConditionItemCode, BasicUnitPriceCode)
);

CREATE TABLE M_ConstructionPackageConditionPathValids (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageConditionPathValids (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConditionCode)
);

CREATE TABLE M_ConstructionPackageConditionPaths (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConstitutionSequence BIGINT NOT NULL,
  ConditionSequence BIGINT NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  ConditionItemCode VARCHAR(64),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageConditionPaths (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConstitutionSequence, ConditionSequence, ConditionCode, ConditionItemCode)
);

CREATE TABLE M_ConstructionPackageConditionSelectionValues (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  SelectionValue TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageConditionSelectionValues (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConditionCode, Node)
);

CREATE TABLE M_ConstructionPackageConditions (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  ParentNode BIGINT,
  ConditionItemDisplayCode TEXT,
  ConditionItemCode VARCHAR(64),
  ConditionTitle TEXT,
  ConditionTitleAlias TEXT,
  InputType TEXT,
  ConditionConvertData TEXT,
  RecommendFormula TEXT,
  CanNotPDFMatching BOOLEAN,
  Annotation TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageConditions (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConditionCode, Node, ConditionItemCode)
);

CREATE TABLE M_ConstructionPackageContitutionRateItems (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConstitutionSequence BIGINT NOT NULL,
  ConstitutionItemKey VARCHAR(64) NOT NULL,
  MachineLaborMaterialConstitutionRate TEXT,
  ReferenceType TEXT,
  StandardAreaReferenceCodeFormula TEXT,
  StandardAreaUnitPriceFormula TEXT,
  StandardAreaUnitPriceRoundFormula TEXT,
  EstimateAreaReferenceCodeFormula TEXT,
  EstimateAreaUnitPriceFormula TEXT,
  EstimateAreaUnitPriceRoundFormula TEXT,
  RepresentativeMachineLaborMaterialStandardName TEXT,
  AdjustmentNumerator DECIMAL(38,10),
  AdjustmentDenominator DECIMAL(38,10),
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageContitutionRateItems (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConstitutionSequence, ConstitutionItemKey)
);

CREATE TABLE M_ConstructionPackageContitutionRateTables (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConstitutionSequence BIGINT NOT NULL,
  StandardUnitPrice TEXT,
  AdjustmentNumerator DECIMAL(38,10),
  AdjustmentDenominator DECIMAL(38,10),
  Remarks TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageContitutionRateTables (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConstitutionSequence)
);

CREATE TABLE M_ConstructionPackageCorrectionConditions (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  CorrectionConditionSequence SMALLINT NOT NULL,
  CorrectionTargetConstitutionSequence SMALLINT NOT NULL,
  CorrectionTargetBasicUnitPriceCodeFormula TEXT,
  CorrectionCodeFormula TEXT,
  CorrectionValueFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageCorrectionConditions (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, CorrectionConditionSequence, CorrectionTargetConstitutionSequence)
);

CREATE TABLE M_ConstructionPackageFormulaTypes (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  FormulaType SMALLINT NOT NULL,
  FormulaTypeName TEXT,
  DisplayFormula TEXT,
  Remarks TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, FormulaType)
);

CREATE TABLE M_ConstructionPackageFormulas (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  FormulaType SMALLINT,
  FormulaSequence BIGINT,
  Formula TEXT,
  RoundInheritedType TEXT,
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageFormulas (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, FormulaType, FormulaSequence)
);

CREATE TABLE M_ConstructionPackageFreeLoanMachineSelections (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConstitutionSequence BIGINT NOT NULL,
  ConstitutionItemKey VARCHAR(64) NOT NULL,
  ExpenseKindAggregateCode VARCHAR(64) NOT NULL,
  SelectionFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageFreeLoanMachineSelections (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConstitutionSequence, ConstitutionItemKey, ExpenseKindAggregateCode)
);

CREATE TABLE M_ConstructionPackageFreeLoanMachineValuations (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConstitutionSequence BIGINT NOT NULL,
  ConstitutionItemKey VARCHAR(64) NOT NULL,
  FormulaType SMALLINT,
  FormulaSequence BIGINT,
  Formula TEXT,
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageFreeLoanMachineValuations (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConstitutionSequence, ConstitutionItemKey, FormulaType, FormulaSequence)
);

CREATE TABLE M_ConstructionPackageOrdererCategories (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageOrdererCategoryName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageOrdererCategories (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode)
);

CREATE TABLE M_ConstructionPackagePDFConditionDetails (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConditionSequence SMALLINT NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  ConditionItemCode VARCHAR(64),
  ConditionTitleRegex TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackagePDFConditionDetails (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConditionSequence, ConditionCode, ConditionItemCode)
);

CREATE TABLE M_ConstructionPackagePDFConditions (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  UpdateDate DATETIME,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackagePDFConditions (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode)
);

CREATE TABLE M_ConstructionPackageRemarks (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConstructionPackageRemarksSequence SMALLINT NOT NULL,
  Remarks TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageRemarks (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConstructionPackageRemarksSequence)
);

CREATE TABLE M_ConstructionPackageStandardAreaBasicUnitPrices (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  StandardAreaBasicUnitPriceCode VARCHAR(64) NOT NULL,
  StandardAreaBasicUnitPrice TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageStandardAreaBasicUnitPrices (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, StandardAreaBasicUnitPriceCode)
);

CREATE TABLE M_ConstructionPackageStandardCategories (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageStandardCategories (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode)
);

CREATE TABLE M_ConstructionPackageSuppliedGoodsSelections (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConstitutionSequence BIGINT NOT NULL,
  ConstitutionItemKey VARCHAR(64) NOT NULL,
  ExpenseKindAggregateCode VARCHAR(64) NOT NULL,
  SelectionFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageSuppliedGoodsSelections (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode, ConstitutionSequence, ConstitutionItemKey, ExpenseKindAggregateCode)
);

CREATE TABLE M_ConstructionPackageYears (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ConstructionPackageYears (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision)
);

CREATE TABLE M_ConstructionPackages (
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  ConstructionPackageOrdererCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageStandardCategoryCode VARCHAR(64) NOT NULL,
  ConstructionPackageCode VARCHAR(64) NOT NULL,
  ConstructionPackageDisplayCode TEXT,
  ConstructionPackageName TEXT,
  ConstructionPackageNameKana TEXT,
  ConstructionPackageNameAlias TEXT,
  ConstructionPackageStandardName TEXT,
  Unit TEXT,
  UnitPriceRoundFormula TEXT,
  Document TEXT,
  UpdateDate DATETIME,
  StatementYearMonth DATETIME,
  Remarks TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, ConstructionPackageCode)
);

CREATE TABLE M_CorrectionCodes (
  CorrectionCode VARCHAR(64) NOT NULL,
  CorrectionName TEXT,
  CorrectionIconFileName TEXT,
  CorrectionType TEXT,
  CorrectionTarget SMALLINT,
  Remarks TEXT,
  CanNotPDFMatching BOOLEAN,
  CorrectionNameRegex TEXT,
  PriorityOrder INT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CorrectionCodes (CorrectionCode)
);

CREATE TABLE M_CorrectionConstantValues (
  CorrectionYear VARCHAR(10) NOT NULL,
  CorrectionMonth VARCHAR(10) NOT NULL,
  CorrectionRevision SMALLINT NOT NULL,
  CorrectionCode VARCHAR(64) NOT NULL,
  ConstantValue TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CorrectionConstantValues (CorrectionYear, CorrectionMonth, CorrectionRevision, CorrectionCode)
);

CREATE TABLE M_CorrectionInputValues (
  CorrectionYear VARCHAR(10) NOT NULL,
  CorrectionMonth VARCHAR(10) NOT NULL,
  CorrectionRevision SMALLINT NOT NULL,
  CorrectionCode VARCHAR(64) NOT NULL,
  DefaultInputValue TEXT,
  PlaceHolderValue TEXT,
  InputCheckFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CorrectionInputValues (CorrectionYear, CorrectionMonth, CorrectionRevision, CorrectionCode)
);

CREATE TABLE M_CorrectionRoundSettings (
  CorrectionYear VARCHAR(10) NOT NULL,
  CorrectionMonth VARCHAR(10) NOT NULL,
  CorrectionRevision SMALLINT NOT NULL,
  CorrectionCode VARCHAR(64) NOT NULL,
  IsYenStop INT,
  YenStopLength INT,
  YenStopMethod INT,
  IsSignificantDigits INT,
  SignificantDigitsLength INT,
  SignificantDigitsMethod INT,
  RoundLength INT,
  RoundMethod INT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CorrectionRoundSettings (CorrectionYear, CorrectionMonth, CorrectionRevision, CorrectionCode)
);

CREATE TABLE M_CorrectionSelectionValues (
  CorrectionYear VARCHAR(10) NOT NULL,
  CorrectionMonth VARCHAR(10) NOT NULL,
  CorrectionRevision SMALLINT NOT NULL,
  CorrectionCode VARCHAR(64) NOT NULL,
  SelectionSequence SMALLINT NOT NULL,
  SelectionValue TEXT,
  SelectionDisplayValue TEXT,
  SelectionIconFileName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CorrectionSelectionValues (CorrectionYear, CorrectionMonth, CorrectionRevision, CorrectionCode, SelectionSequence)
);

CREATE TABLE M_CorrectionTableSelectionValues (
  CorrectionYear VARCHAR(10) NOT NULL,
  CorrectionMonth VARCHAR(10) NOT NULL,
  CorrectionRevision SMALLINT NOT NULL,
  CorrectionCode VARCHAR(64) NOT NULL,
  Cell VARCHAR(64) NOT NULL,
  CellType SMALLINT,
  CellValue TEXT,
  CellIconFileName TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CorrectionTableSelectionValues (CorrectionYear, CorrectionMonth, CorrectionRevision, CorrectionCode, Cell)
);

CREATE TABLE M_CorrectionTargetBasicUnitPriceTypes (
  CorrectionCode VARCHAR(64) NOT NULL,
  TargetBasicUnitPriceTypeSequence SMALLINT NOT NULL,
  TargetBasicUnitPriceType SMALLINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CorrectionTargetBasicUnitPriceTypes (CorrectionCode, TargetBasicUnitPriceTypeSequence)
);

CREATE TABLE M_CorrectionYears (
  CorrectionYear VARCHAR(10) NOT NULL,
  CorrectionMonth VARCHAR(10) NOT NULL,
  CorrectionRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_CorrectionYears (CorrectionYear, CorrectionMonth, CorrectionRevision)
);

CREATE TABLE M_Corrections (
  CorrectionYear VARCHAR(10) NOT NULL,
  CorrectionMonth VARCHAR(10) NOT NULL,
  CorrectionRevision SMALLINT NOT NULL,
  CorrectionCode VARCHAR(64) NOT NULL,
  Priority BIGINT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (CorrectionYear, CorrectionMonth, CorrectionRevision, CorrectionCode)
);

CREATE TABLE M_ERABasicUnitPriceCategories (
  ERABasicUnitPriceYear VARCHAR(10) NOT NULL,
  ERABasicUnitPriceMonth VARCHAR(10) NOT NULL,
  ERABasicUnitPriceRevision SMALLINT NOT NULL,
  ERABasicUnitPriceDistrictCode VARCHAR(64) NOT NULL,
  ERAMagazineCode VARCHAR(64) NOT NULL,
  ERACategory1Code VARCHAR(64) NOT NULL,
  ERACategory2Code VARCHAR(64) NOT NULL,
  ERATableCode VARCHAR(64) NOT NULL,
  ERAHierarchyFlag TEXT,
  ERACategoryName TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ERABasicUnitPriceCategories (ERABasicUnitPriceYear, ERABasicUnitPriceMonth, ERABasicUnitPriceRevision, ERABasicUnitPriceDistrictCode, ERAMagazineCode, ERACategory1Code, ERACategory2Code, ERATableCode)
);

CREATE TABLE M_ERABasicUnitPriceDistricts (
  ERABasicUnitPriceYear VARCHAR(10) NOT NULL,
  ERABasicUnitPriceMonth VARCHAR(10) NOT NULL,
  ERABasicUnitPriceRevision SMALLINT NOT NULL,
  ERABasicUnitPriceDistrictCode VARCHAR(64) NOT NULL,
  ERABasicUnitPriceDistrictName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ERABasicUnitPriceDistricts (ERABasicUnitPriceYear, ERABasicUnitPriceMonth, ERABasicUnitPriceRevision, ERABasicUnitPriceDistrictCode)
);

CREATE TABLE M_ERABasicUnitPriceYears (
  ERABasicUnitPriceYear VARCHAR(10) NOT NULL,
  ERABasicUnitPriceMonth VARCHAR(10) NOT NULL,
  ERABasicUnitPriceRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ERABasicUnitPriceYears (ERABasicUnitPriceYear, ERABasicUnitPriceMonth, ERABasicUnitPriceRevision)
);

CREATE TABLE M_ERABasicUnitPrices (
  ERABasicUnitPriceYear VARCHAR(10) NOT NULL,
  ERABasicUnitPriceMonth VARCHAR(10) NOT NULL,
  ERABasicUnitPriceRevision SMALLINT NOT NULL,
  ERABasicUnitPriceDistrictCode VARCHAR(64) NOT NULL,
  ERAMaterialCode VARCHAR(64) NOT NULL,
  ERATargetCityName TEXT,
  ERAIssue TEXT,
  ERAItemName TEXT,
  ERAStandardName TEXT,
  ERAUnitName TEXT,
  ERAUnitPrice TEXT,
  ERARemarks TEXT,
  ERAPostedPage TEXT,
  ERAPublishingCityName TEXT,
  ERAUnitCode VARCHAR(64),
  ERACityCode VARCHAR(64),
  ERAInvestigationStageCode VARCHAR(64),
  ERATransactionQuantityCode VARCHAR(64),
  ERAHandoverCode VARCHAR(64),
  ERAMagazineCode VARCHAR(64),
  ERACategory1Code VARCHAR(64),
  ERACategory2Code VARCHAR(64),
  ERATableCode VARCHAR(64),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ERABasicUnitPrices (ERABasicUnitPriceYear, ERABasicUnitPriceMonth, ERABasicUnitPriceRevision, ERABasicUnitPriceDistrictCode, ERAMaterialCode, ERAUnitCode, ERACityCode, ERAInvestigationStageCode, ERATransactionQuantityCode, ERAHandoverCode, ERAMagazineCode, ERACategory1Code, ERACategory2Code, ERATableCode)
);

CREATE TABLE M_ERAMachineLossCategories (
  ERAMachineLossYear VARCHAR(10) NOT NULL,
  ERAMachineLossMonth VARCHAR(10) NOT NULL,
  ERAMachineLossRevision SMALLINT NOT NULL,
  ERAMachineLossDistrictCode VARCHAR(64) NOT NULL,
  ERAHierarchyFlag TEXT,
  ERACategory1Code VARCHAR(64),
  ERACategory2Code VARCHAR(64),
  ERACategory3Code VARCHAR(64),
  ERACategory4Code VARCHAR(64),
  ERACategoryName TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ERAMachineLossCategories (ERAMachineLossYear, ERAMachineLossMonth, ERAMachineLossRevision, ERAMachineLossDistrictCode, ERACategory1Code, ERACategory2Code, ERACategory3Code, ERACategory4Code)
);

CREATE TABLE M_ERAMachineLossDetails (
  ERAMachineLossYear VARCHAR(10) NOT NULL,
  ERAMachineLossMonth VARCHAR(10) NOT NULL,
  ERAMachineLossRevision SMALLINT NOT NULL,
  ERAMachineLossDistrictCode VARCHAR(64) NOT NULL,
  ERACategory1Code VARCHAR(64) NOT NULL,
  ERACategory2Code VARCHAR(64) NOT NULL,
  ERACategory3Code VARCHAR(64) NOT NULL,
  ERACategory4Code VARCHAR(64) NOT NULL,
  ERACategory5Code VARCHAR(64) NOT NULL,
  ERAMainPartAccessoryPartKind TEXT,
  ERASequence VARCHAR(64),
  ERARowName TEXT,
  ERAEngineOutput TEXT,
  ERAMachineWeight TEXT,
  ERABasePrice TEXT,
  ERAStandardUseYears TEXT,
  ERAStandardRunningTime TEXT,
  ERAStandardRunningDate TEXT,
  ERAStandardCommonUseDate TEXT,
  ERAMaintenanceRepairCostRate TEXT,
  ERAMaintenanceRepairCostRatePeriodic TEXT,
  ERAMaintenanceRepairCostRateOnSite TEXT,
  ERAAnnualControlCostRate TEXT,
  ERAMachineRelicRate TEXT,
  ERALossRateExponentiation TEXT,
  ERAUsageType TEXT,
  ERARunningLossRate TEXT,
  ERARunningLoss TEXT,
  ERACommonUseLossRate TEXT,
  ERACommonUseLoss TEXT,
  ERARunningConversionLossRate TEXT,
  ERARunningConversionLoss TEXT,
  ERACommonUseConversionLossRate TEXT,
  ERACommonUseConversionLoss TEXT,
  ERAOnSiteRepairCostHour TEXT,
  ERARunningPreDay TEXT,
  ERACommonUsePreDay TEXT,
  ERAFuelConsumptionRate TEXT,
  ERAFuelType TEXT,
  ERAFuelConsumption TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ERAMachineLossDetails (ERAMachineLossYear, ERAMachineLossMonth, ERAMachineLossRevision, ERAMachineLossDistrictCode, ERACategory1Code, ERACategory2Code, ERACategory3Code, ERACategory4Code, ERACategory5Code, ERASequence)
);

CREATE TABLE M_ERAMachineLossDistricts (
  ERAMachineLossYear VARCHAR(10) NOT NULL,
  ERAMachineLossMonth VARCHAR(10) NOT NULL,
  ERAMachineLossRevision SMALLINT NOT NULL,
  ERAMachineLossDistrictCode VARCHAR(64) NOT NULL,
  ERAMachineLossDistrictName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ERAMachineLossDistricts (ERAMachineLossYear, ERAMachineLossMonth, ERAMachineLossRevision, ERAMachineLossDistrictCode)
);

CREATE TABLE M_ERAMachineLossYears (
  ERAMachineLossYear VARCHAR(10) NOT NULL,
  ERAMachineLossMonth VARCHAR(10) NOT NULL,
  ERAMachineLossRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ERAMachineLossYears (ERAMachineLossYear, ERAMachineLossMonth, ERAMachineLossRevision)
);

CREATE TABLE M_ERAMachineLosses (
  ERAMachineLossYear VARCHAR(10) NOT NULL,
  ERAMachineLossMonth VARCHAR(10) NOT NULL,
  ERAMachineLossRevision SMALLINT NOT NULL,
  ERAMachineLossDistrictCode VARCHAR(64) NOT NULL,
  ERACategory1Code VARCHAR(64) NOT NULL,
  ERACategory2Code VARCHAR(64) NOT NULL,
  ERACategory3Code VARCHAR(64) NOT NULL,
  ERACategory4Code VARCHAR(64) NOT NULL,
  ERACategory5Code VARCHAR(64) NOT NULL,
  ERAMainPartAccessoryPartKind TEXT,
  ERAMachineCode VARCHAR(64),
  ERAPostedPage TEXT,
  ERAName TEXT,
  ERAStandardName TEXT,
  ERARowIdentificationFlag TEXT,
  ERASpecialReport TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  BasicUnitPriceAggregateCategoryCode VARCHAR(64),
  UNIQUE KEY UK_M_ERAMachineLosses (ERAMachineLossYear, ERAMachineLossMonth, ERAMachineLossRevision, ERAMachineLossDistrictCode, ERACategory1Code, ERACategory2Code, ERACategory3Code, ERACategory4Code, ERACategory5Code, ERAMachineCode, BasicUnitPriceAggregateCategoryCode)
);

CREATE TABLE M_ExpenseKindAggregatePDFMatchingRegularExpressions (
  ExpenseKindAggregateYear VARCHAR(10) NOT NULL,
  ExpenseKindAggregateMonth VARCHAR(10) NOT NULL,
  ExpenseKindAggregateRevision SMALLINT NOT NULL,
  ExpenseKindAggregateRegexSequence SMALLINT NOT NULL,
  ExpenseKindAggregateRegex TEXT,
  ExpenseKindAggregateCode VARCHAR(64),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindAggregatePDFMatchingRegularExpressions (ExpenseKindAggregateYear, ExpenseKindAggregateMonth, ExpenseKindAggregateRevision, ExpenseKindAggregateRegexSequence, ExpenseKindAggregateCode)
);

CREATE TABLE M_ExpenseKindAggregateYears (
  ExpenseKindAggregateYear VARCHAR(10) NOT NULL,
  ExpenseKindAggregateMonth VARCHAR(10) NOT NULL,
  ExpenseKindAggregateRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindAggregateYears (ExpenseKindAggregateYear, ExpenseKindAggregateMonth, ExpenseKindAggregateRevision)
);

CREATE TABLE M_ExpenseKindAggregates (
  ExpenseKindAggregateYear VARCHAR(10) NOT NULL,
  ExpenseKindAggregateMonth VARCHAR(10) NOT NULL,
  ExpenseKindAggregateRevision SMALLINT NOT NULL,
  ExpenseKindAggregateCode VARCHAR(64) NOT NULL,
  ExpenseKindAggregateName TEXT,
  Remarks TEXT,
  DisplayOrder BIGINT,
  ExpenseKindAggregateType SMALLINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindAggregates (ExpenseKindAggregateYear, ExpenseKindAggregateMonth, ExpenseKindAggregateRevision, ExpenseKindAggregateCode)
);

CREATE TABLE M_ExpenseKindApplicationTypes (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  ExpenseKindCode VARCHAR(64) NOT NULL,
  Sequence SMALLINT NOT NULL,
  ApplicationTypeName TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindApplicationTypes (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ExpenseKindCode, Sequence)
);

CREATE TABLE M_ExpenseKindCategories (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  ExpenseKindCategoryName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindCategories (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode)
);

CREATE TABLE M_ExpenseKindCommonTableCells (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  CommonTableCode VARCHAR(64) NOT NULL,
  CommonTableCell VARCHAR(64) NOT NULL,
  CommonTableCellType SMALLINT,
  CommonTableCellValue TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindCommonTableCells (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, CommonTableCode, CommonTableCell)
);

CREATE TABLE M_ExpenseKindCommonTableRemarks (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  CommonTableCode VARCHAR(64) NOT NULL,
  CommonTableRemarksSequence SMALLINT NOT NULL,
  Remarks TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindCommonTableRemarks (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, CommonTableCode, CommonTableRemarksSequence)
);

CREATE TABLE M_ExpenseKindCommonTables (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  CommonTableCode VARCHAR(64) NOT NULL,
  CommonTableNumber TEXT,
  CommonTableTitle TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, CommonTableCode)
);

CREATE TABLE M_ExpenseKindConditionDisableConditions (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  ExpenseKindCode VARCHAR(64) NOT NULL,
  DisableConditionSequence SMALLINT NOT NULL,
  DisableConditionFormula TEXT,
  DisableConditionCode VARCHAR(64),
  DisableConditionItemCode VARCHAR(64),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindConditionDisableConditions (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ExpenseKindCode, DisableConditionSequence, DisableConditionCode, DisableConditionItemCode)
);

CREATE TABLE M_ExpenseKindConditionInputValues (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  ExpenseKindCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  DefaultInputValueFormula TEXT,
  PlaceHolderValueFormula TEXT,
  InputCheckFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindConditionInputValues (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ExpenseKindCode, ConditionCode, Node)
);

CREATE TABLE M_ExpenseKindConditionSelectionValues (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  ExpenseKindCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  SelectionValue TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindConditionSelectionValues (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ExpenseKindCode, ConditionCode, Node)
);

CREATE TABLE M_ExpenseKindConditions (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  ExpenseKindCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  ParentNode BIGINT,
  ConditionItemCode VARCHAR(64),
  ConditionTitle TEXT,
  ConditionTitleAlias TEXT,
  ConditionTitleRegex TEXT,
  InputType TEXT,
  RecommendFormula TEXT,
  CanNotPDFMatching BOOLEAN,
  Annotation TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindConditions (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ExpenseKindCode, ConditionCode, Node, ConditionItemCode)
);

CREATE TABLE M_ExpenseKindConstitutions (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  ExpenseKindCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  ExpenseKindItemCode VARCHAR(64),
  ExpenseKindItemLevel SMALLINT,
  ExpenseKindItemName TEXT,
  ConstructionCostConstitutionType SMALLINT,
  CombineAdditionTargetType SMALLINT,
  IsDeemedAssignLine BOOLEAN,
  IsReferSingleColumn BOOLEAN,
  EditableType SMALLINT,
  IsHiddenReportMainAreaItem BOOLEAN,
  IsHiddenReportNotMainAreaItem BOOLEAN,
  HiddenFormula TEXT,
  Formula TEXT,
  RoundFormula TEXT,
  CommentFormula TEXT,
  CommentRoundFormula TEXT,
  ConstructionPriceAdjustmentSequenceFormula TEXT,
  ConstructionPriceAdjustmentMinimumLimit DECIMAL(38,10),
  Remarks TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindConstitutions (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ExpenseKindCode, ConstitutionSequence, ExpenseKindItemCode)
);

CREATE TABLE M_ExpenseKindHierarchies (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  ParentNode BIGINT,
  ElementType SMALLINT,
  CategoryCode VARCHAR(64),
  CategoryName TEXT,
  ExpenseKindCode VARCHAR(64),
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindHierarchies (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, Node, CategoryCode, ExpenseKindCode)
);

CREATE TABLE M_ExpenseKindLimitPriceRoundFormulas (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  ExpenseKindCode VARCHAR(64) NOT NULL,
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindLimitPriceRoundFormulas (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ExpenseKindCode)
);

CREATE TABLE M_ExpenseKindRandomCoefficients (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  ExpenseKindCode VARCHAR(64) NOT NULL,
  CoefficientSequence SMALLINT NOT NULL,
  Coefficient DECIMAL(38,10),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindRandomCoefficients (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ExpenseKindCode, CoefficientSequence)
);

CREATE TABLE M_ExpenseKindRemarks (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  ExpenseKindCode VARCHAR(64) NOT NULL,
  ExpenseKindRemarksSequence SMALLINT NOT NULL,
  Remarks TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindRemarks (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ExpenseKindCode, ExpenseKindRemarksSequence)
);

CREATE TABLE M_ExpenseKindYears (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ExpenseKindYears (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision)
);

CREATE TABLE M_ExpenseKinds (
  ExpenseKindYear VARCHAR(10) NOT NULL,
  ExpenseKindMonth VARCHAR(10) NOT NULL,
  ExpenseKindRevision SMALLINT NOT NULL,
  ExpenseKindCategoryCode VARCHAR(64) NOT NULL,
  ExpenseKindCode VARCHAR(64) NOT NULL,
  ExpenseKindName TEXT,
  ExpenseKindNameKana TEXT,
  ExpenseKindNameAlias TEXT,
  ExpenseKindNameRegex TEXT,
  ExpenseKindStandardName TEXT,
  WorkPeriodCalculationMethod SMALLINT,
  Document TEXT,
  ApplicableYearVersionStartDate DATETIME,
  ApplicableYearVersionEndDate DATETIME,
  UpdateDate DATETIME,
  Remarks TEXT,
  OrderingSourceAncillaryInformation TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision, ExpenseKindCategoryCode, ExpenseKindCode)
);

CREATE TABLE M_LicenseDistricts (
  LicenseDistrictCode VARCHAR(64) NOT NULL,
  LicenseDistrictName TEXT,
  ProjectKindCode SMALLINT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_LicenseDistricts (LicenseDistrictCode, ProjectKindCode)
);

CREATE TABLE M_MachineLossCategories (
  MachineLossYear VARCHAR(10) NOT NULL,
  MachineLossMonth VARCHAR(10) NOT NULL,
  MachineLossRevision SMALLINT NOT NULL,
  MachineLossCategoryCode VARCHAR(64) NOT NULL,
  MachineLossCategoryName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineLossCategories (MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode)
);

CREATE TABLE M_MachineLossDetails (
  MachineLossYear VARCHAR(10) NOT NULL,
  MachineLossMonth VARCHAR(10) NOT NULL,
  MachineLossRevision SMALLINT NOT NULL,
  MachineLossCategoryCode VARCHAR(64) NOT NULL,
  MachineLossCode VARCHAR(64) NOT NULL,
  MachineLossSequence SMALLINT NOT NULL,
  RowName TEXT,
  EngineOutput TEXT,
  MachineWeight TEXT,
  BasePrice TEXT,
  StandardUseYears TEXT,
  StandardRunningTime TEXT,
  StandardRunningDate TEXT,
  StandardCommonUseDate TEXT,
  MaintenanceRepairCostRate TEXT,
  MaintenanceRepairCostRatePeriodic TEXT,
  MaintenanceRepairCostRateOnSite TEXT,
  AnnualControlCostRate TEXT,
  MachineRelicRate TEXT,
  LossRateExponentiation TEXT,
  UsageType TEXT,
  RunningLossRate TEXT,
  RunningLoss TEXT,
  CommonUseLossRate TEXT,
  CommonUseLoss TEXT,
  RunningConversionLossRate TEXT,
  RunningConversionLoss TEXT,
  CommonUseConversionLossRate TEXT,
  CommonUseConversionLoss TEXT,
  OnSiteRepairCostHour TEXT,
  RunningPreDay TEXT,
  CommonUsePreDay TEXT,
  FuelConsumptionRate TEXT,
  FuelType TEXT,
  FuelConsumption TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineLossDetails (MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode, MachineLossCode, MachineLossSequence)
);

CREATE TABLE M_MachineLossHierarchies (
  MachineLossYear VARCHAR(10) NOT NULL,
  MachineLossMonth VARCHAR(10) NOT NULL,
  MachineLossRevision SMALLINT NOT NULL,
  MachineLossCategoryCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  ParentNode BIGINT,
  ElementType SMALLINT,
  CategoryCode VARCHAR(64),
  CategoryName TEXT,
  MachineLossCode VARCHAR(64),
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineLossHierarchies (MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode, Node, CategoryCode, MachineLossCode)
);

CREATE TABLE M_MachineLossYears (
  MachineLossYear VARCHAR(10) NOT NULL,
  MachineLossMonth VARCHAR(10) NOT NULL,
  MachineLossRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineLossYears (MachineLossYear, MachineLossMonth, MachineLossRevision)
);

CREATE TABLE M_MachineLosses (
  MachineLossYear VARCHAR(10) NOT NULL,
  MachineLossMonth VARCHAR(10) NOT NULL,
  MachineLossRevision SMALLINT NOT NULL,
  MachineLossCategoryCode VARCHAR(64) NOT NULL,
  MachineLossCode VARCHAR(64) NOT NULL,
  MachineLossName TEXT,
  MachineLossStandardName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineLosses (MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode, MachineLossCode)
);

CREATE TABLE M_MachineOperationCommonTableCells (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  CommonTableCode VARCHAR(64) NOT NULL,
  CommonTableCell VARCHAR(64) NOT NULL,
  CommonTableCellType SMALLINT,
  CommonTableCellValue TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationCommonTableCells (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, CommonTableCode, CommonTableCell)
);

CREATE TABLE M_MachineOperationCommonTableRemarks (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  CommonTableCode VARCHAR(64) NOT NULL,
  CommonTableRemarksSequence SMALLINT NOT NULL,
  Remarks TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationCommonTableRemarks (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, CommonTableCode, CommonTableRemarksSequence)
);

CREATE TABLE M_MachineOperationCommonTables (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  CommonTableCode VARCHAR(64) NOT NULL,
  CommonTableNumber TEXT,
  CommonTableTitle TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, CommonTableCode)
);

CREATE TABLE M_MachineOperationConditionDeployments (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  TargetPriceTableCode VARCHAR(64) NOT NULL,
  TargetPriceTableType TEXT,
  TargetConditionCode VARCHAR(64),
  TargetConditionItemCode VARCHAR(64),
  TextInputValue TEXT,
  BasicUnitPriceCode VARCHAR(64),
  Name TEXT,
  StandardName TEXT,
  Unit VARCHAR(64),
  Quantity DECIMAL(38,10),
  UnitPrice DECIMAL(38,10),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationConditionDeployments (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, TargetPriceTableCode, TargetConditionCode, TargetConditionItemCode, BasicUnitPriceCode, Unit)
);

CREATE TABLE M_MachineOperationConditionDisableConditions (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  DisableConditionSequence SMALLINT NOT NULL,
  DisableConditionFormula TEXT,
  DisableConditionCode VARCHAR(64),
  DisableConditionItemCode VARCHAR(64),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationConditionDisableConditions (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, DisableConditionSequence, DisableConditionCode, DisableConditionItemCode)
);

CREATE TABLE M_MachineOperationConditionInheritedConditions (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  ConditionItemCode VARCHAR(64),
  InheritedPriceTableType TEXT,
  InheritedPriceTableCode VARCHAR(64),
  InheritedConditionCode VARCHAR(64),
  InheritedConditionItemCode VARCHAR(64),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationConditionInheritedConditions (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConditionCode, ConditionItemCode, InheritedPriceTableCode, InheritedConditionCode, InheritedConditionItemCode)
);

CREATE TABLE M_MachineOperationConditionInputValues (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  DefaultInputValueFormula TEXT,
  PlaceHolderValueFormula TEXT,
  InputCheckFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationConditionInputValues (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConditionCode, Node)
);

CREATE TABLE M_MachineOperationConditionMaterialSelections (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  ConditionItemCode VARCHAR(64),
  BasicUnitPriceCode VARCHAR(64),
  RecommendFormula TEXT,
  Remarks TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationConditionMaterialSelections (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConditionCode, ConditionItemCode, BasicUnitPriceCode)
);

CREATE TABLE M_MachineOperationConditionSelectionValues (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  SelectionValue TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationConditionSelectionValues (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConditionCode, Node)
);

CREATE TABLE M_MachineOperationConditions (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  ParentNode BIGINT,
  ConditionItemDisplayCode TEXT,
  ConditionItemCode VARCHAR(64),
  ConditionTitle TEXT,
  ConditionTitleAlias TEXT,
  InputType TEXT,
  ConditionConvertData TEXT,
  RecommendFormula TEXT,
  CanNotPDFMatching BOOLEAN,
  Annotation TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationConditions (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConditionCode, Node, ConditionItemCode)
);

CREATE TABLE M_MachineOperationCorrectionConditions (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  CorrectionConditionSequence SMALLINT NOT NULL,
  CorrectionTargetConstitutionSequence SMALLINT NOT NULL,
  CorrectionTargetBasicUnitPriceCodeFormula TEXT,
  CorrectionCodeFormula TEXT,
  CorrectionValueFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationCorrectionConditions (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, CorrectionConditionSequence, CorrectionTargetConstitutionSequence)
);

CREATE TABLE M_MachineOperationFreeLoanMachinePrices (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  ExpenseKindAggregateCode VARCHAR(64) NOT NULL,
  SelectionFormula TEXT,
  InputType TEXT,
  Formula TEXT,
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationFreeLoanMachinePrices (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConstitutionSequence, ExpenseKindAggregateCode)
);

CREATE TABLE M_MachineOperationOrdererCategories (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationOrdererCategoryName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationOrdererCategories (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode)
);

CREATE TABLE M_MachineOperationPDFConditionDetails (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConditionSequence SMALLINT NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  ConditionItemCode VARCHAR(64),
  ConditionTitleRegex TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationPDFConditionDetails (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConditionSequence, ConditionCode, ConditionItemCode)
);

CREATE TABLE M_MachineOperationPDFConditions (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  UpdateDate DATETIME,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationPDFConditions (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode)
);

CREATE TABLE M_MachineOperationRemarks (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  MachineOperationRemarksSequence SMALLINT NOT NULL,
  Remarks TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationRemarks (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, MachineOperationRemarksSequence)
);

CREATE TABLE M_MachineOperationStandardCategories (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationStandardCategories (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode)
);

CREATE TABLE M_MachineOperationSuppliedGoodsSelections (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  ExpenseKindAggregateCode VARCHAR(64) NOT NULL,
  SelectionFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationSuppliedGoodsSelections (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConstitutionSequence, ExpenseKindAggregateCode)
);

CREATE TABLE M_MachineOperationUnitPriceTableConstitutionAggregates (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConstitutionAggregateSequence SMALLINT NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationUnitPriceTableConstitutionAggregates (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConstitutionAggregateSequence, ConstitutionSequence)
);

CREATE TABLE M_MachineOperationUnitPriceTableConstitutionPrices (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  InputType TEXT,
  Formula TEXT,
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationUnitPriceTableConstitutionPrices (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConstitutionSequence)
);

CREATE TABLE M_MachineOperationUnitPriceTableConstitutionQuantities (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  InputType TEXT,
  Formula TEXT,
  RoundSettingKind SMALLINT,
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationUnitPriceTableConstitutionQuantities (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConstitutionSequence)
);

CREATE TABLE M_MachineOperationUnitPriceTableConstitutionRates (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  InputType TEXT,
  Formula TEXT,
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationUnitPriceTableConstitutionRates (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConstitutionSequence)
);

CREATE TABLE M_MachineOperationUnitPriceTableConstitutionUnitPrices (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  InputType TEXT,
  Formula TEXT,
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationUnitPriceTableConstitutionUnitPrices (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConstitutionSequence)
);

CREATE TABLE M_MachineOperationUnitPriceTableConstitutions (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  ConstitutionName TEXT,
  ConstitutionStandardName TEXT,
  Unit VARCHAR(64),
  Quantity TEXT,
  Summary TEXT,
  ReferenceType TEXT,
  ReferenceCodeFormula TEXT,
  ConstitutionNameFormula TEXT,
  ConstitutionStandardNameFormula TEXT,
  UnitFormula TEXT,
  HiddenFormula TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationUnitPriceTableConstitutions (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode, ConstitutionSequence, Unit)
);

CREATE TABLE M_MachineOperationYears (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MachineOperationYears (MachineOperationYear, MachineOperationMonth, MachineOperationRevision)
);

CREATE TABLE M_MachineOperations (
  MachineOperationYear VARCHAR(10) NOT NULL,
  MachineOperationMonth VARCHAR(10) NOT NULL,
  MachineOperationRevision SMALLINT NOT NULL,
  MachineOperationOrdererCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationStandardCategoryCode VARCHAR(64) NOT NULL,
  MachineOperationCode VARCHAR(64) NOT NULL,
  MachineOperationDisplayCode TEXT,
  MachineOperationName TEXT,
  MachineOperationNameKana TEXT,
  MachineOperationNameAlias TEXT,
  MachineOperationStandardName TEXT,
  PriceTableType SMALLINT,
  QuantitySurveyFormula TEXT,
  UnitFormula TEXT,
  UnitPriceRoundFormula TEXT,
  Document TEXT,
  UpdateDate DATETIME,
  StatementYearMonth DATETIME,
  Remarks TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (MachineOperationYear, MachineOperationMonth, MachineOperationRevision, MachineOperationOrdererCategoryCode, MachineOperationStandardCategoryCode, MachineOperationCode)
);

CREATE TABLE M_ManagementUserSalts (
  ManagementUserCode INT NOT NULL,
  Salt TEXT,
  Iteration INT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (ManagementUserCode)
);

CREATE TABLE M_ManagementUsers (
  ManagementUserCode INT NOT NULL,
  ManagementUserId VARCHAR(64) NOT NULL,
  ManagementUserName TEXT,
  HashedPassword TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (ManagementUserCode),
  UNIQUE KEY UK_M_ManagementUsers (ManagementUserId)
);

CREATE TABLE M_MarketUnitPriceSiteClosingCoefficients (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  CoefficientCode VARCHAR(64) NOT NULL,
  AccomplishCode VARCHAR(64) NOT NULL,
  CoefficientName TEXT,
  CoefficientSection TEXT,
  Coefficient DECIMAL(38,10),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MarketUnitPriceSiteClosingCoefficients (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, CoefficientCode, AccomplishCode)
);

CREATE TABLE M_MarketUnitPriceSiteClosingCorrections (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceCode VARCHAR(64) NOT NULL,
  BasicUnitPriceSequence SMALLINT NOT NULL,
  CoefficientCode VARCHAR(64) NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MarketUnitPriceSiteClosingCorrections (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, BasicUnitPriceCode, BasicUnitPriceSequence, CoefficientCode)
);

CREATE TABLE M_MatchCRIAndERABasicUnitPrices (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCode VARCHAR(64) NOT NULL,
  BasicUnitPriceName TEXT,
  BasicUnitPriceStandardName TEXT,
  CRICategory1Code VARCHAR(64),
  CRICategory2Code VARCHAR(64),
  CRICategory3Code VARCHAR(64),
  CRICategory4Code VARCHAR(64),
  ERAMaterialCode VARCHAR(64),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_MatchCRIAndERABasicUnitPrices (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCode, CRICategory1Code, CRICategory2Code, CRICategory3Code, CRICategory4Code, ERAMaterialCode)
);

CREATE TABLE M_Notifications (
  NotificationCode VARCHAR(64) NOT NULL,
  DisplayDate DATETIME,
  PublicationStartDate DATETIME,
  PublicationEndDate DATETIME,
  Subject TEXT,
  Contents TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (NotificationCode)
);

CREATE TABLE M_Orderers (
  OrdererCode VARCHAR(64) NOT NULL,
  OrdererName TEXT,
  DefaultStackViewType INT,
  DefaultStackFixLevel INT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_Orderers (OrdererCode)
);

CREATE TABLE M_PDFParsers (
  PDFParserType INT,
  PDFParserName TEXT,
  Remarks TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_PDFParsers (PDFParserType)
);

CREATE TABLE M_PriceTableHierarchies (
  PriceTableYear VARCHAR(10) NOT NULL,
  PriceTableMonth VARCHAR(10) NOT NULL,
  PriceTableRevision SMALLINT NOT NULL,
  PriceTableOrdererCategoryCode VARCHAR(64) NOT NULL,
  PriceTableStandardCategoryCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  ParentNode BIGINT,
  ElementType SMALLINT,
  CategoryCode VARCHAR(64),
  CategoryName TEXT,
  PriceTableCode VARCHAR(64),
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_PriceTableHierarchies (PriceTableYear, PriceTableMonth, PriceTableRevision, PriceTableOrdererCategoryCode, PriceTableStandardCategoryCode, Node, CategoryCode, PriceTableCode)
);

CREATE TABLE M_PriceTableKinds (
  PriceTableYear VARCHAR(10) NOT NULL,
  PriceTableMonth VARCHAR(10) NOT NULL,
  PriceTableRevision SMALLINT NOT NULL,
  PriceTableOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  ConstructionPackageYear VARCHAR(10) NOT NULL,
  ConstructionPackageMonth VARCHAR(10) NOT NULL,
  ConstructionPackageRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_PriceTableKinds (PriceTableYear, PriceTableMonth, PriceTableRevision, PriceTableOrdererCategoryCode, YardstickYear, YardstickMonth, YardstickRevision, ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision)
);

CREATE TABLE M_PriceTableOrdererCategories (
  PriceTableYear VARCHAR(10) NOT NULL,
  PriceTableMonth VARCHAR(10) NOT NULL,
  PriceTableRevision SMALLINT NOT NULL,
  PriceTableOrdererCategoryCode VARCHAR(64) NOT NULL,
  PriceTableOrdererCategoryName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_PriceTableOrdererCategories (PriceTableYear, PriceTableMonth, PriceTableRevision, PriceTableOrdererCategoryCode)
);

CREATE TABLE M_PriceTableStandardCategories (
  PriceTableYear VARCHAR(10) NOT NULL,
  PriceTableMonth VARCHAR(10) NOT NULL,
  PriceTableRevision SMALLINT NOT NULL,
  PriceTableOrdererCategoryCode VARCHAR(64) NOT NULL,
  PriceTableStandardCategoryCode VARCHAR(64) NOT NULL,
  PriceTableStandardCategoryName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_PriceTableStandardCategories (PriceTableYear, PriceTableMonth, PriceTableRevision, PriceTableOrdererCategoryCode, PriceTableStandardCategoryCode)
);

CREATE TABLE M_PriceTableStandardYears (
  PriceTableStandardYear VARCHAR(10) NOT NULL,
  PriceTableStandardMonth VARCHAR(10) NOT NULL,
  PriceTableStandardRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_PriceTableStandardYears (PriceTableStandardYear, PriceTableStandardMonth, PriceTableStandardRevision)
);

CREATE TABLE M_PriceTableYears (
  PriceTableYear VARCHAR(10) NOT NULL,
  PriceTableMonth VARCHAR(10) NOT NULL,
  PriceTableRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_PriceTableYears (PriceTableYear, PriceTableMonth, PriceTableRevision)
);

CREATE TABLE M_RateDetails (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceCode VARCHAR(64) NOT NULL,
  BasicUnitPriceSequence SMALLINT NOT NULL,
  RateSequence SMALLINT NOT NULL,
  DisplayName TEXT,
  MinimumValue TEXT,
  MaximumValue TEXT,
  RateDisplayName TEXT,
  RateFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_RateDetails (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, BasicUnitPriceCode, BasicUnitPriceSequence, RateSequence)
);

CREATE TABLE M_ReportCategories (
  ReportYear VARCHAR(10) NOT NULL,
  ReportMonth VARCHAR(10) NOT NULL,
  ReportRevision SMALLINT NOT NULL,
  ReportCategoryCode VARCHAR(64) NOT NULL,
  ReportCategoryName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ReportCategories (ReportYear, ReportMonth, ReportRevision, ReportCategoryCode)
);

CREATE TABLE M_ReportConstitutions (
  ReportYear VARCHAR(10) NOT NULL,
  ReportMonth VARCHAR(10) NOT NULL,
  ReportRevision SMALLINT NOT NULL,
  ReportCategoryCode VARCHAR(64) NOT NULL,
  ReportCode VARCHAR(64) NOT NULL,
  ReportTemplateCode VARCHAR(64),
  ConstitutionSequence SMALLINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ReportConstitutions (ReportYear, ReportMonth, ReportRevision, ReportCategoryCode, ReportCode, ReportTemplateCode, ConstitutionSequence)
);

CREATE TABLE M_ReportTemplates (
  ReportTemplateCode VARCHAR(64) NOT NULL,
  ReportTemplateName TEXT,
  ReportTemplateType SMALLINT,
  ReportTemplateData LONGTEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (ReportTemplateCode)
);

CREATE TABLE M_ReportYears (
  ReportYear VARCHAR(10) NOT NULL,
  ReportMonth VARCHAR(10) NOT NULL,
  ReportRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_ReportYears (ReportYear, ReportMonth, ReportRevision)
);

CREATE TABLE M_Reports (
  ReportYear VARCHAR(10) NOT NULL,
  ReportMonth VARCHAR(10) NOT NULL,
  ReportRevision SMALLINT NOT NULL,
  ReportCategoryCode VARCHAR(64) NOT NULL,
  ReportCode VARCHAR(64) NOT NULL,
  ReportName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (ReportYear, ReportMonth, ReportRevision, ReportCategoryCode, ReportCode)
);

CREATE TABLE M_RoundSettingDetails (
  RoundSettingCode VARCHAR(64) NOT NULL,
  Category01 TEXT,
  Category02 TEXT,
  Category03 TEXT,
  Category04 TEXT,
  Category05 TEXT,
  Category06 TEXT,
  Category07 TEXT,
  Category08 TEXT,
  Category09 TEXT,
  IsYenStop INT,
  YenStopLength INT,
  YenStopMethod INT,
  IsSignificantDigits INT,
  SignificantDigitsLength INT,
  SignificantDigitsMethod INT,
  RoundLength INT,
  RoundMethod INT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  KEY IX_M_RoundSettingDetails (RoundSettingCode)
);

CREATE TABLE M_RoundSettings (
  RoundSettingCode VARCHAR(64) NOT NULL,
  RoundSettingName TEXT,
  IsAdvancedSetting INT,
  IsDivideLevel INT,
  IsAddUp1Yen INT,
  IsRateOnlyCalculation INT,
  IsEnableMultiSundryExpenseRound BOOLEAN,
  MinusRoundDirection INT,
  Remarks TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_RoundSettings (RoundSettingCode)
);

CREATE TABLE M_SiteClosingBasicUnitPriceCorrections (
  SiteClosingCorrectionYear VARCHAR(10) NOT NULL,
  SiteClosingCorrectionMonth VARCHAR(10) NOT NULL,
  SiteClosingCorrectionRevision SMALLINT NOT NULL,
  SiteClosingCorrectionOrdererCategoryCode VARCHAR(64) NOT NULL,
  SiteClosingSection SMALLINT,
  CorrectionKindSequence SMALLINT,
  TargetBasicUnitPriceType SMALLINT,
  CorrectionDisplayName TEXT,
  CorrectionIconFileName TEXT,
  CorrectionTarget INT,
  UnitPriceRoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_SiteClosingBasicUnitPriceCorrections (SiteClosingCorrectionYear, SiteClosingCorrectionMonth, SiteClosingCorrectionRevision, SiteClosingCorrectionOrdererCategoryCode, SiteClosingSection, CorrectionKindSequence)
);

CREATE TABLE M_SiteClosingCorrectionAccomplishCodes (
  AccomplishCode VARCHAR(64) NOT NULL,
  AccomplishName TEXT,
  Remarks TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_SiteClosingCorrectionAccomplishCodes (AccomplishCode)
);

CREATE TABLE M_SiteClosingCorrectionAccomplishes (
  SiteClosingCorrectionYear VARCHAR(10) NOT NULL,
  SiteClosingCorrectionMonth VARCHAR(10) NOT NULL,
  SiteClosingCorrectionRevision SMALLINT NOT NULL,
  SiteClosingCorrectionOrdererCategoryCode VARCHAR(64) NOT NULL,
  SiteClosingSection SMALLINT,
  AccomplishCode VARCHAR(64),
  AccomplishOrder SMALLINT,
  LocalAccomplishName TEXT,
  DefaultSetting SMALLINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_SiteClosingCorrectionAccomplishes (SiteClosingCorrectionYear, SiteClosingCorrectionMonth, SiteClosingCorrectionRevision, SiteClosingCorrectionOrdererCategoryCode, SiteClosingSection, AccomplishCode)
);

CREATE TABLE M_SiteClosingCorrectionKinds (
  SiteClosingCorrectionYear VARCHAR(10) NOT NULL,
  SiteClosingCorrectionMonth VARCHAR(10) NOT NULL,
  SiteClosingCorrectionRevision SMALLINT NOT NULL,
  SiteClosingCorrectionOrdererCategoryCode VARCHAR(64) NOT NULL,
  SiteClosingSection SMALLINT,
  CorrectionKindSequence SMALLINT,
  CorrectionKindName TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_SiteClosingCorrectionKinds (SiteClosingCorrectionYear, SiteClosingCorrectionMonth, SiteClosingCorrectionRevision, SiteClosingCorrectionOrdererCategoryCode, SiteClosingSection, CorrectionKindSequence)
);

CREATE TABLE M_SiteClosingCorrectionOrdererCategories (
  SiteClosingCorrectionYear VARCHAR(10) NOT NULL,
  SiteClosingCorrectionMonth VARCHAR(10) NOT NULL,
  SiteClosingCorrectionRevision SMALLINT NOT NULL,
  SiteClosingCorrectionOrdererCategoryCode VARCHAR(64) NOT NULL,
  SiteClosingCorrectionOrdererCategoryName TEXT,
  EstimateAreaEnabled SMALLINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_SiteClosingCorrectionOrdererCategories (SiteClosingCorrectionYear, SiteClosingCorrectionMonth, SiteClosingCorrectionRevision, SiteClosingCorrectionOrdererCategoryCode)
);

CREATE TABLE M_SiteClosingCorrectionRates (
  SiteClosingCorrectionYear VARCHAR(10) NOT NULL,
  SiteClosingCorrectionMonth VARCHAR(10) NOT NULL,
  SiteClosingCorrectionRevision SMALLINT NOT NULL,
  SiteClosingCorrectionOrdererCategoryCode VARCHAR(64) NOT NULL,
  SiteClosingSection SMALLINT,
  AccomplishCode VARCHAR(64),
  CorrectionKindSequence SMALLINT,
  CorrectionRate DECIMAL(38,10),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_SiteClosingCorrectionRates (SiteClosingCorrectionYear, SiteClosingCorrectionMonth, SiteClosingCorrectionRevision, SiteClosingCorrectionOrdererCategoryCode, SiteClosingSection, AccomplishCode, CorrectionKindSequence)
);

CREATE TABLE M_SiteClosingCorrectionYears (
  SiteClosingCorrectionYear VARCHAR(10) NOT NULL,
  SiteClosingCorrectionMonth VARCHAR(10) NOT NULL,
  SiteClosingCorrectionRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_SiteClosingCorrectionYears (SiteClosingCorrectionYear, SiteClosingCorrectionMonth, SiteClosingCorrectionRevision)
);

CREATE TABLE M_SiteClosingCorrections (
  SiteClosingCorrectionYear VARCHAR(10) NOT NULL,
  SiteClosingCorrectionMonth VARCHAR(10) NOT NULL,
  SiteClosingCorrectionRevision SMALLINT NOT NULL,
  SiteClosingCorrectionOrdererCategoryCode VARCHAR(64) NOT NULL,
  SiteClosingSection SMALLINT,
  MarketUnitPriceCorrectionDisplayName TEXT,
  MarketUnitPriceCorrectionIconFileName TEXT,
  StandardUnitPriceCorrectionDisplayName TEXT,
  StandardUnitPriceCorrectionIconFileName TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_SiteClosingCorrections (SiteClosingCorrectionYear, SiteClosingCorrectionMonth, SiteClosingCorrectionRevision, SiteClosingCorrectionOrdererCategoryCode, SiteClosingSection)
);

CREATE TABLE M_SiteClosingExpenseCorrections (
  SiteClosingCorrectionYear VARCHAR(10) NOT NULL,
  SiteClosingCorrectionMonth VARCHAR(10) NOT NULL,
  SiteClosingCorrectionRevision SMALLINT NOT NULL,
  SiteClosingCorrectionOrdererCategoryCode VARCHAR(64) NOT NULL,
  SiteClosingSection SMALLINT,
  CorrectionKindSequence SMALLINT,
  FormulaParameter TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_SiteClosingExpenseCorrections (SiteClosingCorrectionYear, SiteClosingCorrectionMonth, SiteClosingCorrectionRevision, SiteClosingCorrectionOrdererCategoryCode, SiteClosingSection, CorrectionKindSequence)
);

CREATE TABLE M_StackAreaHierarchies (
  StackAreaYear VARCHAR(10) NOT NULL,
  StackAreaMonth VARCHAR(10) NOT NULL,
  StackAreaRevision SMALLINT NOT NULL,
  StackAreaOrdererCategoryCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  ParentNode BIGINT,
  StackAreaCode VARCHAR(64),
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_StackAreaHierarchies (StackAreaYear, StackAreaMonth, StackAreaRevision, StackAreaOrdererCategoryCode, Node, StackAreaCode)
);

CREATE TABLE M_StackAreaOrdererCategories (
  StackAreaYear VARCHAR(10) NOT NULL,
  StackAreaMonth VARCHAR(10) NOT NULL,
  StackAreaRevision SMALLINT NOT NULL,
  StackAreaOrdererCategoryCode VARCHAR(64) NOT NULL,
  StackAreaOrdererCategoryName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_StackAreaOrdererCategories (StackAreaYear, StackAreaMonth, StackAreaRevision, StackAreaOrdererCategoryCode)
);

CREATE TABLE M_StackAreaYears (
  StackAreaYear VARCHAR(10) NOT NULL,
  StackAreaMonth VARCHAR(10) NOT NULL,
  StackAreaRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_StackAreaYears (StackAreaYear, StackAreaMonth, StackAreaRevision)
);

CREATE TABLE M_StackAreas (
  StackAreaYear VARCHAR(10) NOT NULL,
  StackAreaMonth VARCHAR(10) NOT NULL,
  StackAreaRevision SMALLINT NOT NULL,
  StackAreaOrdererCategoryCode VARCHAR(64) NOT NULL,
  StackAreaCode VARCHAR(64) NOT NULL,
  StackAreaName TEXT,
  StackAreaType INT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_StackAreas (StackAreaYear, StackAreaMonth, StackAreaRevision, StackAreaOrdererCategoryCode, StackAreaCode)
);

CREATE TABLE M_StandardUnitPrices (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceCode VARCHAR(64) NOT NULL,
  BasicUnitPriceSequence SMALLINT NOT NULL,
  StandardUnitPriceSequence SMALLINT NOT NULL,
  NightCorrectionState SMALLINT,
  SnowCorrectionState SMALLINT,
  TimeConstraintCorrectionState SMALLINT,
  AccomplishCode VARCHAR(64),
  UnitPrice DECIMAL(38,10),
  Document TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_StandardUnitPrices (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, BasicUnitPriceCode, BasicUnitPriceSequence, StandardUnitPriceSequence, AccomplishCode)
);

CREATE TABLE M_SundryExpenseRates (
  BasicUnitPriceYear VARCHAR(10) NOT NULL,
  BasicUnitPriceMonth VARCHAR(10) NOT NULL,
  BasicUnitPriceRevision SMALLINT NOT NULL,
  BasicUnitPriceCategoryCode VARCHAR(64) NOT NULL,
  BasicUnitPriceCode VARCHAR(64) NOT NULL,
  BasicUnitPriceSequence SMALLINT NOT NULL,
  Rate DECIMAL(38,10),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_SundryExpenseRates (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode, BasicUnitPriceCode, BasicUnitPriceSequence)
);

CREATE TABLE M_UnitPriceDistricts (
  UnitPriceDistrictCode VARCHAR(64) NOT NULL,
  UnitPriceDistrictName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_UnitPriceDistricts (UnitPriceDistrictCode)
);

CREATE TABLE M_UnitPriceYears (
  UnitPriceDistrictCode VARCHAR(64) NOT NULL,
  UnitPriceYear VARCHAR(10) NOT NULL,
  UnitPriceMonth VARCHAR(10) NOT NULL,
  UnitPriceRevision SMALLINT NOT NULL,
  IsDownloadTarget BOOLEAN,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_UnitPriceYears (UnitPriceDistrictCode, UnitPriceYear, UnitPriceMonth, UnitPriceRevision)
);

CREATE TABLE M_Units (
  Unit VARCHAR(64),
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_Units (Unit)
);

CREATE TABLE M_Versions (
  FileName VARCHAR(255),
  Version BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_Versions (FileName)
);

CREATE TABLE M_YardstickCommonTableCells (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  CommonTableCode VARCHAR(64) NOT NULL,
  CommonTableCell VARCHAR(64) NOT NULL,
  CommonTableCellType SMALLINT,
  CommonTableCellValue TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickCommonTableCells (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, CommonTableCode, CommonTableCell)
);

CREATE TABLE M_YardstickCommonTableRemarks (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  CommonTableCode VARCHAR(64) NOT NULL,
  CommonTableRemarksSequence SMALLINT NOT NULL,
  Remarks TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickCommonTableRemarks (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, CommonTableCode, CommonTableRemarksSequence)
);

CREATE TABLE M_YardstickCommonTables (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  CommonTableCode VARCHAR(64) NOT NULL,
  CommonTableNumber TEXT,
  CommonTableTitle TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, CommonTableCode)
);

CREATE TABLE M_YardstickConditionDeployments (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  TargetPriceTableCode VARCHAR(64) NOT NULL,
  TargetPriceTableType TEXT,
  TargetConditionCode VARCHAR(64),
  TargetConditionItemCode VARCHAR(64),
  TextInputValue TEXT,
  BasicUnitPriceCode VARCHAR(64),
  Name TEXT,
  StandardName TEXT,
  Unit VARCHAR(64),
  Quantity DECIMAL(38,10),
  UnitPrice DECIMAL(38,10),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickConditionDeployments (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, TargetPriceTableCode, TargetConditionCode, TargetConditionItemCode, BasicUnitPriceCode, Unit)
);

CREATE TABLE M_YardstickConditionDisableConditions (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  DisableConditionSequence SMALLINT NOT NULL,
  DisableConditionFormula TEXT,
  DisableConditionCode VARCHAR(64),
  DisableConditionItemCode VARCHAR(64),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickConditionDisableConditions (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, DisableConditionSequence, DisableConditionCode, DisableConditionItemCode)
);

CREATE TABLE M_YardstickConditionInheritedConditions (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  ConditionItemCode VARCHAR(64),
  InheritedPriceTableType TEXT,
  InheritedPriceTableCode VARCHAR(64),
  InheritedConditionCode VARCHAR(64),
  InheritedConditionItemCode VARCHAR(64),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickConditionInheritedConditions (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConditionCode, ConditionItemCode, InheritedPriceTableCode, InheritedConditionCode, InheritedConditionItemCode)
);

CREATE TABLE M_YardstickConditionInputValues (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  DefaultInputValueFormula TEXT,
  PlaceHolderValueFormula TEXT,
  InputCheckFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickConditionInputValues (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConditionCode, Node)
);

CREATE TABLE M_YardstickConditionMaterialSelections (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  ConditionItemCode VARCHAR(64),
  BasicUnitPriceCode VARCHAR(64),
  RecommendFormula TEXT,
  Remarks TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickConditionMaterialSelections (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConditionCode, ConditionItemCode, BasicUnitPriceCode)
);

CREATE TABLE M_YardstickConditionSelectionValues (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  SelectionValue TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickConditionSelectionValues (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConditionCode, Node)
);

CREATE TABLE M_YardstickConditions (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  Node BIGINT,
  ParentNode BIGINT,
  ConditionItemDisplayCode TEXT,
  ConditionItemCode VARCHAR(64),
  ConditionTitle TEXT,
  ConditionTitleAlias TEXT,
  InputType TEXT,
  ConditionConvertData TEXT,
  RecommendFormula TEXT,
  CanNotPDFMatching BOOLEAN,
  Annotation TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickConditions (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConditionCode, Node, ConditionItemCode)
);

CREATE TABLE M_YardstickCorrectionConditions (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  CorrectionConditionSequence SMALLINT NOT NULL,
  CorrectionTargetConstitutionSequence SMALLINT NOT NULL,
  CorrectionTargetBasicUnitPriceCodeFormula TEXT,
  CorrectionCodeFormula TEXT,
  CorrectionValueFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickCorrectionConditions (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, CorrectionConditionSequence, CorrectionTargetConstitutionSequence)
);

CREATE TABLE M_YardstickFreeLoanMachinePrices (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  ExpenseKindAggregateCode VARCHAR(64) NOT NULL,
  SelectionFormula TEXT,
  InputType TEXT,
  Formula TEXT,
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickFreeLoanMachinePrices (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConstitutionSequence, ExpenseKindAggregateCode)
);

CREATE TABLE M_YardstickOrdererCategories (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickOrdererCategoryName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickOrdererCategories (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode)
);

CREATE TABLE M_YardstickPDFConditionDetails (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConditionSequence SMALLINT NOT NULL,
  ConditionCode VARCHAR(64) NOT NULL,
  ConditionItemCode VARCHAR(64),
  ConditionTitleRegex TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickPDFConditionDetails (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConditionSequence, ConditionCode, ConditionItemCode)
);

CREATE TABLE M_YardstickPDFConditions (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  UpdateDate DATETIME,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickPDFConditions (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode)
);

CREATE TABLE M_YardstickRemarks (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  YardstickRemarksSequence SMALLINT NOT NULL,
  Remarks TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickRemarks (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, YardstickRemarksSequence)
);

CREATE TABLE M_YardstickStandardCategories (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryName TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickStandardCategories (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode)
);

CREATE TABLE M_YardstickSuppliedGoodsSelections (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  ExpenseKindAggregateCode VARCHAR(64) NOT NULL,
  SelectionFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickSuppliedGoodsSelections (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConstitutionSequence, ExpenseKindAggregateCode)
);

CREATE TABLE M_YardstickUnitPriceTableConstitutionAggregates (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConstitutionAggregateSequence SMALLINT NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickUnitPriceTableConstitutionAggregates (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConstitutionAggregateSequence, ConstitutionSequence)
);

CREATE TABLE M_YardstickUnitPriceTableConstitutionPrices (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  InputType TEXT,
  Formula TEXT,
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickUnitPriceTableConstitutionPrices (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConstitutionSequence)
);

CREATE TABLE M_YardstickUnitPriceTableConstitutionQuantities (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  InputType TEXT,
  Formula TEXT,
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickUnitPriceTableConstitutionQuantities (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConstitutionSequence)
);

CREATE TABLE M_YardstickUnitPriceTableConstitutionRates (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  InputType TEXT,
  Formula TEXT,
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickUnitPriceTableConstitutionRates (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConstitutionSequence)
);

CREATE TABLE M_YardstickUnitPriceTableConstitutionUnitPrices (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  InputType TEXT,
  Formula TEXT,
  RoundFormula TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickUnitPriceTableConstitutionUnitPrices (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConstitutionSequence)
);

CREATE TABLE M_YardstickUnitPriceTableConstitutions (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  ConstitutionSequence SMALLINT NOT NULL,
  ConstitutionName TEXT,
  ConstitutionStandardName TEXT,
  Unit VARCHAR(64),
  Quantity TEXT,
  Summary TEXT,
  ReferenceType TEXT,
  ReferenceCodeFormula TEXT,
  ConstitutionNameFormula TEXT,
  ConstitutionStandardNameFormula TEXT,
  UnitFormula TEXT,
  HiddenFormula TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickUnitPriceTableConstitutions (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, ConstitutionSequence, Unit)
);

CREATE TABLE M_YardstickUnitPriceTableRemarks (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  YardstickUnitPriceTableRemarksSequence SMALLINT NOT NULL,
  Remarks TEXT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickUnitPriceTableRemarks (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, YardstickUnitPriceTableRemarksSequence)
);

CREATE TABLE M_YardstickUnitPriceTables (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  UnitPriceTableName TEXT,
  QuantitySurveyFormula TEXT,
  Unit VARCHAR(64),
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickUnitPriceTables (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode, Unit)
);

CREATE TABLE M_YardstickYears (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  UNIQUE KEY UK_M_YardstickYears (YardstickYear, YardstickMonth, YardstickRevision)
);

CREATE TABLE M_Yardsticks (
  YardstickYear VARCHAR(10) NOT NULL,
  YardstickMonth VARCHAR(10) NOT NULL,
  YardstickRevision SMALLINT NOT NULL,
  YardstickOrdererCategoryCode VARCHAR(64) NOT NULL,
  YardstickStandardCategoryCode VARCHAR(64) NOT NULL,
  YardstickCode VARCHAR(64) NOT NULL,
  YardstickDisplayCode TEXT,
  YardstickName TEXT,
  YardstickNameKana TEXT,
  YardstickNameAlias TEXT,
  YardstickStandardName TEXT,
  PriceTableType SMALLINT,
  UnitFormula TEXT,
  UnitPriceRoundFormula TEXT,
  Document TEXT,
  UpdateDate DATETIME,
  StatementYearMonth DATETIME,
  Remarks TEXT,
  DisplayOrder BIGINT,
  Enabled BOOLEAN,
  UpdateUserCode INT,
  UpdateTimestamp DATETIME,
  PRIMARY KEY (YardstickYear, YardstickMonth, YardstickRevision, YardstickOrdererCategoryCode, YardstickStandardCategoryCode, YardstickCode)
);

CREATE TABLE LicenseUsers (
  ProductKey VARCHAR(64) NOT NULL,
  LicenseKind SMALLINT,
  Remarks TEXT,
  Enabled BOOLEAN,
  PRIMARY KEY (ProductKey)
);
