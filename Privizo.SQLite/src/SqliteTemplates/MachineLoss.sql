-- Schema of MachineLoss.sqlite3: the columns of each table in the order of its positional INSERT.
CREATE TABLE M_MachineLosses (
    MachineLossCode TEXT,
    MachineLossName TEXT,
    MachineLossStandardName TEXT,
    DisplayOrder INTEGER
);
CREATE TABLE M_MachineLossDetails (
    MachineLossCode TEXT,
    MachineLossSequence INTEGER,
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
    FuelConsumption TEXT
);
CREATE TABLE M_MachineLossHierarchies (
    Node INTEGER,
    ParentNode INTEGER,
    ElementType INTEGER,
    CategoryCode TEXT,
    CategoryName TEXT,
    MachineLossCode TEXT,
    DisplayOrder INTEGER
);
