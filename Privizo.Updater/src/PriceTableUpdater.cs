/*
 * Downloads the price table hierarchy for one period, orderer category and standard category, and
 * bulk-inserts it into a SQLite file whose path uses all five values. The response is a container:
 * only its PriceTableHierarchies list is mapped and written, and the other parts of the response
 * are not read.
 */
using AutoMapper;
using Privizo.WebClient;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.PriceTables;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class PriceTableUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<PriceTableHierarchyEntity, PriceTableHierarchyDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;
        private string standardCategoryCode;

        public PriceTableUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
            this.standardCategoryCode = standardCategoryCode;
        }

        protected override string RelativeDatabasePath => DBFilePath.GetPriceTable(year, month, revision, ordererCategoryCode, standardCategoryCode);
        /// <summary>
        /// With no initializer, Mode holds default(UpdateMode), the member whose value is zero,
        /// rather than the UpdateInsert that the single-record updaters set.
        /// </summary>
        protected override UpdateMode Mode { get; }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<PriceTableConnection>();
            var dao = new PriceTableHierarchyDao(connection, transaction);

            // mapping
            var entities = await api.GetPriceTable(year, month, revision, ordererCategoryCode, standardCategoryCode);
            // AutoMapper builds the list from the single element map registered above, so no
            // separate list map is configured.
            var mapped = mapper.Map<IList<PriceTableHierarchyDBEntity>>(entities.PriceTableHierarchies);
            // insert
            await dao.Insert(mapped, cancellationToken);
        }
    }
}
