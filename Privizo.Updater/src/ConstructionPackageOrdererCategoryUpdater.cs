/*
 * Downloads one construction package orderer category and upserts it into a file keyed by year,
 * month and revision. The orderer category code is sent to the API but is not part of the path.
 * All orderer categories of one revision therefore collect in the same file, which is why rows are
 * merged in place.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.ConstructionPackages;
using Privizo.WebClient;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class ConstructionPackageOrdererCategoryUpdater : UpdaterBase
    {
        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;

        protected override string RelativeDatabasePath => DBFilePath.GetConstructionPackageOrdererCategory(year, month, revision);

        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        public ConstructionPackageOrdererCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode)
             : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<ConstructionPackageConnection>();
            var dao = new ConstructionPackageOrdererCategoryDao(connection, transaction);

            var result = await api.GetConstructionPackageOrdererCategory(year, month, revision, ordererCategoryCode);
            // A null response is skipped, so nothing is written and the call still completes
            // normally. For example, a code for which the service returns nothing leaves the file
            // as it was.
            if (result != null)
            {
                dao.Upsert(mapper.Map<ConstructionPackageOrdererCategoryDBEntity>(result));
            }
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<ConstructionPackageOrdererCategoryEntity, ConstructionPackageOrdererCategoryDBEntity>();
        }).CreateMapper();
    }
}
