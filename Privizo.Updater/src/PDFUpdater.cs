/*
 * Fetches the PDF parser settings for one orderer code and upserts them into the single PDF
 * database file. All parsers are written first, then the orderer-to-parser links. Each item is one
 * Upsert on a DAO bound to the caller's connection and transaction.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.PDF;
using Privizo.WebClient;
using System;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class PDFUpdater : UpdaterBase
    {
        protected override string RelativeDatabasePath => DBFilePath.GetPDF();
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        private readonly string ordererCode;

        public PDFUpdater(UpdaterConfiguration config, string ordererCode) : base(config)
        {
            this.ordererCode = ordererCode;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = this.Api<PDFConnection>();

            // The orderer code selects what the server returns but is not part of the file path,
            // so results for every orderer code are upserted into the same file.
            var result = await api.GetPDF(ordererCode);

            var parserDao = new PDFParserDao(connection, transaction);
            foreach (var m in result.PDFParsers)
            {
                parserDao.Upsert(mapper.Map<PDFParserDBEntity>(m));
            }

            var ordererToParserDao = new OrdererToPDFParserDao(connection, transaction);
            // Links are written only after every parser row has been upserted. Neither loop awaits
            // its upserts or checks the cancellation token, so a throw in either loop leaves the
            // earlier rows in the transaction.
            foreach (var m in result.OrdererToPDFParsers)
            {
                ordererToParserDao.Upsert(mapper.Map<OrdererToPDFParserDBEntity>(m));
            }
        }



        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            ///
            /// return Privizo.WebAPI.Entities.PDF.PDFResultEntity
            ///
            cfg.CreateMap<PDFParserEntity,   PDFParserDBEntity>();
            cfg.CreateMap<OrdererToPDFParserEntity,    OrdererToPDFParserDBEntity>();
        }).CreateMapper();
    }
}
