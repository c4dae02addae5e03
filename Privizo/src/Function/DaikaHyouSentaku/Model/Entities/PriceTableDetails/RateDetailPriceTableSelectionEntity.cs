/*
 * Builds the rate-based line item used while choosing unit-price tables and turns it into a stack
 * entry. Resolving copies this item, fills the copy's locations from the manager's current
 * construction, and wraps the copy in a RateDetailStackEntity whose rate kind follows its basic
 * unit price type.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Model.Location.Utilities;
using Privizo.Model.SundryExpense;
using Privizo.Types;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails
{
    /// <summary>
    /// 基礎単価率計算のモデルクラス。
    /// </summary>
    public class RateDetailPriceTableSelectionEntity : SystemUnitPriceCalculateSelectionEntity
    {
        #region コンストラクタ

        public RateDetailPriceTableSelectionEntity(
            PriceTableSelectionManager priceTableSelectionManager,
            BasicUnitPriceData basicUnitPriceData,
            UnitPriceTableConstitutionEntity unitPriceTableConstitution,
            PriceTablePriceTableSelectionEntity parent,
            int constitutionAggregateSequence,
            bool isExistsUpperConstructionPackageDetail)
            : base(
                  priceTableSelectionManager,
                  basicUnitPriceData,
                  unitPriceTableConstitution,
                  parent,
                  constitutionAggregateSequence,
                  isExistsUpperConstructionPackageDetail)
        {
            // Only this constructor sets the stack kind; the copy constructor leaves it to the
            // base.
            this.stackType = new StackTypeElement(Privizo.Types.StackType.RateDetail);
        }

        public RateDetailPriceTableSelectionEntity(RateDetailPriceTableSelectionEntity source, RegistrationInheritence inheritItem)
            : base(source, inheritItem)
        {
        }

        public override IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem)
        {
            var entist = new RateDetailPriceTableSelectionEntity(this, inheritItem);
            // Throws when the manager or its construction is null, so resolving needs a current
            // construction.
            var construction = this.PriceTableSelectionManager?.Construction ?? throw new Exception();
            // Locations are assigned to the new copy, not to this entity.
            entist.Locations = LocationUtility.GetBasicUnitPriceLocation(construction, entist);
            return new RateDetailStackEntity(entist, SundryExpenseUtility.GetRateDetailType(entist.BasicUnitPriceType.Value));
        }

        public override BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem)
        {
            // Delegates to ResolveAsDocument, so both entry points build the same entry; a result
            // that is not a BaseStackEntity becomes null and throws.
            return this.ResolveAsDocument(inheritItem) as BaseStackEntity ?? throw new Exception();
        }
        #endregion
    }
}
