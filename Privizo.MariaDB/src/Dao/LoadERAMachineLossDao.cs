/*
 * Imports one machine loss file into two master tables for a caller-given year, month, revision
 * and district. LoadDataLocalInFile sets the session's file character set to Shift JIS, creates a
 * temporary staging table and loads the file into it through QueryHelper. It then reads the same
 * staged rows twice: rows whose ERASequence is '1' go to M_ERAMachineLosses, and every row goes to
 * M_ERAMachineLossDetails. The staging table is dropped in a finally block. All steps share one
 * connection, since the temporary table belongs to its session. The two Delete methods separately
 * clear each table for the same keys.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using Dapper;
using Privizo.MariaDB.Dao.Bases;
using Privizo.Types;
using Privizo.MariaDB.Commons;

namespace Privizo.MariaDB.Dao
{
    public class LoadERAMachineLossDao : BaseDao
    {
        /// <summary>
        /// Any IDbConnection is accepted, but every call must reach the same database session for
        /// the temporary table to be visible.
        /// </summary>
        public LoadERAMachineLossDao(IDbConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Both inserts read the same staged rows, so their order does not change what either table
        /// receives. No transaction is opened here, so if InsertMachineLossDetails throws, rows
        /// already written by InsertMachineLosses are not undone by this method. Setup runs outside
        /// the try, so a failure there skips the drop.
        /// </summary>
        public void LoadDataLocalInFile(
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode,
            string inFile,
            int updateUserCode)
        {
            // Must precede the load, because LOAD DATA with no CHARACTER SET clause reads the file
            // as character_set_database. The session keeps sjis after this method ends.
            SetCharacterSetDatabase();
            CreateTemporaryTable();
            try
            {
                LoadDataLocalInFile(inFile);
                // Example: one machine staged as three rows with ERASequence '1', '2' and '3'
                // yields one M_ERAMachineLosses row here and three M_ERAMachineLossDetails rows in
                // the next call.
                InsertMachineLosses(
                    eraMachineLossYear,
                    eraMachineLossMonth,
                    eraMachineLossRevision,
                    eraMachineLossDistrictCode,
                    updateUserCode);
                InsertMachineLossDetails(
                    eraMachineLossYear,
                    eraMachineLossMonth,
                    eraMachineLossRevision,
                    eraMachineLossDistrictCode,
                    updateUserCode);
            }
            finally
            {
                DropTemporaryTable();
            }
        }

        private int SetCharacterSetDatabase()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SET CHARACTER_SET_DATABASE = sjis");

            return Connection.Execute(sql.ToString());
        }

        /// <summary>
        /// IF NOT EXISTS means a staging table already present in the session is reused rather than
        /// raising an error, unlike the other two loaders. Columns follow the file's field order,
        /// since the load fills them by position, with BasicUnitPriceAggregateCategoryCode as the
        /// first field. All values stay text, and ERAReserve1 to ERAReserve3 are loaded but never
        /// copied.
        /// </summary>
        private int CreateTemporaryTable()
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("CREATE TEMPORARY TABLE IF NOT EXISTS W_ERAMachineLosses");
            sql.Append(" (BasicUnitPriceAggregateCategoryCode VARCHAR(16),");
            sql.Append(" ERAMachineCode VARCHAR(12),");
            sql.Append(" ERACategory1Code CHAR(2),");
            sql.Append(" ERACategory2Code CHAR(2),");
            sql.Append(" ERACategory3Code CHAR(2),");
            sql.Append(" ERACategory4Code CHAR(1),");
            sql.Append(" ERACategory5Code CHAR(4),");
            sql.Append(" ERAMainPartAccessoryPartKind CHAR(3),");
            sql.Append(" ERAPostedPage VARCHAR(5),");
            sql.Append(" ERAName VARCHAR(48),");
            sql.Append(" ERAStandardName VARCHAR(48),");
            sql.Append(" ERARowIdentificationFlag CHAR(1),");
            sql.Append(" ERASequence CHAR(1),");
            sql.Append(" ERARowName VARCHAR(16),");
            sql.Append(" ERAEngineOutput VARCHAR(8),");
            sql.Append(" ERAReserve1 VARCHAR(64),");
            sql.Append(" ERAMachineWeight VARCHAR(8),");
            sql.Append(" ERABasePrice VARCHAR(12),");
            sql.Append(" ERAStandardUseYears VARCHAR(4),");
            sql.Append(" ERAStandardRunningTime VARCHAR(6),");
            sql.Append(" ERAStandardRunningDate VARCHAR(4),");
            sql.Append(" ERAStandardCommonUseDate VARCHAR(6),");
            sql.Append(" ERAMaintenanceRepairCostRate VARCHAR(4),");
            sql.Append(" ERAMaintenanceRepairCostRatePeriodic VARCHAR(4),");
            sql.Append(" ERAMaintenanceRepairCostRateOnSite VARCHAR(4),");
            sql.Append(" ERAAnnualControlCostRate VARCHAR(4),");
            sql.Append(" ERAMachineRelicRate VARCHAR(4),");
            sql.Append(" ERALossRateExponentiation CHAR(1),");
            sql.Append(" ERAUsageType CHAR(1),");
            sql.Append(" ERARunningLossRate VARCHAR(6),");
            sql.Append(" ERARunningLoss VARCHAR(8),");
            sql.Append(" ERACommonUseLossRate VARCHAR(6),");
            sql.Append(" ERACommonUseLoss VARCHAR(8),");
            sql.Append(" ERARunningConversionLossRate VARCHAR(6),");
            sql.Append(" ERARunningConversionLoss VARCHAR(8),");
            sql.Append(" ERACommonUseConversionLossRate VARCHAR(6),");
            sql.Append(" ERACommonUseConversionLoss VARCHAR(8),");
            sql.Append(" ERAOnSiteRepairCostHour VARCHAR(6),");
            sql.Append(" ERAReserve2 VARCHAR(64),");
            sql.Append(" ERARunningPreDay VARCHAR(6),");
            sql.Append(" ERACommonUsePreDay VARCHAR(6),");
            sql.Append(" ERAFuelConsumptionRate VARCHAR(8),");
            sql.Append(" ERAFuelType VARCHAR(10),");
            sql.Append(" ERAFuelConsumption VARCHAR(8),");
            sql.Append(" ERAReserve3 VARCHAR(64),");
            sql.Append(" ERASpecialReport VARCHAR(80)");
            sql.Append(")");

            return Connection.Execute(sql.ToString());
        }

        /// <summary>
        /// Builds the LOAD DATA statement for W_ERAMachineLosses through QueryHelper and runs it
        /// with the returned parameters. The file's field and line format is set by that helper.
        /// </summary>
        private int LoadDataLocalInFile(string inFile)
        {
            var (sql, parameters) = QueryHelper.LoadDataLocalInfile(
                "W_ERAMachineLosses",
                inFile);

            return Connection.Execute(sql, parameters);
        }

        /// <summary>
        /// Clears only M_ERAMachineLosses for the four keys and returns the count removed. Detail
        /// rows for the same keys stay until DeleteMachineLossDetails is also called.
        /// </summary>
        public int DeleteMachineLosses(
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("DELETE FROM M_ERAMachineLosses");
            sql.Append(" WHERE ERAMachineLossDistrictCode = @ERAMachineLossDistrictCode");
            sql.Append(" AND ERAMachineLossRevision = @ERAMachineLossRevision");
            sql.Append(" AND ERAMachineLossMonth = @ERAMachineLossMonth");
            sql.Append(" AND ERAMachineLossYear = @ERAMachineLossYear");

            return Connection.Execute(sql.ToString(), new {
                ERAMachineLossYear = eraMachineLossYear,
                ERAMachineLossMonth = eraMachineLossMonth,
                ERAMachineLossRevision = eraMachineLossRevision,
                ERAMachineLossDistrictCode = eraMachineLossDistrictCode,
            });
        }

        /// <summary>
        /// Clears only M_ERAMachineLossDetails for the four keys and returns the count removed. It
        /// is independent of DeleteMachineLosses.
        /// </summary>
        public int DeleteMachineLossDetails(
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("DELETE FROM M_ERAMachineLossDetails");
            sql.Append(" WHERE ERAMachineLossDistrictCode = @ERAMachineLossDistrictCode");
            sql.Append(" AND ERAMachineLossRevision = @ERAMachineLossRevision");
            sql.Append(" AND ERAMachineLossMonth = @ERAMachineLossMonth");
            sql.Append(" AND ERAMachineLossYear = @ERAMachineLossYear");

            return Connection.Execute(sql.ToString(), new {
                ERAMachineLossYear = eraMachineLossYear,
                ERAMachineLossMonth = eraMachineLossMonth,
                ERAMachineLossRevision = eraMachineLossRevision,
                ERAMachineLossDistrictCode = eraMachineLossDistrictCode,
            });
        }

        /// <summary>
        /// Copies one row per staged row whose ERASequence is '1'. Only this table receives
        /// ERAMachineCode, ERAPostedPage, ERAName, ERAStandardName, ERARowIdentificationFlag,
        /// ERASpecialReport and BasicUnitPriceAggregateCategoryCode. With no target column list,
        /// values are placed by position. BasicUnitPriceAggregateCategoryCode is selected last,
        /// after the audit values, so it fills the last column of M_ERAMachineLosses.
        /// </summary>
        private int InsertMachineLosses(
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode,
            int updateUserCode)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("INSERT INTO M_ERAMachineLosses");
            sql.Append(" SELECT");
            sql.Append(" @ERAMachineLossYear AS ERAMachineLossYear,");
            sql.Append(" @ERAMachineLossMonth AS ERAMachineLossMonth,");
            sql.Append(" @ERAMachineLossRevision AS ERAMachineLossRevision,");
            sql.Append(" @ERAMachineLossDistrictCode AS ERAMachineLossDistrictCode,");
            sql.Append(" WERAML.ERACategory1Code AS ERACategory1Code,");
            sql.Append(" WERAML.ERACategory2Code AS ERACategory2Code,");
            sql.Append(" WERAML.ERACategory3Code AS ERACategory3Code,");
            sql.Append(" WERAML.ERACategory4Code AS ERACategory4Code,");
            sql.Append(" WERAML.ERACategory5Code AS ERACategory5Code,");
            sql.Append(" WERAML.ERAMainPartAccessoryPartKind AS ERAMainPartAccessoryPartKind,");
            sql.Append(" WERAML.ERAMachineCode AS ERAMachineCode,");
            sql.Append(" WERAML.ERAPostedPage AS ERAPostedPage,");
            sql.Append(" WERAML.ERAName AS ERAName,");
            sql.Append(" WERAML.ERAStandardName AS ERAStandardName,");
            sql.Append(" WERAML.ERARowIdentificationFlag AS ERARowIdentificationFlag,");
            sql.Append(" WERAML.ERASpecialReport AS ERASpecialReport,");
            sql.Append(" @Enabled AS Enabled,");
            sql.Append(" @UpdateUserCode AS UpdateUserCode,");
            sql.Append(" @UpdateTimestamp AS UpdateTimestamp,");
            sql.Append(" WERAML.BasicUnitPriceAggregateCategoryCode");
            sql.Append(" FROM W_ERAMachineLosses WERAML");
            // ERASequence is CHAR(1) text, so the test is against the string '1'. Rows holding any
            // other value, including an empty field, are left out of this table.
            sql.Append(" WHERE WERAML.ERASequence = '1'");

            return Connection.Execute(sql.ToString(), new
            {
                ERAMachineLossYear = eraMachineLossYear,
                ERAMachineLossMonth = eraMachineLossMonth,
                ERAMachineLossRevision = eraMachineLossRevision,
                ERAMachineLossDistrictCode = eraMachineLossDistrictCode,
                Enabled = true,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = DateTime.Now,
            });
        }

        /// <summary>
        /// Copies every staged row with no ERASequence filter, carrying ERASequence and ERARowName
        /// into each detail row. The cost, rate, loss and fuel values are written only to this
        /// table. Placement is again positional, so the SELECT order must match
        /// M_ERAMachineLossDetails.
        /// </summary>
        private int InsertMachineLossDetails(
            string eraMachineLossYear,
            string eraMachineLossMonth,
            short eraMachineLossRevision,
            string eraMachineLossDistrictCode,
            int updateUserCode)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("INSERT INTO M_ERAMachineLossDetails");
            sql.Append(" SELECT");
            sql.Append(" @ERAMachineLossYear AS ERAMachineLossYear,");
            sql.Append(" @ERAMachineLossMonth AS ERAMachineLossMonth,");
            sql.Append(" @ERAMachineLossRevision AS ERAMachineLossRevision,");
            sql.Append(" @ERAMachineLossDistrictCode AS ERAMachineLossDistrictCode,");
            sql.Append(" WERAML.ERACategory1Code AS ERACategory1Code,");
            sql.Append(" WERAML.ERACategory2Code AS ERACategory2Code,");
            sql.Append(" WERAML.ERACategory3Code AS ERACategory3Code,");
            sql.Append(" WERAML.ERACategory4Code AS ERACategory4Code,");
            sql.Append(" WERAML.ERACategory5Code AS ERACategory5Code,");
            sql.Append(" WERAML.ERAMainPartAccessoryPartKind AS ERAMainPartAccessoryPartKind,");
            sql.Append(" WERAML.ERASequence AS ERASequence,");
            sql.Append(" WERAML.ERARowName AS ERARowName,");
            sql.Append(" WERAML.ERAEngineOutput AS ERAEngineOutput,");
            sql.Append(" WERAML.ERAMachineWeight AS ERAMachineWeight,");
            sql.Append(" WERAML.ERABasePrice AS ERABasePrice,");
            sql.Append(" WERAML.ERAStandardUseYears AS ERAStandardUseYears,");
            sql.Append(" WERAML.ERAStandardRunningTime AS ERAStandardRunningTime,");
            sql.Append(" WERAML.ERAStandardRunningDate AS ERAStandardRunningDate,");
            sql.Append(" WERAML.ERAStandardCommonUseDate AS ERAStandardCommonUseDate,");
            sql.Append(" WERAML.ERAMaintenanceRepairCostRate AS ERAMaintenanceRepairCostRate,");
            sql.Append(" WERAML.ERAMaintenanceRepairCostRatePeriodic AS ERAMaintenanceRepairCostRatePeriodic,");
            sql.Append(" WERAML.ERAMaintenanceRepairCostRateOnSite AS ERAMaintenanceRepairCostRateOnSite,");
            sql.Append(" WERAML.ERAAnnualControlCostRate AS ERAAnnualControlCostRate,");
            sql.Append(" WERAML.ERAMachineRelicRate AS ERAMachineRelicRate,");
            sql.Append(" WERAML.ERALossRateExponentiation AS ERALossRateExponentiation,");
            sql.Append(" WERAML.ERAUsageType AS ERAUsageType,");
            sql.Append(" WERAML.ERARunningLossRate AS ERARunningLossRate,");
            sql.Append(" WERAML.ERARunningLoss AS ERARunningLoss,");
            sql.Append(" WERAML.ERACommonUseLossRate AS ERACommonUseLossRate,");
            sql.Append(" WERAML.ERACommonUseLoss AS ERACommonUseLoss,");
            sql.Append(" WERAML.ERARunningConversionLossRate AS ERARunningConversionLossRate,");
            sql.Append(" WERAML.ERARunningConversionLoss AS ERARunningConversionLoss,");
            sql.Append(" WERAML.ERACommonUseConversionLossRate AS ERACommonUseConversionLossRate,");
            sql.Append(" WERAML.ERACommonUseConversionLoss AS ERACommonUseConversionLoss,");
            sql.Append(" WERAML.ERAOnSiteRepairCostHour AS ERAOnSiteRepairCostHour,");
            sql.Append(" WERAML.ERARunningPreDay AS ERARunningPreDay,");
            sql.Append(" WERAML.ERACommonUsePreDay AS ERACommonUsePreDay,");
            sql.Append(" WERAML.ERAFuelConsumptionRate AS ERAFuelConsumptionRate,");
            sql.Append(" WERAML.ERAFuelType AS ERAFuelType,");
            sql.Append(" WERAML.ERAFuelConsumption AS ERAFuelConsumption,");
            sql.Append(" @Enabled AS Enabled,");
            sql.Append(" @UpdateUserCode AS UpdateUserCode,");
            sql.Append(" @UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM W_ERAMachineLosses WERAML");

            // DateTime.Now is read again here, so detail rows can carry a slightly later
            // UpdateTimestamp than the M_ERAMachineLosses rows from the same load.
            return Connection.Execute(sql.ToString(), new
            {
                ERAMachineLossYear = eraMachineLossYear,
                ERAMachineLossMonth = eraMachineLossMonth,
                ERAMachineLossRevision = eraMachineLossRevision,
                ERAMachineLossDistrictCode = eraMachineLossDistrictCode,
                Enabled = true,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = DateTime.Now,
            });
        }

        /// <summary>
        /// Runs in the finally block. Without IF EXISTS, this statement throws if the table is not
        /// present in the session.
        /// </summary>
        private int DropTemporaryTable()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DROP TEMPORARY TABLE W_ERAMachineLosses");

            return Connection.Execute(sql.ToString());
        }
    }
}
