/*
 * Represents a construction package detail row priced by an estimate-area unit price. It is built
 * from a constitution rate item and later filled with a chosen estimate area. The first
 * constructor picks the stack type from the item's reference type, normalizes the constitution
 * rate, and loads expense aggregates for the detail type. SetEstimateArea then replaces those
 * aggregates with a set whose selections mirror the estimate area. The copy constructor flattens
 * both areas into plain unit price strings, and both Resolve methods wrap such a copy in a regular
 * or special stack entity.
 */
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Inheritences;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.ConstructionPackageItems;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails
{
    public class ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity
        : ConstructionPackageDetailPriceTableSelectionEntity, Core.Interfaces.Stack.IConstructionPackageDetailEstimateAreaUnitPriceStack
    {
        /// <summary>
        /// 構成比
        /// </summary>
        public RateElement ConstitutionRate { get; } = new RateElement(string.Empty);

        /// <summary>
        /// Set only by the copy constructor, which gives this and StandardAreaUnitPrice the same
        /// value taken from the standard area's standard unit price.
        /// </summary>
        public UnitPriceElement SourceStandardAreaUnitPrice { get; } = new UnitPriceElement(string.Empty);

        public UnitPriceElement StandardAreaUnitPrice { get; } = new UnitPriceElement(string.Empty);

        /// <summary>
        /// Set only by the copy constructor from the estimate area's SourceUnitPrice, while
        /// EstimateAreaUnitPrice takes its current UnitPrice.
        /// </summary>
        public UnitPriceElement SourceEstimateAreaUnitPrice { get; } = new UnitPriceElement(string.Empty);

        public UnitPriceElement EstimateAreaUnitPrice { get; } = new UnitPriceElement(string.Empty);

        /// <summary>
        /// 構成比マスタのスタック費目集計群
        /// </summary>
        public IEnumerable<StackExpenseKindAggregateItemEntity> StackExpenseKindAggregates { get; set; }

        /// <summary>
        /// 構成比マスタの経費費目集計群
        /// </summary>
        public IEnumerable<ExpenseKindAggregateEntity> ExpenseKindAggregates { get; set; } = Enumerable.Empty<ExpenseKindAggregateEntity>();

        /// <summary>
        /// 参考価格表の標準区画
        /// </summary>
        public ConstructionPackageStandardAreaPriceTableSelectionDetailEntity StandardArea { get; set; }

        /// <summary>
        /// 参考価格表の見積区画
        /// </summary>
        public PriceTableSelectionEntity EstimateArea { get; private set; }

        /// <summary>
        /// 資材有償支給対象か
        /// </summary>
        public bool IsSuppliedGoodsTarget
        {
            get
            {
                // When the collection is null, the null-conditional gives null and the next line
                // turns it into false; otherwise the result is true only if a supplied-goods
                // aggregate is selected.
                var result = ExpenseKindAggregates?.Any(x => x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.SuppliedGoods && x.IsSelected.Value);
                return result ?? false;
            }
        }

        /// <summary>
        /// 機械損料無償貸与対象か
        /// </summary>
        public bool IsFreeLoanMachineTarget
        {
            get
            {
                // Follows the same rule as IsSuppliedGoodsTarget, for the free-loan machine kind.
                var result = ExpenseKindAggregates?.Any(x => x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.FreeLoanMachine && x.IsSelected.Value);
                return result ?? false;
            }
        }

        /// <summary>
        /// 機械損料無償貸与表示計算式
        /// </summary>
        public FormulaElement FreeLoanMachineDisplayFormula { get; } = new FormulaElement(string.Empty);

        /// <summary>
        /// 構成比項目
        /// </summary>
        public ConstructionPackageContitutionRateItemEntity ContitutionRateItem { get; }

        /// <summary>
        /// Taken from the estimate area in SetEstimateArea, and cleared when that area is null.
        /// </summary>
        public DisplayCodeElement DisplayCode { get; } = new DisplayCodeElement(string.Empty);

        /// <summary>
        /// The item's ConstitutionItemKey is passed to the base constructor as the detail type, so
        /// the lookups by ConstructionPackageDetailType.Value and by ConstitutionItemKey use the
        /// same key.
        /// </summary>
        public ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager
            , ConstructionPackageContitutionRateItemEntity contitutionRateItem)
            : base(priceTableSelectionManager, contitutionRateItem.ConstitutionItemKey)
        {
            ContitutionRateItem = contitutionRateItem ?? throw new ArgumentNullException();

            // Special reference types map to the special detail stack type, and Unknown stays
            // Unknown. Every other type falls through to the regular detail stack type. Both
            // Resolve methods branch on this choice.
            switch (contitutionRateItem.ReferenceType) {
                case UnitPriceTableReferenceType.SpecialBasicUnitPrice:
                case UnitPriceTableReferenceType.SpecialYardstick:
                case UnitPriceTableReferenceType.SpecialMachineOperation:
                case UnitPriceTableReferenceType.SpecialConstructionPackage:
                    stackType = new StackTypeElement(Privizo.Types.StackType.SpecialConstructionPackageDetails);
                    break;

                case UnitPriceTableReferenceType.Unknown:
                    stackType = new StackTypeElement(Privizo.Types.StackType.Unknown);
                    break;

                default:
                    stackType = new StackTypeElement(Privizo.Types.StackType.ConstructionPackageDetails);
                    break;
            }
            
            // Parsing with the current culture and printing the decimal back normalizes the text,
            // so " 12.5 " becomes "12.5". Null, empty or non-numeric text gives "0".
            ConstitutionRate.Value = decimal.TryParse(ContitutionRateItem.MachineLaborMaterialConstitutionRate, out var val) ? val.ToString() : "0";

            ExpenseKindAggregates = priceTableSelectionManager.StackManager.GetExpenseKindAggregates(ConstructionPackageDetailType.Value);
            StackExpenseKindAggregates = Enumerable.Empty<StackExpenseKindAggregateItemEntity>();
        }

        /// <summary>
        /// Builds a flat snapshot for output. The rate item and display formula carry over, and the
        /// areas are reduced to unit price strings, so StandardArea and EstimateArea stay null on
        /// the copy.
        /// </summary>
        public ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity(ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity source, RegistrationInheritence inheritItem)
            : base(source, inheritItem)
        {
            ContitutionRateItem = source.ContitutionRateItem;

            ConstitutionRate.Value = decimal.TryParse(ContitutionRateItem?.MachineLaborMaterialConstitutionRate, out var constitutionRate) ? constitutionRate.ToString() : "0";

            if (source.StandardArea != null) {
                SourceStandardAreaUnitPrice.Value = source.StandardArea.StandardUnitPrice.Value;
                StandardAreaUnitPrice.Value = source.StandardArea.StandardUnitPrice.Value;
            }
            else {
                SourceStandardAreaUnitPrice.Value = string.Empty;
                StandardAreaUnitPrice.Value = string.Empty;
            }

            if (source.EstimateArea != null) {
                SourceEstimateAreaUnitPrice.Value = source.EstimateArea.SourceUnitPrice.Value;
                EstimateAreaUnitPrice.Value = source.EstimateArea.UnitPrice.Value;
            }
            else {
                SourceEstimateAreaUnitPrice.Value = string.Empty;
                EstimateAreaUnitPrice.Value = string.Empty;
            }

            ExpenseKindAggregates = source.ExpenseKindAggregates.Clone();
            // A null StackExpenseKindAggregates on the source becomes an empty sequence here
            // rather than null.
            StackExpenseKindAggregates = source.StackExpenseKindAggregates?.Clone() ?? Enumerable.Empty<StackExpenseKindAggregateItemEntity>();

            FreeLoanMachineDisplayFormula.Value = source.FreeLoanMachineDisplayFormula.Value;
        }

        /// <summary>
        /// 参考価格表の見積区画をセットします
        /// </summary>
        /// <param name="estimateArea"></param>
        public void SetEstimateArea(PriceTableSelectionEntity estimateArea)
        {
            // The estimate area is read here, and its notation code is overwritten below. From
            // this call on, Dispose of this entity also disposes it.
            EstimateArea = estimateArea;
            if (EstimateArea != null) {
                DisplayCode.Value = EstimateArea.DisplayCode.Value;

                // Writes into the estimate area itself, replacing its notation code with the
                // constitution item's code, or with an empty string when there is no item.
                EstimateArea.NotationCode.Value = ContitutionRateItem?.ConstitutionNotationCode ?? string.Empty;

                // Starts from a fresh aggregate set for the item key and marks as selected each
                // aggregate whose code matches a selected one in the estimate area; the others
                // keep their fresh selection. For example, if the estimate area selects supplied
                // goods, IsSuppliedGoodsTarget becomes true after this call.
                var stackExpenseAggregates = PriceTableSelectionManager.StackManager.GetExpenseKindAggregates(ContitutionRateItem.ConstitutionItemKey);
                foreach (var inheritExpenseKindAggregate in EstimateArea.ExpenseKindAggregates.Where(x => x.IsSelected.Value)) {
                    var matchedAggregate = stackExpenseAggregates.FirstOrDefault(x => x.ExpenseKindAggregateCode.Value == inheritExpenseKindAggregate.ExpenseKindAggregateCode.Value);
                    if (matchedAggregate != null) {
                        matchedAggregate.IsSelected.Value = true;
                    }
                }
                ExpenseKindAggregates = stackExpenseAggregates;
            }
            else {
                // With no estimate area, only the display code is cleared; aggregates set by an
                // earlier call are kept.
                DisplayCode.Value = string.Empty;
            }
        }

        /// <summary>
        /// Builds a snapshot copy with the inherit item and wraps it in a regular stack entity; for
        /// the special detail stack type, that entity is wrapped again in the special one. The
        /// casts give both branches one type.
        /// </summary>
        public override Core.Interfaces.Stack.IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem)
        {
            Core.Interfaces.Stack.IConstructionPackageDetailEstimateAreaUnitPriceStack stack = new ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity(this, inheritItem);
            return stack.StackType.Value == Privizo.Types.StackType.SpecialConstructionPackageDetails
                ? new SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity(new ConstructionPackageDetailEstimateAreaUnitPriceStackEntity(stack))
                as Core.Interfaces.Stack.IConstructionPackageDetailEstimateAreaUnitPriceStack
                : new ConstructionPackageDetailEstimateAreaUnitPriceStackEntity(stack)
                as Core.Interfaces.Stack.IConstructionPackageDetailEstimateAreaUnitPriceStack;
        }

        /// <summary>
        /// Uses the same wrapping as ResolveAsDocument, but returns a base stack entity.
        /// </summary>
        public override BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem)
        {
            Core.Interfaces.Stack.IConstructionPackageDetailEstimateAreaUnitPriceStack stack = new ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity(this, inheritItem);
            return stack.StackType.Value == Privizo.Types.StackType.SpecialConstructionPackageDetails
                ? new SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity(new ConstructionPackageDetailEstimateAreaUnitPriceStackEntity(stack))
                : new ConstructionPackageDetailEstimateAreaUnitPriceStackEntity(stack) as BaseStackEntity;
        }

        protected override void Dispose(bool disposing)
        {
            // The owned estimate area is released only on explicit disposal, before the base class
            // disposes its own state.
            if (disposing) {
                EstimateArea?.Dispose();
            }
            
            base.Dispose(disposing);
        }
    }
}
