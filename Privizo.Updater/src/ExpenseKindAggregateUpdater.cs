/*
 * Downloads the expense kind aggregates for one year, month and revision, together with their PDF
 * matching regular expressions and detail links. It inserts the three collections into the
 * database file that DBFilePath builds from the same three values. One GetExpenseKindAggregate
 * request supplies all three collections. Each is mapped to database entities by a shared static
 * mapper and inserted on the given connection and transaction, one awaited step after another.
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
    public class ExpenseKindAggregateUpdater : UpdaterBase
    {
        protected override string RelativeDatabasePath => DBFilePath.GetExpenseKindAggregate(year, month, revision);
        /// <summary>
        /// Left at the default value of UpdateMode.
        /// </summary>
        protected override UpdateMode Mode { get; }

        private string year;
        private string month;
        private short revision;

        public ExpenseKindAggregateUpdater(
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
        /// Aggregates are inserted first, then the regular expressions, then the detail links. The
        /// token reaches only these inserts, not the download.
        /// </summary>
        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var result = await Api<WebClient.ExpenseKindAggregateConnection>().GetExpenseKindAggregate(
                year,
                month,
                revision);

            await new ExpenseKindAggregateDao(connection, transaction).Insert(
                mapper.Map<IList<ExpenseKindAggregateDBEntity>>(result.ExpenseKindAggregates),
                cancellationToken);

            await new ExpenseKindAggregatePDFMatchingRegularExpressionDao(connection, transaction).Insert(
                mapper.Map<IList<ExpenseKindAggregatePDFMatchingRegularExpressionDBEntity>>(result.ExpenseKindAggregatePDFMatchingRegularExpressions),
                cancellationToken);

            await new DetailToExpenseKindAggregateDao(connection, transaction).Insert(
                mapper.Map<IList<DetailToExpenseKindAggregateDBEntity>>(result.DetailToExpenseKindAggregates),
                cancellationToken);
        }

        /// <summary>
        /// Three registrations, one per collection. A new collection needs its own line here before
        /// it can be mapped.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.ExpenseKindAggregates.ExpenseKindAggregateEntity, ExpenseKindAggregateDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKindAggregates.ExpenseKindAggregatePDFMatchingRegularExpressionEntity, ExpenseKindAggregatePDFMatchingRegularExpressionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKindAggregates.DetailToExpenseKindAggregateEntity, DetailToExpenseKindAggregateDBEntity>();
        }).CreateMapper();
    }
}
