/*
 * Builds a selection entry for a sundry expense line under a parent price table entry, and turns
 * it into a SundryExpenseStackEntity. The constructor fixes the stack type, loads expense kind
 * aggregates, and maps the record's basic unit price type onto a rate, rate-round or round process
 * type. Resolving follows the same order as the memo entry: copy the entity, attach locations from
 * the construction book, then wrap the copy.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Util;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Model.Location.Utilities;
using Privizo.Types;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails
{
    /// <summary>約物選択画面エンティティ。</summary>
    public class SundryExpensePriceTableSelectionEntity : SystemUnitPriceCalculateSelectionEntity, ISundryExpenseStack
    {
        #region Public プロパティ

        /// <summary>経費処理タイプエレメント。</summary>
        public SundryExpenseProcessTypeElement SundryExpenseProcessType { get; } = new SundryExpenseProcessTypeElement(Privizo.Types.SundryExpenseProcessType.Rate);

        #endregion

        #region コンストラクタ

        /// <summary>コンストラクタ。</summary>
        /// <param name="priceTableSelectionManager">単価表選択画面エンティティ。</param>
        /// <param name="basicUnitPriceData">一般管理・経費単価表データ。</param>
        /// <param name="unitPriceTableConstitution">単価表構成エンティティ。</param>
        /// <param name="parent">親要素。</param>
        /// <param name="sundryExpenseNumber">約物番号。</param>
        /// <param name="isExistsUpperConstructionPackageDetail">経費工種詳細における、上位工事パッケージ詳細が登録されているか。</param>
        public SundryExpensePriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, BasicUnitPriceData basicUnitPriceData, UnitPriceTableConstitutionEntity unitPriceTableConstitution, PriceTablePriceTableSelectionEntity parent, int sundryExpenseNumber,bool isExistsUpperConstructionPackageDetail)
            : base(priceTableSelectionManager, basicUnitPriceData, unitPriceTableConstitution, parent, sundryExpenseNumber,isExistsUpperConstructionPackageDetail)
        {
            // The stack type is always SundryExpense, no matter what the base constructor set.
            this.stackType = new StackTypeElement(Privizo.Types.StackType.SundryExpense);
            // The aggregates come only from this record's AggregateDBEntities and the
            // upper-package-detail flag.
            this.ExpenseKindAggregates = this.PriceTableSelectionManager.StackManager.GetExpenseKindAggregates(basicUnitPriceData.AggregateDBEntities, isExistsUpperConstructionPackageDetail);
            // The initial Rate value is always replaced here. SundryExpenseRate maps to Rate,
            // SundryExpenseRateRound to RateRound and SundryExpenseRound to Round. Any other type
            // throws NotSupportedException, so only sundry-expense records can build this entity.
            this.SundryExpenseProcessType.Value = BasicUnitPriceAggregateUtility.GetBasicUnitPriceType(
                basicUnitPriceData.BasicUnitPriceDBEntity.BasicUnitPriceAggregateCategoryCode,
                basicUnitPriceData.BasicUnitPriceDBEntity.BasicUnitPriceType,
                priceTableSelectionManager.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData) switch
                {
                    Privizo.Types.BasicUnitPriceType.SundryExpenseRate => Privizo.Types.SundryExpenseProcessType.Rate,
                    Privizo.Types.BasicUnitPriceType.SundryExpenseRateRound => Privizo.Types.SundryExpenseProcessType.RateRound,
                    Privizo.Types.BasicUnitPriceType.SundryExpenseRound => Privizo.Types.SundryExpenseProcessType.Round,
                    _ => throw new NotSupportedException(),
                };
        }

        /// <summary>コンストラクタ。継承先作成用。</summary>
        /// <param name="source">継承元エンティティ。</param>
        /// <param name="inheritItem">継承登録継承情報。</param>
        public SundryExpensePriceTableSelectionEntity(SundryExpensePriceTableSelectionEntity source, RegistrationInheritence inheritItem)
            : base(source, inheritItem)
        {
            // Only the process type is copied here; everything else goes through the base copy
            // constructor.
            this.SundryExpenseProcessType.Value = source.SundryExpenseProcessType.Value;
        }

        #endregion

        #region 参照解消処理

        /// <summary>ドキュメント化。</summary>
        /// <param name="inheritItem">登録継承情報。</param>
        /// <returns>ドキュメント化されたクラス。</returns>
        public override IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem)
        {
            // Locations are attached to a fresh copy, so this entity itself is never changed by
            // resolving.
            var source = new SundryExpensePriceTableSelectionEntity(this, inheritItem);
            // If the manager or its construction is missing, a plain Exception is thrown.
            var constructionBook = this.PriceTableSelectionManager?.Construction ?? throw new Exception();
            source.Locations = LocationUtility.GetBasicUnitPriceLocation(constructionBook, source);

            return new SundryExpenseStackEntity(source);
        }

        /// <summary>登録用エンティティ化。</summary>
        /// <param name="inheritItem">登録継承情報。</param>
        /// <returns>登録用エンティティ化されたクラス。</returns>
        public override BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem)
        {
            // Registration reuses the document result and throws a plain Exception when that
            // result is not a BaseStackEntity.
            return this.ResolveAsDocument(inheritItem) as BaseStackEntity ?? throw new Exception();
        }

        #endregion
    }
}
