/*
 * Fetches the districts licensed to a product key and records them in the license database file.
 * For each orderer it stores which unit-price districts that orderer may use, along with the
 * district details. The response holds orderers, each with its list of districts. For every
 * orderer-district pair, a link row and the district row are upserted inside the caller's
 * transaction. Cancellation is checked once before the request and again before each pair, so a
 * cancel stops between writes rather than inside one.
 */
using AutoMapper;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.Dao;
using Privizo.WebAPI.Entities.Licenses;
using Privizo.WebClient;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class UnitPriceDistrictUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<LicenseDistrictEntity, LicenseDistrictDBEntity>();
            cfg.CreateMap<OrdererEntity, OrdererDBEntity>();
            cfg.CreateMap<UnitPriceDistrictEntity, UnitPriceDistrictDBEntity>();
            cfg.CreateMap<UnitPriceYearsEntity, UnitPriceYearsDBEntity>();
        }).CreateMapper();

        private readonly string productKey;

        protected override string RelativeDatabasePath
        {
            get
            {
                return DBFilePath.GetLicense();
            }
        }

        protected override UpdaterBase.UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        public UnitPriceDistrictUpdater(UpdaterConfiguration config, string productKey) : base(config)
        {
            this.productKey = productKey;
        }

        // ===============================

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            LicenseConnection ws = Api<LicenseConnection>();

            cancellationToken.ThrowIfCancellationRequested();

            LicenseDistrictEntity license = await ws.GetLicenseDistrict(productKey);

            // When there are no orderers or no districts, nothing is written. A district listed
            // under two orderers gets two link rows, and its district row is upserted twice.
            foreach (OrdererEntity orderer in license.Orderers)
            {
                foreach (UnitPriceDistrictEntity district in orderer.UnitPriceDistricts)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    OrdererToUnitPriceDistrictDao dao = new OrdererToUnitPriceDistrictDao(connection, transaction);
                    // The link is built by hand from the two codes and does not go through the
                    // mapper.
                    OrdererToUnitPriceDistrictDBEntity entity = new OrdererToUnitPriceDistrictDBEntity();
                    entity.OrdererCode = orderer.OrdererCode;
                    entity.UnitPriceDistrictCode = district.UnitPriceDistrictCode;
                    dao.Upsert(entity);

                    UnitPriceDistrictDao udao = new UnitPriceDistrictDao(connection, transaction);
                    UnitPriceDistrictDBEntity uentity = mapper.Map<UnitPriceDistrictDBEntity>(district);
                    udao.Upsert(uentity);
                }
            }
        }
    }
}
