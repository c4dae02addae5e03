/*
 * Fetches the stack-area record for one period, revision and orderer category from the web service
 * and upserts it into a database file chosen by year, month and revision. The constructor fixes
 * all four values, which then select both the target file and the request. Update is called with
 * an open connection and transaction. A null response leaves the file unchanged.
 */
using AutoMapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.Dao;
using Privizo.WebAPI.Entities.StackAreas;
using Privizo.WebClient;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class StackAreaOrdererCategoryUpdater : UpdaterBase
    {
        /// <summary>
        /// Built once and shared by all instances; only this one entity pair is mapped.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<StackAreaOrdererCategoryEntity, StackAreaOrdererCategoryDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;

        protected override string RelativeDatabasePath
        {
            get
            {
                // The category code is not part of the path, so every category of the same period
                // writes into one file.
                return DBFilePath.GetStackAreaOrdererCategory(year, month, revision);
            }
        }

        protected override UpdaterBase.UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        public StackAreaOrdererCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
        }

        // ===============================

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            StackAreaOrdererCategoryEntity data = await Api<StackAreaConnection>().GetStackAreaOrdererCategory(year, month, revision, ordererCategoryCode);
            StackAreaOrdererCategoryDao dao = new StackAreaOrdererCategoryDao(connection, transaction);
            if (data != null)
            {
                StackAreaOrdererCategoryDBEntity entity = mapper.Map<StackAreaOrdererCategoryDBEntity>(data);
                dao.Upsert(entity);
            }
        }
    }
}
