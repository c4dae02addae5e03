/*
 * Fetches the delivery district assigned to one product key and upserts several rows into the
 * licence database file: the district, the link from the key to the district, and each ordering
 * agency of that district with its own link row. Update makes one web call and writes the two
 * district rows. It then loops over result.Orderers, writing a link row and an agency row for each
 * entry. All DAOs share the given connection and transaction, and every write is a synchronous
 * Upsert.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBFiles;
using Privizo.WebClient;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    /// <summary>
    /// ライセンス更新クラス
    /// </summary>
    public class LicenseUpdater
        : UpdaterBase
    {
        protected override string RelativeDatabasePath
            => DBFilePath.GetLicense();

        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        private readonly string productKey;

        /// <summary>
        /// ライセンス更新クラスのコンストラクタ
        /// </summary>
        public LicenseUpdater(UpdaterConfiguration config, string productKey) : base(config)
        {
            this.productKey = productKey;
        }

        protected async override Task Update(System.Data.SQLite.SQLiteConnection connection, System.Data.SQLite.SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<LicenseConnection>();
            var result = await api.GetLicenseDistrict(productKey);

            // 納入地区割付
            {
                var dao = new LicenseToLicenseDistrictDao(connection, transaction);
                // The link row is built by hand rather than mapped. It pairs the constructor's
                // productKey with the district code the service returned for it.
                var dbEntity = new SQLite.DBEntities.LicenseToLicenseDistrictDBEntity
                {
                    ProductKey = productKey,
                    LicenseDistrictCode = result.LicenseDistrictCode,
                };

                dao.Upsert(dbEntity);
            }

            // 納入地区
            {
                var dao = new LicenseDistrictDao(connection, transaction);
                var dbEntity = mapper.Map<SQLite.DBEntities.LicenseDistrictDBEntity>(result);

                dao.Upsert(dbEntity);
            }

            // An empty Orderers collection leaves only the two district rows written.
            foreach (var orderer in result.Orderers)
            {
                // Checked once per agency, before its two writes. A cancel therefore stops between
                // agencies with an OperationCanceledException, and the remaining agencies are
                // skipped. Rows already upserted are not undone in this method.
                cancellationToken.ThrowIfCancellationRequested();

                // 納入地区 ⇔ 発注者
                {
                    var dao = new LicenseDistrictToOrdererDao(connection, transaction);
                    // The link pairs the district code with this agency's code, so the district
                    // gets one link row for each entry in Orderers.
                    var dbEntity = new SQLite.DBEntities.LicenseDistrictToOrdererDBEntity
                    {
                        LicenseDistrictCode = result.LicenseDistrictCode,
                        OrdererCode = orderer.OrdererCode,
                    };

                    dao.Upsert(dbEntity);
                }

                // 発注者
                {
                    var dao = new OrdererDao(connection, transaction);
                    var dbEnttiy = mapper.Map<SQLite.DBEntities.OrdererDBEntity>(orderer);

                    dao.Upsert(dbEnttiy);
                }
            }
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.Licenses.LicenseDistrictEntity, SQLite.DBEntities.LicenseDistrictDBEntity>();
            cfg.CreateMap<WebAPI.Entities.Licenses.OrdererEntity, SQLite.DBEntities.OrdererDBEntity>();
            cfg.CreateMap<WebAPI.Entities.Licenses.UnitPriceDistrictEntity, SQLite.DBEntities.UnitPriceDistrictDBEntity>();
            cfg.CreateMap<WebAPI.Entities.Licenses.UnitPriceYearsEntity, SQLite.DBEntities.UnitPriceYearsDBEntity>();
        }).CreateMapper();
    }
}
