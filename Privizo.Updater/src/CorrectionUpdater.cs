/*
 * Downloads the correction data for one year, month and revision and writes its seven tables into
 * the database file that DBFilePath builds from those three values. Update makes one GetCorrection
 * request. It then maps each collection of the result to database entities with a shared static
 * mapper and inserts it through a DAO on the given connection and transaction. The inserts are
 * awaited one at a time in the order written.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class CorrectionUpdater : UpdaterBase
    {
        protected override string RelativeDatabasePath => DBFilePath.GetCorrection(year, month, revision);
        /// <summary>
        /// Has no initializer, so Mode stays at the default value of UpdateMode, as in the other
        /// per-period updaters.
        /// </summary>
        protected override UpdateMode Mode { get; }

        /// <summary>
        /// Period parameters set only in the constructor. They feed both the request and the path,
        /// so the data and the file always match.
        /// </summary>
        private string year;
        private string month;
        private short revision;

        public CorrectionUpdater(
            UpdaterConfiguration config,
            string year,
            string month,
            short revision
            ) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        /// <summary>
        /// The token reaches only the inserts, and the download finishes before any row is written.
        /// </summary>
        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var result = await Api<WebClient.CorrectionConnection>().GetCorrection(
                year,
                month,
                revision);

            // Corrections go first, followed by round settings, constant, input, selection and
            // table selection values, and finally the detail links. Add new tables as further
            // awaited steps so that writes on the shared connection never overlap.
            await new CorrectionDao(connection, transaction).Insert(
                mapper.Map<IList<CorrectionDBEntity>>(result.Corrections),
                cancellationToken);

            await new CorrectionRoundSettingDao(connection, transaction).Insert(
                mapper.Map<IList<CorrectionRoundSettingDBEntity>>(result.CorrectionRoundSettings),
                cancellationToken);

            await new CorrectionConstantValueDao(connection, transaction).Insert(
                mapper.Map<IList<CorrectionConstantValueDBEntity>>(result.CorrectionConstantValues),
                cancellationToken);

            await new CorrectionInputValueDao(connection, transaction).Insert(
                mapper.Map<IList<CorrectionInputValueDBEntity>>(result.CorrectionInputValues),
                cancellationToken);

            await new CorrectionSelectionValueDao(connection, transaction).Insert(
                mapper.Map<IList<CorrectionSelectionValueDBEntity>>(result.CorrectionSelectionValues),
                cancellationToken);

            await new CorrectionTableSelectionValueDao(connection, transaction).Insert(
                mapper.Map<IList<CorrectionTableSelectionValueDBEntity>>(result.CorrectionTableSelectionValues),
                cancellationToken);

            await new DetailToCorrectionDao(connection, transaction).Insert(
                mapper.Map<IList<DetailToCorrectionDBEntity>>(result.DetailsToCorrections),
                cancellationToken);
        }

        /// <summary>
        /// Built once per type and shared. Each CreateMap pairs a web entity with its database
        /// entity by matching property names, and a collection whose element types are not listed
        /// here fails when it is mapped.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.Corrections.CorrectionEntity, CorrectionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.Corrections.CorrectionRoundSettingEntity, CorrectionRoundSettingDBEntity>();
            cfg.CreateMap<WebAPI.Entities.Corrections.CorrectionConstantValueEntity, CorrectionConstantValueDBEntity>();
            cfg.CreateMap<WebAPI.Entities.Corrections.CorrectionInputValueEntity, CorrectionInputValueDBEntity>();
            cfg.CreateMap<WebAPI.Entities.Corrections.CorrectionSelectionValueEntity, CorrectionSelectionValueDBEntity>();
            cfg.CreateMap<WebAPI.Entities.Corrections.CorrectionTableSelectionValueEntity, CorrectionTableSelectionValueDBEntity>();
            cfg.CreateMap<WebAPI.Entities.Corrections.DetailToCorrectionEntity, DetailToCorrectionDBEntity>();
        }).CreateMapper();
    }
}
