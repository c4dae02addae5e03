/*
 * Downloads the full expense-item data for one category of a year, month and revision and
 * bulk-inserts it into a database file chosen by all four values. Update makes a single web call
 * that returns twelve collections, from the item hierarchy through the application conditions to
 * the links to aggregate tables. It then handles each collection in its own block, in a fixed
 * order. Each block maps one collection with the static mapper and awaits its DAO's Insert, all on
 * the connection and transaction Update was given. A failure in any block therefore leaves the
 * blocks after it unrun.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBFiles;
using Privizo.WebClient;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    /// <summary>
    /// 諸経費項目リビジョン更新クラス
    /// </summary>
    public class ExpenseKindUpdater
        : UpdaterBase
    {
        protected override string RelativeDatabasePath
        {
            get => DBFilePath.GetExpenseKind(year, month, revision, categoryCode);
        }

        /// <summary>
        /// Left at the enum's default value rather than UpdateInsert, which the Years and Category
        /// updaters set.
        /// </summary>
        protected override UpdateMode Mode { get; }

        private string year;
        private string month;
        private short revision;
        private string categoryCode;

        /// <summary>
        /// 諸経費項目リビジョン更新クラスのコンストラクタ
        /// </summary>
        public ExpenseKindUpdater(UpdaterConfiguration config, string year, string month, short revision, string categoryCode)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.categoryCode = categoryCode;
        }

        protected async override Task Update(System.Data.SQLite.SQLiteConnection connection, System.Data.SQLite.SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<ExpenseKindConnection>();
            // The cancellation token is not passed to this request; it reaches only the DAO Insert
            // calls below.
            var result = await api.GetExpenseKind(year, month, revision, categoryCode);

            // 諸経費項目系統
            {
                // Every block creates a new DAO bound to the same connection and transaction, so
                // all twelve inserts go through the one transaction supplied by the caller.
                var dao = new ExpenseKindHierarchyDao(connection, transaction);
                // Mapping to an IList converts each element with the CreateMap registered for its
                // source type. A collection whose element type has no registration makes Map throw
                // before anything from that block is written.
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindHierarchyDBEntity>>(result.ExpenseKindHierarchies);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 諸経費項目
            {
                var dao = new ExpenseKindDao(connection, transaction);
                // The blocks run strictly one after another because each Insert is awaited.
                // Reordering them changes the order in which rows reach the file within the
                // transaction.
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindDBEntity>>(result.ExpenseKinds);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 諸経費備考
            {
                var dao = new ExpenseKindRemarksDao(connection, transaction);
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindRemarksDBEntity>>(result.ExpenseKindRemarks);

                // Remarks go in between the items and the conditions. As in every block, the whole
                // mapped list is handed to Insert in one call.
                await dao.Insert(dbEntities, cancellationToken);
            }

            // 諸経費項目適用条件
            {
                var dao = new ExpenseKindConditionDao(connection, transaction);
                // The condition rows are written before the three blocks that follow, which hold
                // their selection values, input values and disable conditions.
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindConditionDBEntity>>(result.ExpenseKindConditions);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 諸経費項目適用条件選択肢値
            {
                var dao = new ExpenseKindConditionSelectionValueDao(connection, transaction);
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindConditionSelectionValueDBEntity>>(result.ExpenseKindConditionSelectionValues);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 諸経費項目適用条件入力値
            {
                var dao = new ExpenseKindConditionInputValueDao(connection, transaction);
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindConditionInputValueDBEntity>>(result.ExpenseKindConditionInputValues);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 諸経費項目使用不可条件
            {
                var dao = new ExpenseKindConditionDisableConditionDao(connection, transaction);
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindConditionDisableConditionDBEntity>>(result.ExpenseKindConditionDisableConditions);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 諸経費項目構成表
            {
                var dao = new ExpenseKindConstitutionDao(connection, transaction);
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindConstitutionDBEntity>>(result.ExpenseKindConstitutions);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 諸経費項目適用工種
            {
                var dao = new ExpenseKindApplicationTypeDao(connection, transaction);
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindApplicationTypeDBEntity>>(result.ExpenseKindApplicationTypes);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 諸経費項目乱数係数
            {
                var dao = new ExpenseKindRandomCoefficientDao(connection, transaction);
                // The coefficients are copied as received; nothing in this class computes or
                // checks them.
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindRandomCoefficientDBEntity>>(result.ExpenseKindRandomCoefficients);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 諸経費項目限界価格端数計算
            {
                var dao = new ExpenseKindLimitPriceRoundFormulaDao(connection, transaction);
                // The rounding formulas are stored as delivered; this class does not evaluate
                // them.
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindLimitPriceRoundFormulaDBEntity>>(result.ExpenseKindLimitPriceRoundFormulas);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 諸経費項目 ⇔ 諸経費内訳集計表
            {
                var dao = new ExpenseKindToExpenseKindAggregateDao(connection, transaction);
                // The source property name is plural on both sides
                // (ExpenseKindsToExpenseKindAggregates), while the entity and DAO names use the
                // singular ExpenseKindToExpenseKindAggregate.
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindToExpenseKindAggregateDBEntity>>(result.ExpenseKindsToExpenseKindAggregates);

                await dao.Insert(dbEntities, cancellationToken);
            }
        }

        /// <summary>
        /// Built once per class and shared by all instances. It holds one element map per
        /// collection written in Update, so adding a collection needs both a map here and a block
        /// there.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindHierarchyEntity, SQLite.DBEntities.ExpenseKindHierarchyDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindEntity, SQLite.DBEntities.ExpenseKindDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindRemarksEntity, SQLite.DBEntities.ExpenseKindRemarksDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindConditionEntity, SQLite.DBEntities.ExpenseKindConditionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindConditionSelectionValueEntity, SQLite.DBEntities.ExpenseKindConditionSelectionValueDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindConditionInputValueEntity, SQLite.DBEntities.ExpenseKindConditionInputValueDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindConditionDisableConditionEntity, SQLite.DBEntities.ExpenseKindConditionDisableConditionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindConstitutionEntity, SQLite.DBEntities.ExpenseKindConstitutionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindApplicationTypeEntity, SQLite.DBEntities.ExpenseKindApplicationTypeDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindRandomCoefficientEntity, SQLite.DBEntities.ExpenseKindRandomCoefficientDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindLimitPriceRoundFormulaEntity, SQLite.DBEntities.ExpenseKindLimitPriceRoundFormulaDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindToExpenseKindAggregateEntity, SQLite.DBEntities.ExpenseKindToExpenseKindAggregateDBEntity>();
        }).CreateMapper();
    }
}
