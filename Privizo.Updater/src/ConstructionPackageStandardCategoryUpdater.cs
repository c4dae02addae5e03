/*
 * Downloads one construction package standard category and upserts it into a file keyed by year,
 * month, revision and orderer category. The standard category code goes only to the API request.
 * Every standard category under one orderer category of a revision therefore shares that file and
 * is merged into it rather than rebuilt.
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
    public class ConstructionPackageStandardCategoryUpdater : UpdaterBase
    {
        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;
        /// <summary>
        /// This value is used only in the API call; unlike the other four values, it does not
        /// affect the file path.
        /// </summary>
        private string standardCategoryCode;

        protected override string RelativeDatabasePath => DBFilePath.GetConstructionPackageStandardCategory(year, month, revision, ordererCategoryCode);

        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        public ConstructionPackageStandardCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
             : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
            this.standardCategoryCode = standardCategoryCode;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<ConstructionPackageConnection>();
            var dao = new ConstructionPackageStandardCategoryDao(connection, transaction);

            var result = await api.GetConstructionPackageStandardCategory(year, month, revision, ordererCategoryCode, standardCategoryCode);
            // A null result from the service means there is nothing to store. The record is
            // written only when an entity came back, and otherwise the method returns without
            // error.
            if (result != null)
            {
                dao.Upsert(mapper.Map<ConstructionPackageStandardCategoryDBEntity>(result));
            }
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<ConstructionPackageStandardCategoryEntity, ConstructionPackageStandardCategoryDBEntity>();
        }).CreateMapper();
    }
}
