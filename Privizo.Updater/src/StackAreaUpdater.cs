/*
 * Downloads the stack-area hierarchy and stack-area rows for one period, revision and orderer
 * category, and inserts both sets into a file whose path includes the category. Both lists come
 * from one web-service result. Each is mapped to database entities and written through one DAO on
 * the caller's connection and transaction.
 */
using AutoMapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.Dao;
using Privizo.WebClient;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class StackAreaUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<Privizo.WebAPI.Entities.StackAreas.StackAreaHierarchyEntity, Privizo.SQLite.DBEntities.StackAreaHierarchyDBEntity>();
            cfg.CreateMap<Privizo.WebAPI.Entities.StackAreas.StackAreaEntity, Privizo.SQLite.DBEntities.StackAreaDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;

        protected override string RelativeDatabasePath
        {
            get
            {
                // The category code is part of the path here, so two categories of the same period
                // give two separate files.
                return DBFilePath.GetStackArea(year, month, revision, ordererCategoryCode);
            }
        }

        /// <summary>
        /// There is no initializer, so the mode is the enum's default value, not UpdateInsert as in
        /// the other stack updaters.
        /// </summary>
        protected override UpdaterBase.UpdateMode Mode { get; }

        public StackAreaUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
        }

        // ===============================

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            WebAPI.Entities.StackAreas.StackAreaResultEntity result = await Api<StackAreaConnection>().GetStackArea(year, month, revision, ordererCategoryCode);

            StackAreaDao dao = new StackAreaDao(connection, transaction);

            IList<StackAreaHierarchyDBEntity> hierarchy = mapper.Map<IList<StackAreaHierarchyDBEntity>>(result.StackAreaHierarchies);

            // Hierarchy rows are written before stack-area rows. Both use the insert calls rather
            // than Upsert, and both take the cancellation token.
            await dao.InsertStackAreaHierarchy(hierarchy, cancellationToken);

            IList<StackAreaDBEntity> costs = mapper.Map<IList<StackAreaDBEntity>>(result.StackAreas);

            await dao.InsertStackArea(costs, cancellationToken);
        }
    }
}
