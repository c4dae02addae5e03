/*
 * Holds the editable state of one item chosen from a unit-price table: codes, names, prices,
 * quantities, units, corrections, expense-group selections and six sundry-expense flags. A new
 * entity is seeded from an optional table constitution. The copy constructor duplicates every
 * value from an existing entity, clones its nested objects, and only then hands the copy to the
 * inheritance item. Selected expense groups drive the supplied-goods and free-loan-machine flags
 * and can be switched off by type. Qualifying quantity corrections are multiplied into one factor,
 * and default names come from the supplied values, a resolved reference or the constitution.
 */
using Prism.Events;
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Corrections;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.SQLite;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases
{
    public abstract class PriceTableSelectionEntity : BasePriceTableSelectionEntity, IStack
    {
        #region Symbol

        /// <summary>
        /// True only when ExpenseKindAggregates is non-null and holds at least one selected entry
        /// of the supplied-goods type; a null collection gives false instead of throwing.
        /// </summary>
        public bool IsSuppliedGoodsTarget => ExpenseKindAggregates?.Any(
            x => x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.SuppliedGoods &&
            x.IsSelected.Value
            ) ?? false;

        /// <summary>
        /// Same rule as the supplied-goods flag, applied to the free-loan-machine type.
        /// </summary>
        public bool IsFreeLoanMachineTarget => ExpenseKindAggregates?.Any(
            x => x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.FreeLoanMachine &&
            x.IsSelected.Value
            ) ?? false;

        /// <summary>
        /// These six accessors index the dictionary by keys 1 to 6, which the initializer of
        /// IsSundryExpenseTargets creates.
        /// </summary>
        public IsTargetElement IsSundryExpenseTarget1 => IsSundryExpenseTargets[1];

        public IsTargetElement IsSundryExpenseTarget2 => IsSundryExpenseTargets[2];

        public IsTargetElement IsSundryExpenseTarget3 => IsSundryExpenseTargets[3];

        public IsTargetElement IsSundryExpenseTarget4 => IsSundryExpenseTargets[4];

        public IsTargetElement IsSundryExpenseTarget5 => IsSundryExpenseTargets[5];

        public IsTargetElement IsSundryExpenseTarget6 => IsSundryExpenseTargets[6];

        #endregion

        public UnitPriceTableConstitutionEntity UnitPriceTableConstitution { get; }

        #region Element(Common)

        public DisplayCodeElement DisplayCode { get; } = new DisplayCodeElement(string.Empty);

        public DisplayCodeElement DisplaySubCode { get; } = new DisplayCodeElement(string.Empty);

        public NotationCodeElement NotationCode { get; } = new NotationCodeElement(string.Empty);

        public NameElement Name { get; } = new NameElement(string.Empty);

        public StandardNameElement StandardName { get; } = new StandardNameElement(string.Empty);

        public UnitPriceElement SourceGeneralUnitPrice { get; } = new UnitPriceElement(string.Empty);

        public UnitPriceElement GeneralUnitPrice { get; } = new UnitPriceElement(string.Empty);

        public UnitPriceElement SourceUnitPrice { get; } = new UnitPriceElement(string.Empty);

        public UnitPriceElement UnitPrice { get; } = new UnitPriceElement(string.Empty);

        public UnitPriceElement SourceBaseUnitPrice { get; } = new UnitPriceElement(string.Empty);

        public UnitPriceElement BaseUnitPrice { get; } = new UnitPriceElement(string.Empty);

        public IsTargetElement IsUserInputUnitPrice { get; } = new IsTargetElement(false);

        public Element<string> UnitPriceRoundFormula { get; } = new Element<string>("{1}");

        public QuantityElement SourceQuantity { get; } = new QuantityElement(string.Empty);

        public QuantityElement Quantity { get; } = new QuantityElement(string.Empty);

        /// <summary>
        /// Settable, unlike most elements here; the copy constructor gives each copy a new setting
        /// built from the source's setting, so the two entities do not hold the same setting
        /// instance.
        /// </summary>
        public QuantityRoundSettingEntity IndividualQuantityRoundSetting { get; set; } = new QuantityRoundSettingEntity("{0}");

        public UnitElement Unit { get; } = new UnitElement(string.Empty);

        public Element<bool> HasConvertibleUnits { get; } = new Element<bool>(false);

        public Element<bool> IsUnitConverted { get; } = new Element<bool>(false);

        public PriceElement SourcePrice { get; } = new PriceElement(string.Empty);

        public PriceElement Price { get; } = new PriceElement(string.Empty);

        public Element<string> PriceRoundFormula { get; } = new Element<string>("{1}");

        public SummaryElement Summary { get; } = new SummaryElement(string.Empty);

        /// <summary>
        /// Starts as an empty sequence so the flag queries and
        /// TurnOffSpecificTypeExpenseKindAggregates have something to enumerate; the setter accepts
        /// any sequence, including null.
        /// </summary>
        public IEnumerable<ExpenseKindAggregateEntity> ExpenseKindAggregates { get; set; } = Enumerable.Empty<ExpenseKindAggregateEntity>();

        public UnitPriceCorrectionEntity UnitPriceCorrection { get; set; } = new UnitPriceCorrectionEntity();

        /// <summary>
        /// GetCorrectionsTotalCorrectionValue reads this collection. A copy fills it from the
        /// source's PriceTableCorrections converted with ToCorrectionEntity, not from the source's
        /// Corrections.
        /// </summary>
        public ObservableCollection<CorrectionEntity> Corrections { get; set; } = new ObservableCollection<CorrectionEntity>();

        /// <summary>
        /// Keys 1 to 6 back IsSundryExpenseTarget1 to IsSundryExpenseTarget6. The setter is
        /// private, and a copy fills this instance with CopyFrom rather than replacing it.
        /// </summary>
        public IsTargetElementDictionary IsSundryExpenseTargets { get; private set; } = new IsTargetElementDictionary(
            new Dictionary<int, IsTargetElement>
            {
                [1] = new IsTargetElement(),
                [2] = new IsTargetElement(),
                [3] = new IsTargetElement(),
                [4] = new IsTargetElement(),
                [5] = new IsTargetElement(),
                [6] = new IsTargetElement()
            }
        );

        public RemarksElement Remarks { get; } = new RemarksElement(string.Empty);

        public MemoElement Memo { get; } = new MemoElement(string.Empty);

        public IEnumerable<StackExpenseKindAggregateItemEntity> StackExpenseKindAggregateItems { get; set; } = Enumerable.Empty<StackExpenseKindAggregateItemEntity>();

        #endregion

        #region Element(Only|title_single)

        /// <summary>
        /// The four default texts are written by SetDefaultNames, or by subclasses through the
        /// protected setters.
        /// </summary>
        public string DefaultName { get; protected set; } = string.Empty;

        public string DefaultStandardName { get; protected set; } = string.Empty;

        public string DefaultUnit { get; protected set; } = string.Empty;

        public string DefaultSummary { get; protected set; } = string.Empty;

        /// <summary>
        /// Starts at 0. The constructor replaces it with the constitution's sequence when a
        /// constitution is given, and a copy replaces it with a clone of the source's element.
        /// </summary>
        public Element<short> ConstitutionSequence { get; } = new Element<short>(0);

        #endregion

        #region Element(Only|title(in)_single, title(in)_individual, title(in)_relative)

        public IsVisibleElement IsVisibleLatestUpdateIcon { get; } = new IsVisibleElement(false);

        #endregion

        #region Element(Only|partsposition_individual)

        public IsVisibleElement IsVisibleConditionLinkIcon { get; } = new IsVisibleElement(false);

        #endregion

        #region Element(Only|title_single, title_individual, title_relative, summary_single)

        public IEnumerable<PriceTableCorrectionEntity> PriceTableCorrections { get; set; } = Enumerable.Empty<PriceTableCorrectionEntity>();

        #endregion

        /// <summary>
        /// The constitution may be null. In that case only the base setup and the empty correction
        /// list happen, and the codes and sequence keep their defaults.
        /// </summary>
        protected PriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, UnitPriceTableConstitutionEntity unitPriceTableConstitutionEntity) : base(priceTableSelectionManager)
        {
            this.UnitPriceTableConstitution = unitPriceTableConstitutionEntity;
            // Replaces the empty default sequence with an empty list instance.
            PriceTableCorrections = new List<PriceTableCorrectionEntity>();

            if (UnitPriceTableConstitution != null)
            {
                ConstitutionSequence = new Element<short>(UnitPriceTableConstitution.ConstitutionSequence);

                // Only the original-constitution kind carries display and notation codes; with any
                // other constitution kind these two elements stay empty.
                var originalUnitPriceTableConstitution = UnitPriceTableConstitution as OriginalUnitPriceTableConstitutionEntity;
                if (originalUnitPriceTableConstitution != null)
                {
                    DisplayCode.Value = originalUnitPriceTableConstitution.ConstitutionDisplayCode;
                    NotationCode.Value = originalUnitPriceTableConstitution.ConstitutionNotationCode;
                }
            }
        }

        /// <summary>
        /// Copies values element by element into this instance's own elements instead of taking the
        /// source's element objects.
        /// </summary>
        protected PriceTableSelectionEntity(PriceTableSelectionEntity source, RegistrationInheritence inheritItem) : base(source, inheritItem)
        {
            DisplayCode.Value = source.DisplayCode.Value;
            DisplaySubCode.Value = source.DisplaySubCode.Value;
            NotationCode.Value = source.NotationCode.Value;
            Name.Value = source.Name.Value;
            StandardName.Value = source.StandardName.Value;
            SourceGeneralUnitPrice.Value = source.SourceGeneralUnitPrice.Value;
            GeneralUnitPrice.Value = source.GeneralUnitPrice.Value;
            SourceUnitPrice.Value = source.SourceUnitPrice.Value;
            UnitPrice.Value = source.UnitPrice.Value;
            SourceBaseUnitPrice.Value = source.SourceBaseUnitPrice.Value;
            BaseUnitPrice.Value = source.BaseUnitPrice.Value;
            IsUserInputUnitPrice.Value = source.IsUserInputUnitPrice.Value;
            UnitPriceRoundFormula.Value = source.UnitPriceRoundFormula.Value;
            SourceQuantity.Value = source.SourceQuantity.Value;
            Quantity.Value = source.Quantity.Value;
            // Built from the source's setting, so later edits to either setting leave the other
            // unchanged.
            IndividualQuantityRoundSetting = new QuantityRoundSettingEntity(source.IndividualQuantityRoundSetting);
            Unit.Value = source.Unit.Value;
            HasConvertibleUnits.Value = source.HasConvertibleUnits.Value;
            IsUnitConverted.Value = source.IsUnitConverted.Value;
            SourcePrice.Value = source.SourcePrice.Value;
            Price.Value = source.Price.Value;
            PriceRoundFormula.Value = source.PriceRoundFormula.Value;
            Summary.Value = source.Summary.Value;
            UnitPriceCorrection = source.UnitPriceCorrection.Clone();
            // Converts each of the source's PriceTableCorrections into a CorrectionEntity and
            // materializes them with ToArray before wrapping them in a new observable collection.
            Corrections = new ObservableCollection<CorrectionEntity>(source.PriceTableCorrections.Select(x => x.ToCorrectionEntity()).ToArray());
            ExpenseKindAggregates = source.ExpenseKindAggregates.Clone();
            IsSundryExpenseTargets.CopyFrom(source.IsSundryExpenseTargets);
            Remarks.Value = source.Remarks.Value;
            Memo.Value = source.Memo.Value;
            // A null collection on the source becomes an empty sequence, so the copy never holds
            // null here.
            StackExpenseKindAggregateItems = source.StackExpenseKindAggregateItems?.Clone() ?? Enumerable.Empty<StackExpenseKindAggregateItemEntity>();
            ConstitutionSequence = source.ConstitutionSequence.Clone();
            // Called after every value is copied, so Inherit works on the fully populated copy.
            inheritItem.Inherit(this);
        }

        /// <summary>
        /// ToArray takes a snapshot of the matching entries before any IsSelected is cleared, so
        /// the filter, which itself tests IsSelected, is not re-evaluated while the loop changes
        /// it. Entries of other types and unselected entries are left unchanged.
        /// </summary>
        public void TurnOffSpecificTypeExpenseKindAggregates(ExpenseKindAggregateType expenseKindAggregateType)
        {
            foreach (var expenseKindAggregate in ExpenseKindAggregates
                .Where(
                    x => x.ExpenseKindAggregateType.Value == expenseKindAggregateType &&
                    x.IsSelected.Value
                ).ToArray())
                expenseKindAggregate.IsSelected.Value = false;
        }

        /// <summary>
        /// 補正の合計（数量）を取得します。
        /// </summary>
        /// <returns>補正の合計（数量）</returns>
        public virtual decimal GetCorrectionsTotalCorrectionValue()
        {
            // Aggregate without a seed throws on an empty sequence, so this guard returns 0 when
            // no correction qualifies. A null collection also gives 0, not the multiplicative
            // identity 1.
            if (this.Corrections == null ||
                !this.Corrections.Any(
                    x =>
                        x.CorrectionTarget.Value == default(CorrectionTargetType) &&
                        x.IsSelected.Value &&
                        !x.IsInvalid.Value &&
                        !x.CorrectionOrigin.Value.IsMarketUnitPriceOrigin()
                )
            ) return 0;

            // A correction qualifies when its target is the default CorrectionTarget, it is
            // selected, it is not invalid and its origin is not a market unit price. The
            // qualifying values are multiplied: selected values 1.1 and 0.9 give 0.99, and a
            // single value of 1.2 gives 1.2.
            return this.Corrections
                .Where(
                    x =>
                        x.CorrectionTarget.Value == default(CorrectionTargetType) &&
                        x.IsSelected.Value &&
                        !x.IsInvalid.Value &&
                        !x.CorrectionOrigin.Value.IsMarketUnitPriceOrigin()
                )
                .Select(x => x.CorrectionValue.Value)
                .Aggregate((now, next) => now * next);
        }

        /// <summary>
        /// basicUnitPrice must not be null because its UnitPriceType is read directly. For the 参照
        /// type with a resolved reference, the reference's names are used, and basicUnitPrice is
        /// passed on so the public overload can compare against it. Otherwise the basic price's own
        /// names are passed with null, which sends the overload to its non-reference rule.
        /// </summary>
        protected void SetDefaultNames(BasicUnitPriceExtensionDBEntity basicUnitPrice, ResolvedReferenceCodeEntity resolvedReference = null)
        {
            if (basicUnitPrice.UnitPriceType == (int)Privizo.Function.DaikaHyouSentaku.Model.ManagementCodes.RelativeUnitPriceType.参照 &&
                resolvedReference != null)
                SetDefaultNames(
                    resolvedReference.Name,
                    resolvedReference.StandardName,
                    resolvedReference.Unit,
                    basicUnitPrice
                );

            else
                SetDefaultNames(
                    basicUnitPrice.BasicUnitPriceName,
                    basicUnitPrice.BasicUnitPriceStandardName,
                    basicUnitPrice.Unit,
                    null
                );
        }

        protected void SetDefaultNames()
        {
            // With three empty strings and no basic price, the defaults fall back to the
            // constitution's name, standard name and unit, or to empty strings when there is no
            // constitution.
            SetDefaultNames(string.Empty, string.Empty, string.Empty, null);
        }

        /// <summary>
        /// 初期値を設定します。
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="standardName">規格名称</param>
        /// <param name="unit">単位</param>
        /// <param name="basicUnitPrice">基本単価（必要に応じて指定してください。）</param>
        public void SetDefaultNames(string name, string standardName, string unit, BasicUnitPriceExtensionDBEntity basicUnitPrice = null)
        {
            // The 参照 path applies only when basicUnitPrice is non-null with that type. Every other
            // case, including a null basicUnitPrice, keeps the supplied values when any of the
            // three is non-empty; otherwise it takes the constitution's values, or empty strings
            // without a constitution.
            if (basicUnitPrice?.UnitPriceType == (int)Privizo.Function.DaikaHyouSentaku.Model.ManagementCodes.RelativeUnitPriceType.参照)
            {
                // Here name must not be null, because Equals is called on it first. The
                // constitution's values win when the supplied three exactly equal the basic
                // price's own name, standard name and unit, or when all three are empty. For
                // example, supplied ("A","B","m") against basic ("X","Y","m") keeps A, B and m.
                if ((
                    name.Equals(basicUnitPrice.BasicUnitPriceName) &&
                    standardName.Equals(basicUnitPrice.BasicUnitPriceStandardName) &&
                    unit.Equals(basicUnitPrice.Unit)
                    ) ||
                    (
                    string.IsNullOrEmpty(name) &&
                    string.IsNullOrEmpty(standardName) &&
                    string.IsNullOrEmpty(unit)
                    )
                )
                {
                    DefaultName = UnitPriceTableConstitution?.ConstitutionName ?? string.Empty;
                    DefaultStandardName = UnitPriceTableConstitution?.ConstitutionStandardName ?? string.Empty;
                    DefaultUnit = UnitPriceTableConstitution?.Unit ?? string.Empty;
                }

                else
                {
                    DefaultName = name;
                    DefaultStandardName = standardName;
                    DefaultUnit = unit;
                }
            }

            else
            {
                (DefaultName, DefaultStandardName, DefaultUnit) = (
                    !string.IsNullOrEmpty(name) ||
                    !string.IsNullOrEmpty(standardName) ||
                    !string.IsNullOrEmpty(unit)
                ) ? (name, standardName, unit) :
                (
                    UnitPriceTableConstitution?.ConstitutionName ?? string.Empty,
                    UnitPriceTableConstitution?.ConstitutionStandardName ?? string.Empty,
                    UnitPriceTableConstitution?.Unit ?? string.Empty
                );
            }

            // The summary ignores the branch taken above and always comes from the constitution,
            // or is empty when there is none.
            DefaultSummary = UnitPriceTableConstitution?.Summary ?? string.Empty;
        }
    }
}
