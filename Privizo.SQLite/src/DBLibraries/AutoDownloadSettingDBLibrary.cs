/*
 * Stores the districts and orderers that the automatic download fetches, in the user file AutoDownloadSetting.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Each method builds a fresh DAO on the one shared Connection, and none starts a transaction
    /// itself. A caller who needs DeleteInsert to be all-or-nothing must call BeginTransaction
    /// before it and Commit after it.
    /// </summary>
    public sealed class AutoDownloadSettingDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// The path is read from a static member of AutoDownloadSettingDBFile, rather than from a
        /// new instance as the master-file libraries do.
        /// </summary>
        public AutoDownloadSettingDBLibrary() : base(AutoDownloadSettingDBFile.DatabaseFilePath) { }

        /// <summary>
        /// Creates the three tables one after another. If a later one fails, the earlier ones
        /// remain unless they ran inside a transaction that is then rolled back.
        /// </summary>
        public void CreateTable()
        {
            new AutoDownloadSettingLicenseDistrictDao(Connection).CreateTable();
            new AutoDownloadSettingOrdererDao(Connection).CreateTable();
            new AutoDownloadSettingUnitPriceDistrictDao(Connection).CreateTable();
        }

        /// <summary>
        /// Rewrites the three lists in a fixed order: licence districts, then orderers, then
        /// unit-price districts. A failure part-way leaves the earlier tables already rewritten
        /// unless a transaction is open.
        /// </summary>
        public void DeleteInsert(IEnumerable<AutoDownloadSettingLicenseDistrictDBEntity> licenseDistricts, IEnumerable<AutoDownloadSettingOrdererDBEntity> orderers, IEnumerable<AutoDownloadSettingUnitPriceDistrictDBEntity> unitPriceDistricts)
        {
            new AutoDownloadSettingLicenseDistrictDao(Connection).DeleteInsert(licenseDistricts);
            new AutoDownloadSettingOrdererDao(Connection).DeleteInsert(orderers);
            new AutoDownloadSettingUnitPriceDistrictDao(Connection).DeleteInsert(unitPriceDistricts);
        }

        /// <summary>
        /// The sequence comes straight from the DAO. If it is lazy, it must be read before this
        /// library is disposed and its connection closed.
        /// </summary>
        public IEnumerable<AutoDownloadSettingLicenseDistrictDBEntity> SelectAllLicenseDistricts()
        {
            var dao = new AutoDownloadSettingLicenseDistrictDao(Connection);
            return dao.SelectAll();
        }

        public IEnumerable<AutoDownloadSettingOrdererDBEntity> SelectAllOrderers()
        {
            var dao = new AutoDownloadSettingOrdererDao(Connection);
            return dao.SelectAll();
        }

        public IEnumerable<AutoDownloadSettingUnitPriceDistrictDBEntity> SelectAllUnitPriceDistricts()
        {
            var dao = new AutoDownloadSettingUnitPriceDistrictDao(Connection);
            return dao.SelectAll();
        }

        /// <summary>
        /// Adds orderers without first deleting the existing rows, unlike DeleteInsert. How
        /// duplicates are treated is left to the DAO.
        /// </summary>
        public void InsertOrderers(IEnumerable<AutoDownloadSettingOrdererDBEntity> orderers)
        {
            new AutoDownloadSettingOrdererDao(Connection).Insert(orderers);
        }

        /// <summary>
        /// Same add-only behaviour for unit-price districts. No matching add-only method exists for
        /// licence districts.
        /// </summary>
        public void InsertUnitPriceDistricts(IEnumerable<AutoDownloadSettingUnitPriceDistrictDBEntity> unitPriceDistricts)
        {
            new AutoDownloadSettingUnitPriceDistrictDao(Connection).Insert(unitPriceDistricts);
        }
    }
}
