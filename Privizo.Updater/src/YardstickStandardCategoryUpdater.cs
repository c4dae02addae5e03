/*
 * Fetches one yardstick standard-category record and upserts it into the file of its year, month, revision and orderer category; a null response leaves the file untouched.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.Yardsticks;
using Privizo.WebClient;
using System;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    /// <summary>
    /// Derives from UpdaterBase and overrides the target file, the mode and Update, which is handed
    /// the connection and transaction to write with.
    /// </summary>
    public class YardstickStandardCategoryUpdater : UpdaterBase
    {
        /// <summary>
        /// The path takes the orderer category code but not the standard category code, so every
        /// standard category under one orderer category of a revision shares one file.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetYardstickStandardCategory(year, month, revision, ordererCategoryCode);
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;
        private string standardCategoryCode;

        /// <summary>
        /// The five keys are stored unchecked; year, month, revision and orderer category pick the
        /// file, and all five go to the API call.
        /// </summary>
        public YardstickStandardCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
            this.standardCategoryCode = standardCategoryCode;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = this.Api<YardstickConnection>();
            var dao = new YardstickStandardCategoryDao(connection, transaction);
            var m = await api.GetYardstickStandardCategory(year, month, revision, ordererCategoryCode, standardCategoryCode);
            // When the API returns null, nothing is written and any row already in the file for
            // this category stays as it was.
            if (m != null)
            {
                dao.Upsert(mapper.Map<YardstickStandardCategoryDBEntity>(m));
            }
        }

        /// <summary>
        /// One static mapper is built once for the type and shared by every instance; it copies
        /// properties by matching names.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<YardstickStandardCategoryEntity, YardstickStandardCategoryDBEntity>();
        }).CreateMapper();
    }
}
