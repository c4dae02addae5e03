/*
 * Manages the unit price versions (year, month, revision) of each unit price district. It lists,
 * inserts and deletes versions and toggles their download target flag through ModelHelper. One
 * read goes straight to the production server that is named in the MariaDB configuration.
 */
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Configurations;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 単価年月のモデル
    /// </summary>
    public class UnitPriceYearsModel
    {
        /// <summary>
        /// Lists one district's versions, copied into a list inside the read callback.
        /// </summary>
        public List<UnitPriceYearsDBEntity> Get(string unitPriceDistrictCode)
        {
            return ModelHelper.Read(connection => new UnitPriceYearsDao(connection).Select(unitPriceDistrictCode).ToList());
        }

        /// <summary>
        /// 本番環境のDBから単価年月を取得します。
        /// </summary>
        public List<UnitPriceYearsDBEntity> GetFromProduction(string unitPriceDistrictCode)
        {
            // Opens its own connection to the configured production server instead of using
            // ModelHelper.Read. The using block disposes of that connection when the method
            // returns.
            using (var connection = ModelHelper.Open(MariaDBConfiguration.GetInstance().ProductionServer))
            {
                // ToList has to run here, inside the using block, so every row is read before the
                // connection is disposed.
                return new UnitPriceYearsDao(connection).Select(unitPriceDistrictCode).ToList();
            }
        }

        /// <summary>
        /// The maximum is taken per district, year and month.
        /// </summary>
        public short GetMaxRevision(string unitPriceDistrictCode, string year, string month)
        {
            return ModelHelper.Read(connection => new UnitPriceYearsDao(connection).SelectMaxRevision(unitPriceDistrictCode, year, month));
        }

        public void Entry(UnitPriceYearsDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) => new UnitPriceYearsDao(connection).Insert(entity));
        }

        public void Delete(string unitPriceDistrictCode, string year, string month, short revision)
        {
            ModelHelper.Write((connection, transaction) => new UnitPriceYearsDao(connection).Delete(unitPriceDistrictCode, year, month, revision));
        }

        /// <summary>
        /// Sets the download target flag of one version, found by district, year, month and
        /// revision, to the given value.
        /// </summary>
        public void ChangeIsDownloadTargetStatus(string unitPriceDistrictCode, string year, string month, short revision, bool isDownloadTarget)
        {
            ModelHelper.Write((connection, transaction) => new UnitPriceYearsDao(connection).ChangeIsDownloadTargetStatus(unitPriceDistrictCode, year, month, revision, isDownloadTarget));
        }
    }
}
