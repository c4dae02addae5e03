/*
 * Fetches the yardstick years record for a year, month and revision and upserts it into the yardstick years file.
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
    public class YardstickYearsUpdater : UpdaterBase
    {
        /// <summary>
        /// The path takes no keys, so every year, month and revision shares one years file; the
        /// three fields select the record and not the file.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetYardstickYears();
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        private string year;
        private string month;
        private short revision;

        /// <summary>
        /// The three keys are stored unchecked and are passed unchanged to the API call.
        /// </summary>
        public YardstickYearsUpdater(UpdaterConfiguration config, string year, string month, short revision) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = this.Api<YardstickConnection>();
            var dao = new YardstickYearsDao(connection, transaction);

            var m = await api.GetYardstickYears(year, month, revision);
            // The fetched record is mapped and upserted, so it is written whether or not a row for
            // it already exists in the file, consistent with the UpdateInsert mode.
            dao.Upsert(mapper.Map<YardstickYearsDBEntity>(m));
        }

        /// <summary>
        /// One static mapper is built once for the type and shared by every instance; it copies
        /// properties by matching names.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<YardstickYearsEntity, YardstickYearsDBEntity>();
        }).CreateMapper();
    }
}
