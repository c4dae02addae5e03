/*
 * Fetches one yardstick orderer-category record and upserts it into the file of its year, month and revision; a null response leaves the file untouched.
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
    /// Derives from UpdaterBase and overrides only the target file, the mode and Update, which is
    /// handed the connection and transaction to write with.
    /// </summary>
    public class YardstickOrdererCategoryUpdater : UpdaterBase
    {
        /// <summary>
        /// The file is chosen by year, month and revision only; the orderer category code selects
        /// the record, not the file, so every orderer category of one revision goes into the same
        /// file.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetYardstickOrdererCategory(year, month, revision);
        /// <summary>
        /// UpdateInsert goes with the Upsert in Update, which writes the row whether or not it is
        /// already there.
        /// </summary>
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;

        public YardstickOrdererCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = this.Api<YardstickConnection>();
            var dao = new YardstickOrdererCategoryDao(connection, transaction);
            var m = await api.GetYardstickOrdererCategory(year, month, revision, ordererCategoryCode);
            // When the API returns null, nothing is written and any row already in the file for
            // this code stays as it was.
            if (m != null)
            {
                dao.Upsert(mapper.Map<YardstickOrdererCategoryDBEntity>(m));
            }
        }

        /// <summary>
        /// One static mapper is built once for the type and shared by every instance; it copies
        /// properties by matching names.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<YardstickOrdererCategoryEntity, YardstickOrdererCategoryDBEntity>();
        }).CreateMapper();
    }
}
