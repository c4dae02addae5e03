/*
 * Downloads the correction code list and the correction target basic unit price types and inserts
 * both into one database file whose path takes no year, month or revision. Mode is RemakeFile.
 * Update gets both collections through one correction API client and writes the codes first, then
 * the types, each on the shared connection and transaction.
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
    public class CorrectionCodeUpdater : UpdaterBase
    {
        protected override string RelativeDatabasePath => DBFilePath.GetCorrectionCode();
        protected override UpdateMode Mode { get; } = UpdateMode.RemakeFile;

        public CorrectionCodeUpdater(UpdaterConfiguration config) : base(config) {}

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<WebClient.CorrectionConnection>();

            {
                // Each step sits in its own block so that both can use the name dao without a
                // clash. The codes are fully inserted before the types are requested.
                var dao = new CorrectionCodeDao(connection, transaction);
                var codes = await api.GetCorrectionCodes();
                await dao.Insert(mapper.Map<IList<CorrectionCodeDBEntity>>(codes), cancellationToken);
            }

            {
                var dao = new CorrectionTargetBasicUnitPriceTypeDao(connection, transaction);
                var types = await api.GetCorrectionTargetBasicUnitPriceTypes();
                await dao.Insert(mapper.Map<IList<CorrectionTargetBasicUnitPriceTypeDBEntity>>(types), cancellationToken);
            }
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.Corrections.CorrectionCodeEntity, CorrectionCodeDBEntity>();
            cfg.CreateMap<WebAPI.Entities.Corrections.CorrectionTargetBasicUnitPriceTypeEntity, CorrectionTargetBasicUnitPriceTypeDBEntity>();
        }).CreateMapper();
    }
}
