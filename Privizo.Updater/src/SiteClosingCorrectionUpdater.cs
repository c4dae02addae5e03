/*
 * Downloads all site closing correction data for one period and orderer category, and inserts six
 * related lists into the SQLite file for that period and category. One API call returns a
 * container holding the accomplishments, kinds, rates, basic unit price corrections, expense
 * corrections and the corrections themselves. A single DAO writes all six through separate insert
 * methods, each awaited before the next starts. Each list is mapped just before it is inserted, so
 * a mapping failure on a later list stops the run after earlier inserts have already been issued
 * on the transaction.
 */
using AutoMapper;
using Privizo.WebClient;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.SiteClosingCorrections;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class SiteClosingCorrectionUpdater : UpdaterBase
    {
        /// <summary>
        /// Six element maps, one for each list in the response; adding a list to the response needs
        /// both a map here and an insert call below.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<SiteClosingCorrectionEntity, SiteClosingCorrectionDBEntity>();
            cfg.CreateMap<SiteClosingCorrectionAccomplishEntity, SiteClosingCorrectionAccomplishDBEntity>();
            cfg.CreateMap<SiteClosingCorrectionKindEntity, SiteClosingCorrectionKindDBEntity>();
            cfg.CreateMap<SiteClosingCorrectionRateEntity, SiteClosingCorrectionRateDBEntity>();
            cfg.CreateMap<SiteClosingBasicUnitPriceCorrectionEntity, SiteClosingBasicUnitPriceCorrectionDBEntity>();
            cfg.CreateMap<SiteClosingExpenseCorrectionEntity, SiteClosingExpenseCorrectionDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;

        public SiteClosingCorrectionUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
        }

        protected override string RelativeDatabasePath => DBFilePath.GetSiteClosingCorrection(year, month, revision, ordererCategoryCode);
        /// <summary>
        /// No initializer, so the mode is default(UpdateMode), the zero-valued member, unlike the
        /// UpdateInsert updaters.
        /// </summary>
        protected override UpdateMode Mode { get; }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<SiteClosingCorrectionConnection>();
            var dao = new SiteClosingCorrectionDao(connection, transaction);

            // mapping
            var result = await api.GetSiteClosingCorrection(year, month, revision, ordererCategoryCode);
            // insert
            await dao.InsertSiteClosingCorrectionAccomplish(mapper.Map<IList<SiteClosingCorrectionAccomplishDBEntity>>(result.SiteClosingCorrectionAccomplishes), cancellationToken);
            // Inserts run strictly in sequence on the one connection: accomplishments, kinds,
            // rates, basic unit price corrections and expense corrections, with the main
            // corrections list last, even though its map is registered first.
            await dao.InsertSiteClosingCorrectionKind(mapper.Map<IList<SiteClosingCorrectionKindDBEntity>>(result.SiteClosingCorrectionKinds), cancellationToken);
            await dao.InsertSiteClosingCorrectionRate(mapper.Map<IList<SiteClosingCorrectionRateDBEntity>>(result.SiteClosingCorrectionRates), cancellationToken);
            await dao.InsertSiteClosingBasicUnitPriceCorrection(mapper.Map<IList<SiteClosingBasicUnitPriceCorrectionDBEntity>>(result.SiteClosingBasicUnitPriceCorrections), cancellationToken);
            await dao.InsertSiteClosingExpenseCorrection(mapper.Map<IList<SiteClosingExpenseCorrectionDBEntity>>(result.SiteClosingExpenseCorrections), cancellationToken);
            // The main correction rows are written only after the five supporting lists.
            await dao.InsertSiteClosingCorrection(mapper.Map<IList<SiteClosingCorrectionDBEntity>>(result.SiteClosingCorrections), cancellationToken);
        }
    }
}
