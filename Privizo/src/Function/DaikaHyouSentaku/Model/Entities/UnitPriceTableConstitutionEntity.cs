/*
 * Turns one line item of a unit price table, read from any of five database sources, into a single
 * immutable shape, so later calculation code can treat yardstick, machine-operation, construction
 * package and original tables the same way. Each constructor rejects a null main row, copies the
 * columns its source has, and fills every column it lacks with empty strings or a None input type
 * rather than null. All members are get-only and are set once by the constructor, so an instance
 * does not change after it is built. The rules for the quantity rounding kind and the free-loan
 * machine data differ by source and are described at each constructor.
 */
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.ConstructionPackageItems;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.SQLite.DBEntities;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities {
    /// <summary>
    /// 単価表の構成情報です。
    /// </summary>
    public class UnitPriceTableConstitutionEntity {
        /// <summary>
        /// Code of the table this line belongs to. Depending on the constructor, it is the
        /// yardstick code, the machine-operation code, the construction package code or the
        /// original table's PriceTableCode.
        /// </summary>
        public string PriceTableCode { get; }

        /// <summary>
        /// Row sequence of the line. The two composite constructors narrow a wider value to short
        /// with an explicit cast, and the original composite constructor takes it from DisplayOrder
        /// rather than from a sequence column.
        /// </summary>
        public short ConstitutionSequence { get; }

        public string ConstitutionName { get; }

        public string ConstitutionStandardName { get; }

        public string Unit { get; }

        /// <summary>
        /// Quantity text as stored, kept as a string. Both composite constructors leave it empty,
        /// because their quantity input type is None.
        /// </summary>
        public string Quantity { get; }

        public string Summary { get; }

        /// <summary>
        /// Kind of reference this line makes. Four constructors convert a stored value with ToEnum
        /// and pass None as the fallback argument; the construction package constructor copies a
        /// value that is already typed.
        /// </summary>
        public UnitPriceTableReferenceType ReferenceType { get; }

        public string ReferenceCodeFormula { get; }

        public string ConstitutionNameFormula { get; }

        public string ConstitutionStandardNameFormula { get; }

        public string UnitFormula { get; }

        /// <summary>
        /// Only the yardstick and machine-operation constructors fill this and the name, standard
        /// name and unit formulas; the other constructors set them all to empty.
        /// </summary>
        public string HiddenFormula { get; }

        /// <summary>
        /// Used as the display order for every source; the original composite constructor also uses
        /// it for ConstitutionSequence.
        /// </summary>
        public long DisplayOrder { get; }

        /// <summary>
        /// Quantity, unit price, price and rate are each described by three members: an input type,
        /// a formula and a rounding formula. A constructor with no data for one of these columns
        /// sets its input type to None and both of its formulas to empty.
        /// </summary>
        public PriceTableInputType QuantityInputType { get; }

        public string QuantityFormula { get; }

        public string QuantityRoundFormula { get; }

        /// <summary>
        /// Rounding kind for quantity. It is always Other for yardstick and composite lines, and
        /// also Other for any line whose reference type passes IsPriceTable().
        /// </summary>
        public QuantityRoundSettingKindType QuantityRoundSettingKind { get; }

        public PriceTableInputType UnitPriceInputType { get; }

        public string UnitPriceFormula { get; }

        public string UnitPriceRoundFormula { get; }

        public PriceTableInputType PriceInputType { get; }

        public string PriceFormula { get; }

        public string PriceRoundFormula { get; }

        public PriceTableInputType RateInputType { get; }

        public string RateFormula { get; }

        public string RateRoundFormula { get; }

        /// <summary>
        /// The five FreeLoanMachine members are filled only from the free-loan machine rows of
        /// yardstick and machine-operation tables. Every other case gets empty strings and a None
        /// input type.
        /// </summary>
        public string FreeLoanMachineExpenseKindAggregateCode { get; }

        public string FreeLoanMachineSelectionFormula { get; }

        public PriceTableInputType FreeLoanMachineInputType { get; }

        public string FreeLoanMachineFormula { get; }

        public string FreeLoanMachineRoundFormula { get; }

        /// <summary>
        /// Never null after construction: it is either an array built once from the source rows or
        /// an empty sequence.
        /// </summary>
        public IEnumerable<SuppliedGoodsSelectionEntity> SuppliedGoodsSelections { get; }

        /// <summary>
        /// 歩掛表_内訳のための使用用コンストラクタです。
        /// </summary>
        /// <param name="yardstick"></param>
        /// <param name="freeLoanMachine"></param>
        /// <param name="suppliedGoodsSelections"></param>
        public UnitPriceTableConstitutionEntity(
            YardstickUnitPriceTableConstitutionExtensionDBEntity yardstick,
            YardstickFreeLoanMachinePriceDBEntity freeLoanMachine,
            IEnumerable<YardstickSuppliedGoodsSelectionDBEntity> suppliedGoodsSelections
        ) {
            // Only the yardstick row is required. The free-loan machine row and the supplied goods
            // rows may be null.
            if (yardstick == null) {
                throw new ArgumentNullException();
            }

            this.PriceTableCode = yardstick.YardstickCode;
            this.ConstitutionSequence = yardstick.ConstitutionSequence;
            this.ConstitutionName = yardstick.ConstitutionName;
            this.ConstitutionStandardName = yardstick.ConstitutionStandardName;
            this.Unit = yardstick.Unit;
            this.Quantity = yardstick.Quantity;
            this.Summary = yardstick.Summary;
            this.ReferenceType = yardstick.ReferenceType.ToEnum(UnitPriceTableReferenceType.None);
            this.ReferenceCodeFormula = yardstick.ReferenceCodeFormula;
            this.ConstitutionNameFormula = yardstick.ConstitutionNameFormula;
            this.ConstitutionStandardNameFormula = yardstick.ConstitutionStandardNameFormula;
            this.UnitFormula = yardstick.UnitFormula;
            this.HiddenFormula = yardstick.HiddenFormula;
            this.DisplayOrder = yardstick.DisplayOrder;
            this.QuantityInputType = new PriceTableInputType(yardstick.QuantityInputType);
            this.QuantityFormula = yardstick.QuantityFormula;
            this.QuantityRoundFormula = yardstick.QuantityRoundFormula;
            // Yardstick lines never take a rounding kind from the database. Other is fixed here,
            // unlike in the machine-operation and original constructors.
            this.QuantityRoundSettingKind = QuantityRoundSettingKindType.Other;
            this.UnitPriceInputType = new PriceTableInputType(yardstick.UnitPriceInputType);
            this.UnitPriceFormula = yardstick.UnitPriceFormula;
            this.UnitPriceRoundFormula = yardstick.UnitPriceRoundFormula;
            this.PriceInputType = new PriceTableInputType(yardstick.PriceInputType);
            this.PriceFormula = yardstick.PriceFormula;
            this.PriceRoundFormula = yardstick.PriceRoundFormula;
            this.RateInputType = new PriceTableInputType(yardstick.RateInputType);
            this.RateFormula = yardstick.RateFormula;
            this.RateRoundFormula = yardstick.RateRoundFormula;
            // A missing free-loan machine row is an accepted case. The five fields fall back to
            // empty strings and a None input type, so readers need no null check to detect that
            // the row is absent.
            if (freeLoanMachine == null) {
                this.FreeLoanMachineExpenseKindAggregateCode = string.Empty;
                this.FreeLoanMachineSelectionFormula = string.Empty;
                this.FreeLoanMachineInputType = new PriceTableInputType(PriceTableInputType.Types.None);
                this.FreeLoanMachineFormula = string.Empty;
                this.FreeLoanMachineRoundFormula = string.Empty;
            }
            else {
                this.FreeLoanMachineExpenseKindAggregateCode = freeLoanMachine.ExpenseKindAggregateCode;
                this.FreeLoanMachineSelectionFormula = freeLoanMachine.SelectionFormula;
                this.FreeLoanMachineInputType = new PriceTableInputType(freeLoanMachine.InputType);
                this.FreeLoanMachineFormula = freeLoanMachine.Formula;
                this.FreeLoanMachineRoundFormula = freeLoanMachine.RoundFormula;
            }
            // The rows are projected and materialized with ToArray, so each conversion runs once
            // here and not on every enumeration. A null source gives an empty sequence; for
            // example, null becomes zero items and three rows become a three-element array.
            this.SuppliedGoodsSelections = suppliedGoodsSelections?.Select(x => new SuppliedGoodsSelectionEntity(x)).ToArray() ?? Enumerable.Empty<SuppliedGoodsSelectionEntity>();
        }

        /// <summary>
        /// 機械運転単価表_内訳のための使用用コンストラクタです。
        /// </summary>
        /// <param name="machineOperation"></param>
        /// <param name="freeLoanMachine"></param>
        /// <param name="suppliedGoodsSelections"></param>
        public UnitPriceTableConstitutionEntity(
            MachineOperationUnitPriceTableConstitutionExtensionDBEntity machineOperation,
            MachineOperationFreeLoanMachinePriceDBEntity freeLoanMachine,
            IEnumerable<MachineOperationSuppliedGoodsSelectionDBEntity> suppliedGoodsSelections
        ) {
            // Uses the same layout and null handling as the yardstick constructor; the only
            // difference is how the quantity rounding kind is chosen.
            if (machineOperation == null) {
                throw new ArgumentNullException();
            }

            this.PriceTableCode = machineOperation.MachineOperationCode;
            this.ConstitutionSequence = machineOperation.ConstitutionSequence;
            this.ConstitutionName = machineOperation.ConstitutionName;
            this.ConstitutionStandardName = machineOperation.ConstitutionStandardName;
            this.Unit = machineOperation.Unit;
            this.Quantity = machineOperation.Quantity;
            this.Summary = machineOperation.Summary;
            this.ReferenceType = machineOperation.ReferenceType.ToEnum(UnitPriceTableReferenceType.None);
            this.ReferenceCodeFormula = machineOperation.ReferenceCodeFormula;
            this.ConstitutionNameFormula = machineOperation.ConstitutionNameFormula;
            this.ConstitutionStandardNameFormula = machineOperation.ConstitutionStandardNameFormula;
            this.UnitFormula = machineOperation.UnitFormula;
            this.HiddenFormula = machineOperation.HiddenFormula;
            this.DisplayOrder = machineOperation.DisplayOrder;
            this.QuantityInputType = new PriceTableInputType(machineOperation.QuantityInputType);
            this.QuantityFormula = machineOperation.QuantityFormula;
            this.QuantityRoundFormula = machineOperation.QuantityRoundFormula;
            // The reference type is converted again here only to test IsPriceTable(). For such a
            // line, the stored rounding kind is ignored and Other is used; otherwise the row's
            // QuantityRoundSettingKind is copied as it is.
            this.QuantityRoundSettingKind = machineOperation.ReferenceType.ToEnum(UnitPriceTableReferenceType.None).IsPriceTable() ? QuantityRoundSettingKindType.Other : machineOperation.QuantityRoundSettingKind;
            this.UnitPriceInputType = new PriceTableInputType(machineOperation.UnitPriceInputType);
            this.UnitPriceFormula = machineOperation.UnitPriceFormula;
            this.UnitPriceRoundFormula = machineOperation.UnitPriceRoundFormula;
            this.PriceInputType = new PriceTableInputType(machineOperation.PriceInputType);
            this.PriceFormula = machineOperation.PriceFormula;
            this.PriceRoundFormula = machineOperation.PriceRoundFormula;
            this.RateInputType = new PriceTableInputType(machineOperation.RateInputType);
            this.RateFormula = machineOperation.RateFormula;
            this.RateRoundFormula = machineOperation.RateRoundFormula;
            if (freeLoanMachine == null) {
                this.FreeLoanMachineExpenseKindAggregateCode = string.Empty;
                this.FreeLoanMachineSelectionFormula = string.Empty;
                this.FreeLoanMachineInputType = new PriceTableInputType(PriceTableInputType.Types.None);
                this.FreeLoanMachineFormula = string.Empty;
                this.FreeLoanMachineRoundFormula = string.Empty;
            }
            else {
                this.FreeLoanMachineExpenseKindAggregateCode = freeLoanMachine.ExpenseKindAggregateCode;
                this.FreeLoanMachineSelectionFormula = freeLoanMachine.SelectionFormula;
                this.FreeLoanMachineInputType = new PriceTableInputType(freeLoanMachine.InputType);
                this.FreeLoanMachineFormula = freeLoanMachine.Formula;
                this.FreeLoanMachineRoundFormula = freeLoanMachine.RoundFormula;
            }
            this.SuppliedGoodsSelections = suppliedGoodsSelections?.Select(x => new SuppliedGoodsSelectionEntity(x)).ToArray() ?? Enumerable.Empty<SuppliedGoodsSelectionEntity>();
        }

        /// <summary>
        /// 複合単価表_内訳のための使用用コンストラクタです。
        /// </summary>
        /// <param name="rateItem"></param>
        public UnitPriceTableConstitutionEntity(ConstructionPackageContitutionRateItemEntity rateItem) {
            // Builds a line from a construction package rate item. Only the code, name, reference
            // and unit price members carry data; everything else is empty or None.
            if (rateItem == null) {
                throw new ArgumentNullException();
            }

            this.PriceTableCode = rateItem.ConstructionPackageCode;
            // Sequence is narrowed to short by an explicit cast.
            this.ConstitutionSequence = (short)rateItem.Sequence;
            this.ConstitutionName = rateItem.RepresentativeMachineLaborMaterialStandardName;
            this.ConstitutionStandardName = string.Empty;
            this.Unit = string.Empty;
            this.Quantity = string.Empty;
            this.Summary = string.Empty;
            // Already typed on the rate item, so no ToEnum conversion is needed here.
            this.ReferenceType = rateItem.ReferenceType;
            this.ReferenceCodeFormula = rateItem.EstimateAreaReferenceCodeFormula;
            this.ConstitutionNameFormula = string.Empty;
            this.ConstitutionStandardNameFormula = string.Empty;
            this.UnitFormula = string.Empty;
            this.HiddenFormula = string.Empty;
            this.DisplayOrder = rateItem.DisplayOrder;
            this.QuantityInputType = new PriceTableInputType(PriceTableInputType.Types.None);
            this.QuantityFormula = string.Empty;
            this.QuantityRoundFormula = string.Empty;
            this.QuantityRoundSettingKind = QuantityRoundSettingKindType.Other;
            // Unit price is the only column marked Calculation, and it is driven by the
            // estimate-area unit price formula and rounding formula. Quantity, price and rate are
            // None.
            this.UnitPriceInputType = new PriceTableInputType(PriceTableInputType.Types.Calculation);
            this.UnitPriceFormula = rateItem.EstimateAreaUnitPriceFormula;
            this.UnitPriceRoundFormula = rateItem.EstimateAreaUnitPriceRoundFormula;
            this.PriceInputType = new PriceTableInputType(PriceTableInputType.Types.None);
            this.PriceFormula = string.Empty;
            this.PriceRoundFormula = string.Empty;
            this.RateInputType = new PriceTableInputType(PriceTableInputType.Types.None);
            this.RateFormula = string.Empty;
            this.RateRoundFormula = string.Empty;
            this.FreeLoanMachineExpenseKindAggregateCode = string.Empty;
            this.FreeLoanMachineSelectionFormula = string.Empty;
            this.FreeLoanMachineInputType = new PriceTableInputType(PriceTableInputType.Types.None);
            this.FreeLoanMachineFormula = string.Empty;
            this.FreeLoanMachineRoundFormula = string.Empty;
            // Rate items have no supplied goods selections.
            this.SuppliedGoodsSelections = Enumerable.Empty<SuppliedGoodsSelectionEntity>();
        }

        /// <summary>
        /// 独自単価表_内訳のための使用用コンストラクタです。
        /// </summary>
        /// <param name="constitution"></param>
        /// <param name="quantity"></param>
        /// <param name="unitPrice"></param>
        /// <param name="price"></param>
        /// <param name="rate"></param>
        public UnitPriceTableConstitutionEntity(
            OriginalUnitPriceTableConstitutionDBEntity constitution,
            OriginalUnitPriceTableConstitutionQuantityDBEntity quantity,
            OriginalUnitPriceTableConstitutionUnitPriceDBEntity unitPrice,
            OriginalUnitPriceTableConstitutionPriceDBEntity price,
            OriginalUnitPriceTableConstitutionRateDBEntity rate
        ) {
            // Unlike in the other constructors, every argument is required here, because each
            // value column is read from its own quantity, unit price, price or rate row.
            if(constitution == null) {
                throw new ArgumentNullException();
            }
            if(quantity == null) {
                throw new ArgumentNullException();
            }
            if(unitPrice == null) {
                throw new ArgumentNullException();
            }
            if(price == null) {
                throw new ArgumentNullException();
            }
            if(rate == null) {
                throw new ArgumentNullException();
            }

            this.PriceTableCode = constitution.PriceTableCode;
            this.ConstitutionSequence = constitution.ConstitutionSequence;
            this.ConstitutionName = constitution.ConstitutionName;
            this.ConstitutionStandardName = constitution.ConstitutionStandardName;
            this.Unit = constitution.Unit;
            this.Quantity = constitution.Quantity;
            this.Summary = constitution.Summary;
            this.ReferenceType = constitution.ReferenceType.ToEnum(UnitPriceTableReferenceType.None);
            this.ReferenceCodeFormula = constitution.ReferenceCodeFormula;
            // Original tables carry no name, standard name, unit or hidden formulas, so these are
            // set to empty.
            this.ConstitutionNameFormula = string.Empty;
            this.ConstitutionStandardNameFormula = string.Empty;
            this.UnitFormula = string.Empty;
            this.HiddenFormula = string.Empty;
            this.DisplayOrder = constitution.DisplayOrder;
            // The input type, formula and rounding formula of each value column come from that
            // column's own row.
            this.QuantityInputType = new PriceTableInputType(quantity.InputType);
            this.QuantityFormula = quantity.Formula;
            this.QuantityRoundFormula = quantity.RoundFormula;
            // Follows the same IsPriceTable rule as the machine-operation constructor, but the
            // quantity row's stored rounding kind is converted with ToEnum, passing Other as the
            // fallback argument.
            this.QuantityRoundSettingKind = constitution.ReferenceType.ToEnum(UnitPriceTableReferenceType.None).IsPriceTable() ? QuantityRoundSettingKindType.Other : quantity.RoundSettingKind.ToEnum(QuantityRoundSettingKindType.Other);
            this.UnitPriceInputType = new PriceTableInputType(unitPrice.InputType);
            this.UnitPriceFormula = unitPrice.Formula;
            this.UnitPriceRoundFormula = unitPrice.RoundFormula;
            this.PriceInputType = new PriceTableInputType(price.InputType);
            this.PriceFormula = price.Formula;
            this.PriceRoundFormula = price.RoundFormula;
            this.RateInputType = new PriceTableInputType(rate.InputType);
            this.RateFormula = rate.Formula;
            this.RateRoundFormula = rate.RoundFormula;
            // Original tables have no free-loan machine or supplied goods data.
            this.FreeLoanMachineExpenseKindAggregateCode = string.Empty;
            this.FreeLoanMachineSelectionFormula = string.Empty;
            this.FreeLoanMachineInputType = new PriceTableInputType(PriceTableInputType.Types.None);
            this.FreeLoanMachineFormula = string.Empty;
            this.FreeLoanMachineRoundFormula = string.Empty;
            this.SuppliedGoodsSelections = Enumerable.Empty<SuppliedGoodsSelectionEntity>();
        }

        /// <summary>
        /// 独自単価表[複合単価情報]_内訳のための使用用コンストラクタです。
        /// </summary>
        /// <param name="rateItem"></param>
        /// <param name="constitution"></param>
        public UnitPriceTableConstitutionEntity(
            OriginalConstructionPackageContitutionRateItemDBEntity rateItem,
            OriginalUnitPriceTableConstitutionDBEntity constitution
        ) {
            // Both rows are required. The rate item supplies the code, name, reference and unit
            // price formulas, while the constitution row supplies only the standard name, unit and
            // summary.
            if(rateItem == null) {
                throw new ArgumentNullException();
            }
            if(constitution == null) {
                throw new ArgumentNullException();
            }

            this.PriceTableCode = rateItem.PriceTableCode;
            // ConstitutionSequence and DisplayOrder both come from the rate item's DisplayOrder;
            // the sequence is narrowed to short by a cast.
            this.ConstitutionSequence = (short)rateItem.DisplayOrder;
            this.ConstitutionName = rateItem.RepresentativeMachineLaborMaterialStandardName;
            this.ConstitutionStandardName = constitution.ConstitutionStandardName;
            this.Unit = constitution.Unit;
            // Quantity stays empty even though the constitution row is available, because only
            // unit price is calculated for this line.
            this.Quantity = string.Empty;
            this.Summary = constitution.Summary;
            this.ReferenceType = rateItem.ReferenceType.ToEnum(UnitPriceTableReferenceType.None);
            this.ReferenceCodeFormula = rateItem.EstimateAreaReferenceCodeFormula;
            this.ConstitutionNameFormula = string.Empty;
            this.ConstitutionStandardNameFormula = string.Empty;
            this.UnitFormula = string.Empty;
            this.HiddenFormula = string.Empty;
            this.DisplayOrder = rateItem.DisplayOrder;
            this.QuantityInputType = new PriceTableInputType(PriceTableInputType.Types.None);
            this.QuantityFormula = string.Empty;
            this.QuantityRoundFormula = string.Empty;
            this.QuantityRoundSettingKind = QuantityRoundSettingKindType.Other;
            // As for construction package rate items, unit price is the only column marked
            // Calculation.
            this.UnitPriceInputType = new PriceTableInputType(PriceTableInputType.Types.Calculation);
            this.UnitPriceFormula = rateItem.EstimateAreaUnitPriceFormula;
            this.UnitPriceRoundFormula = rateItem.EstimateAreaUnitPriceRoundFormula;
            this.PriceInputType = new PriceTableInputType(PriceTableInputType.Types.None);
            this.PriceFormula = string.Empty;
            this.PriceRoundFormula = string.Empty;
            this.RateInputType = new PriceTableInputType(PriceTableInputType.Types.None);
            this.RateFormula = string.Empty;
            this.RateRoundFormula = string.Empty;
            this.FreeLoanMachineExpenseKindAggregateCode = string.Empty;
            this.FreeLoanMachineSelectionFormula = string.Empty;
            this.FreeLoanMachineInputType = new PriceTableInputType(PriceTableInputType.Types.None);
            this.FreeLoanMachineFormula = string.Empty;
            this.FreeLoanMachineRoundFormula = string.Empty;
            this.SuppliedGoodsSelections = Enumerable.Empty<SuppliedGoodsSelectionEntity>();
        }
    }
}
