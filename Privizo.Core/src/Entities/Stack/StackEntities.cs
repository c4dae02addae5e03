/*
 * The kinds of rows of the estimate tree. Each kind fixes its StackType, can be built from the
 * matching interface (a copy with a new id) and clones itself that way; the [JsonConstructor]s
 * serve saved estimates.
 */
using Newtonsoft.Json;
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Location;
using Privizo.Core.Entities.Master.ConstructionPackages;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.Stack
{
    /// <summary>The top of the tree.</summary>
    public sealed class RootStackEntity : BranchStackEntity
    {
        /// <summary>
        /// The root has only this parameterless constructor, with no copy constructor or Clone, so
        /// its StackType is always Root.
        /// </summary>
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.Root);

        [JsonConstructor]
        public RootStackEntity() { }
    }

    /// <summary>A heading (区分) that groups rows.</summary>
    public sealed class ClassificationStackEntity : BranchStackEntity, IClassificationStack, ICloneable<ClassificationStackEntity>
    {
        /// <summary>
        /// Classification never assigns StackType in a constructor, so its type stays
        /// Classification in every copy.
        /// </summary>
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.Classification);
        public IsLowerClassificationElement IsLowerClassification { get; } = new IsLowerClassificationElement(false);
        public IsOverallQuantityElement IsOverallQuantity { get; } = new IsOverallQuantityElement(false);
        public IPDFSource PDFSource { get; set; }
        /// <summary>
        /// The setter is private, so only the constructors below give a value here, each a new or
        /// cloned object.
        /// </summary>
        public ClassificationStackRoundSettingEntity RoundSettings { get; private set; }

        /// <summary>
        /// Gives RoundSettings a default object before any saved values are applied, so a read
        /// heading has rules even if the saved data holds none.
        /// </summary>
        [JsonConstructor]
        private ClassificationStackEntity()
        {
            RoundSettings = new ClassificationStackRoundSettingEntity();
        }

        /// <summary>
        /// The rules are built from the estimate's classification rules. The expense kind
        /// aggregates are assigned as they are passed in, without cloning, so the caller should
        /// pass a collection this row can own; ToClassification passes a fresh clone.
        /// </summary>
        public ClassificationStackEntity(ClassificationRoundSettingEntity roundSetting, IEnumerable<ExpenseKindAggregateEntity> expenseKindAggregates, bool isLowerClassification = false)
        {
            RoundSettings = new ClassificationStackRoundSettingEntity(roundSetting);
            ExpenseKindAggregates = expenseKindAggregates;
            IsLowerClassification.Value = isLowerClassification;
        }

        /// <summary>
        /// The base constructors copy branch values but not StackId, so the copy gets a new id.
        /// PDFSource stays a shared reference, while RoundSettings is cloned so that editing the
        /// copy's rules leaves the original's alone.
        /// </summary>
        public ClassificationStackEntity(ClassificationStackEntity stack) : base(stack)
        {
            IsLowerClassification.Value = stack.IsLowerClassification.Value;
            IsOverallQuantity.Value = stack.IsOverallQuantity.Value;
            PDFSource = stack.PDFSource;
            RoundSettings = stack.RoundSettings.Clone();
        }

        public ClassificationStackEntity Clone() => new ClassificationStackEntity(this);
    }

    /// <summary>A row that comes from a price table (単価表), with its conditions.</summary>
    public abstract class PriceTableStackEntity : BranchStackEntity, IPriceTableStack
    {
        /// <summary>
        /// The condition tree is passed on by reference when a row is copied, so copies share one
        /// tree object.
        /// </summary>
        public ConditionTree Condition { get; set; }
        /// <summary>
        /// Guid.Empty means this row is not linked. IsConditionLink treats any other id as the id
        /// of the row it takes its conditions from.
        /// </summary>
        public StackIdElement ConditionLinkStackId { get; set; } = new StackIdElement(System.Guid.Empty);
        public IPDFSource PDFSource { get; set; }
        public IsRootPriceTableElement IsRootPriceTable { get; } = new IsRootPriceTableElement(false);
        public IsConditionLinkSourceElement IsConditionLinkSource { get; } = new IsConditionLinkSourceElement(false);
        public UpdateDateElement UpdateDate { get; } = new UpdateDateElement();
        /// <summary>The price table's statement year and month.</summary>
        public UpdateDateElement StatementYearMonth { get; } = new UpdateDateElement();
        public PriceTableLocationEntity Locations { get; set; }
        /// <summary>The price table's source (出典).</summary>
        public DocumentElement Document { get; } = new DocumentElement(string.Empty);
        /// <summary>Registered while the conditions below it were not all fixed.</summary>
        public Element<bool> IsTemporary { get; } = new Element<bool>(false);
        /// <summary>Some row below it has conditions.</summary>
        public Element<bool> IsDescendantsHasConditions { get; } = new Element<bool>(false);

        protected PriceTableStackEntity() { }

        /// <summary>
        /// The interface part is copied from any IPriceTableStack. The link id, link-source flag,
        /// temporary flag, statement year and month, and descendants flag are copied only when the
        /// source is a PriceTableStackEntity. The link id goes into a new element holding the same
        /// Guid, so a copy stays linked to the same source row.
        /// </summary>
        protected PriceTableStackEntity(IStack stack) : base(stack)
        {
            if (stack is IPriceTableStack priceTable)
            {
                // Condition, PDFSource and Locations are shared references, not copies.
                Condition = priceTable.Condition;
                PDFSource = priceTable.PDFSource;
                IsRootPriceTable.Value = priceTable.IsRootPriceTable.Value;
                UpdateDate.Value = priceTable.UpdateDate.Value;
                Locations = priceTable.Locations;
                Document.Value = priceTable.Document.Value;
            }
            if (stack is PriceTableStackEntity entity)
            {
                // A new element is built instead of reusing the source's, so a later
                // ReleaseConditionLinkSetting or SetConditionLinkSource on one row replaces only
                // that row's element.
                ConditionLinkStackId = new StackIdElement(entity.ConditionLinkStackId.Value);
                IsConditionLinkSource.Value = entity.IsConditionLinkSource.Value;
                IsTemporary.Value = entity.IsTemporary.Value;
                StatementYearMonth.Value = entity.StatementYearMonth.Value;
                IsDescendantsHasConditions.Value = entity.IsDescendantsHasConditions.Value;
            }
        }

        /// <summary>Whether this row takes its conditions from another row.</summary>
        public bool IsConditionLink() => ConditionLinkStackId != null && ConditionLinkStackId.Value != System.Guid.Empty;

        /// <summary>Links this row's conditions to the given row, which becomes a link source.</summary>
        public void SetConditionLinkSource(PriceTableStackEntity source)
        {
            // Example: when row A calls this with row B, A's link id becomes B's StackId and B is
            // flagged as a source. B's own link id does not change unless B also calls it, as
            // UpdateConditionLinkSource does when a row passes itself.
            ConditionLinkStackId = new StackIdElement(source.StackId.Value);
            source.IsConditionLinkSource.Value = true;
        }

        /// <summary>Makes this row the link source of its own group.</summary>
        public void UpdateConditionLinkSource() => SetConditionLinkSource(this);

        /// <summary>Takes this row out of any condition link, as a member and as a source.</summary>
        public void ReleaseConditionLinkSetting()
        {
            // After this, IsConditionLink returns false. Other rows whose link id holds this row's
            // id are not changed here.
            ConditionLinkStackId = new StackIdElement(System.Guid.Empty);
            IsConditionLinkSource.Value = false;
        }
    }

    /// <summary>
    /// A price table row keyed by year, month, revision and three codes, with rounding rules for
    /// its price table type.
    /// </summary>
    public sealed class YardstickStackEntity : PriceTableStackEntity, IYardstickStack, ICloneable<YardstickStackEntity>
    {
        /// <summary>
        /// Starts as Yardstick, but both public constructors overwrite it with a given type. A
        /// yardstick entity can therefore carry another StackType.
        /// </summary>
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.Yardstick);
        public YardstickYearElement YardstickYear { get; } = new YardstickYearElement();
        public YardstickMonthElement YardstickMonth { get; } = new YardstickMonthElement();
        public YardstickRevisionElement YardstickRevision { get; } = new YardstickRevisionElement();
        public YardstickOrdererCategoryCodeElement YardstickOrdererCategoryCode { get; } = new YardstickOrdererCategoryCodeElement();
        public YardstickStandardCategoryCodeElement YardstickStandardCategoryCode { get; } = new YardstickStandardCategoryCodeElement();
        public YardstickCodeElement YardstickCode { get; } = new YardstickCodeElement();
        /// <summary>
        /// Starts at Default; the constructors take the type from the rules or from the copied row.
        /// </summary>
        public PriceTableTypeElement PriceTableType { get; } = new PriceTableTypeElement(Privizo.Types.PriceTableType.Default);
        public YardstickStackRoundSettingEntity RoundSetting { get; private set; }

        [JsonConstructor]
        private YardstickStackEntity()
        {
            // A read row gets default rules before any saved values are applied.
            RoundSetting = new YardstickStackRoundSettingEntity();
        }

        /// <summary>
        /// The price table type is taken from the rules passed in, not from a separate argument.
        /// Example: if GetYardstickRoundSetting fell back to the Default entry for another type,
        /// the new row's PriceTableType is Default. Locations stays null when no location is given.
        /// </summary>
        public YardstickStackEntity(YardstickRoundSettingEntity roundSetting, StackType stackType, PriceTableLocationEntity location = null)
        {
            StackType = new StackTypeElement(stackType);
            RoundSetting = new YardstickStackRoundSettingEntity(roundSetting);
            PriceTableType.Value = roundSetting.PriceTableType;
            Locations = location;
        }

        /// <summary>
        /// Copies the price table key through SetPriceTableKey and clones the round setting. The
        /// source's RoundSetting must not be null, since it is used here without a check.
        /// </summary>
        public YardstickStackEntity(IYardstickStack stack) : base(stack)
        {
            StackType = new StackTypeElement(stack.StackType.Value);
            SetPriceTableKey(stack.YardstickYear.Value, stack.YardstickMonth.Value, stack.YardstickRevision.Value,
                stack.YardstickOrdererCategoryCode.Value, stack.YardstickStandardCategoryCode.Value, stack.YardstickCode.Value);
            PriceTableType.Value = stack.PriceTableType.Value;
            RoundSetting = stack.RoundSetting.Clone();
        }

        /// <summary>
        /// Sets all six key parts at once without checking them. The parts are left as they are
        /// passed in, null or empty included.
        /// </summary>
        public void SetPriceTableKey(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, string code)
        {
            YardstickYear.Value = year;
            YardstickMonth.Value = month;
            YardstickRevision.Value = revision;
            YardstickOrdererCategoryCode.Value = ordererCategoryCode;
            YardstickStandardCategoryCode.Value = standardCategoryCode;
            YardstickCode.Value = code;
        }

        /// <summary>
        /// Because Clone goes through the copy constructor, the clone gets a new StackId and its
        /// own rules.
        /// </summary>
        public YardstickStackEntity Clone() => new YardstickStackEntity(this);
    }

    /// <summary>
    /// The machine operation counterpart of YardstickStackEntity, with the same key layout and
    /// constructors and with machine operation rules.
    /// </summary>
    public sealed class MachineOperationStackEntity : PriceTableStackEntity, IMachineOperationStack, ICloneable<MachineOperationStackEntity>
    {
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.MachineOperation);
        public MachineOperationYearElement MachineOperationYear { get; } = new MachineOperationYearElement();
        public MachineOperationMonthElement MachineOperationMonth { get; } = new MachineOperationMonthElement();
        public MachineOperationRevisionElement MachineOperationRevision { get; } = new MachineOperationRevisionElement();
        public MachineOperationOrdererCategoryCodeElement MachineOperationOrdererCategoryCode { get; } = new MachineOperationOrdererCategoryCodeElement();
        public MachineOperationStandardCategoryCodeElement MachineOperationStandardCategoryCode { get; } = new MachineOperationStandardCategoryCodeElement();
        public MachineOperationCodeElement MachineOperationCode { get; } = new MachineOperationCodeElement();
        public PriceTableTypeElement PriceTableType { get; } = new PriceTableTypeElement(Privizo.Types.PriceTableType.Default);
        public MachineOperationStackRoundSettingEntity RoundSetting { get; private set; }

        [JsonConstructor]
        private MachineOperationStackEntity()
        {
            // A read row gets default machine operation rules before any saved values are applied.
            RoundSetting = new MachineOperationStackRoundSettingEntity();
        }

        /// <summary>
        /// The price table type comes from the rules passed in. A rule found by falling back to the
        /// Default entry therefore gives this row the Default type.
        /// </summary>
        public MachineOperationStackEntity(MachineOperationRoundSettingEntity roundSetting, StackType stackType, PriceTableLocationEntity location = null)
        {
            StackType = new StackTypeElement(stackType);
            RoundSetting = new MachineOperationStackRoundSettingEntity(roundSetting);
            PriceTableType.Value = roundSetting.PriceTableType;
            Locations = location;
        }

        /// <summary>
        /// The key is copied through SetPriceTableKey and the rules are cloned. The source's
        /// RoundSetting must not be null.
        /// </summary>
        public MachineOperationStackEntity(IMachineOperationStack stack) : base(stack)
        {
            StackType = new StackTypeElement(stack.StackType.Value);
            SetPriceTableKey(stack.MachineOperationYear.Value, stack.MachineOperationMonth.Value, stack.MachineOperationRevision.Value,
                stack.MachineOperationOrdererCategoryCode.Value, stack.MachineOperationStandardCategoryCode.Value, stack.MachineOperationCode.Value);
            PriceTableType.Value = stack.PriceTableType.Value;
            RoundSetting = stack.RoundSetting.Clone();
        }

        /// <summary>
        /// Sets all six key parts together without checking them.
        /// </summary>
        public void SetPriceTableKey(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, string code)
        {
            MachineOperationYear.Value = year;
            MachineOperationMonth.Value = month;
            MachineOperationRevision.Value = revision;
            MachineOperationOrdererCategoryCode.Value = ordererCategoryCode;
            MachineOperationStandardCategoryCode.Value = standardCategoryCode;
            MachineOperationCode.Value = code;
        }

        public MachineOperationStackEntity Clone() => new MachineOperationStackEntity(this);
    }

    /// <summary>
    /// A construction package row that holds one detail rule per package rule instead of one rule
    /// object.
    /// </summary>
    public sealed class ConstructionPackageStackEntity : PriceTableStackEntity, IConstructionPackageStack, ICloneable<ConstructionPackageStackEntity>
    {
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.ConstructionPackage);
        public ConstructionPackageYearElement ConstructionPackageYear { get; } = new ConstructionPackageYearElement();
        public ConstructionPackageMonthElement ConstructionPackageMonth { get; } = new ConstructionPackageMonthElement();
        public ConstructionPackageRevisionElement ConstructionPackageRevision { get; } = new ConstructionPackageRevisionElement();
        public ConstructionPackageOrdererCategoryCodeElement ConstructionPackageOrdererCategoryCode { get; } = new ConstructionPackageOrdererCategoryCodeElement();
        public ConstructionPackageStandardCategoryCodeElement ConstructionPackageStandardCategoryCode { get; } = new ConstructionPackageStandardCategoryCodeElement();
        public ConstructionPackageCodeElement ConstructionPackageCode { get; } = new ConstructionPackageCodeElement();
        /// <summary>
        /// Starts empty. When no constructor below fills it, the row has no detail rules.
        /// </summary>
        public IEnumerable<ConstructionPackageDetailsStackRoundSettingEntity> RoundSettings { get; private set; } = Enumerable.Empty<ConstructionPackageDetailsStackRoundSettingEntity>();
        public ConstructionPackageFormulaAddressEntity ConstructionPackageFormulaAddress { get; set; }

        [JsonConstructor]
        private ConstructionPackageStackEntity()
        {
        }

        /// <summary>
        /// Makes one detail rule per given rule, in the same order. ToArray fixes the result, so
        /// later changes to the passed sequence do not change this row. The passed sequence must
        /// not be null.
        /// </summary>
        public ConstructionPackageStackEntity(IEnumerable<ConstructionPackageRoundSettingEntity> roundSettings, StackType stackType, PriceTableLocationEntity location = null)
        {
            StackType = new StackTypeElement(stackType);
            RoundSettings = roundSettings.Select(x => new ConstructionPackageDetailsStackRoundSettingEntity(x)).ToArray();
            Locations = location;
        }

        /// <summary>
        /// Copies the key and clones every detail rule. The formula address is cloned when present,
        /// and a null address stays null.
        /// </summary>
        public ConstructionPackageStackEntity(IConstructionPackageStack stack) : base(stack)
        {
            StackType = new StackTypeElement(stack.StackType.Value);
            SetPriceTableKey(stack.ConstructionPackageYear.Value, stack.ConstructionPackageMonth.Value, stack.ConstructionPackageRevision.Value,
                stack.ConstructionPackageOrdererCategoryCode.Value, stack.ConstructionPackageStandardCategoryCode.Value, stack.ConstructionPackageCode.Value);
            RoundSettings = stack.RoundSettings.Select(x => x.Clone()).ToArray();
            ConstructionPackageFormulaAddress = stack.ConstructionPackageFormulaAddress?.Clone();
        }

        /// <summary>
        /// Sets all six key parts together without checking them.
        /// </summary>
        public void SetPriceTableKey(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, string code)
        {
            ConstructionPackageYear.Value = year;
            ConstructionPackageMonth.Value = month;
            ConstructionPackageRevision.Value = revision;
            ConstructionPackageOrdererCategoryCode.Value = ordererCategoryCode;
            ConstructionPackageStandardCategoryCode.Value = standardCategoryCode;
            ConstructionPackageCode.Value = code;
        }

        public ConstructionPackageStackEntity Clone() => new ConstructionPackageStackEntity(this);
    }

    /// <summary>A machine operation row whose breakdown the user fixed as a lump sum.</summary>
    public sealed class SpecialMachineOperationStackEntity : BranchStackEntity, ICloneable<SpecialMachineOperationStackEntity>, IMachineOperationStackCore
    {
        /// <summary>
        /// This row always has the type SpecialMachineOperation, except when it is built from the
        /// interface constructor below, which replaces it with the stack's own element.
        /// </summary>
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.SpecialMachineOperation);
        public PriceTableTypeElement PriceTableType { get; } = new PriceTableTypeElement(Privizo.Types.PriceTableType.Default);
        public IPDFSource PDFSource { get; set; }
        /// <summary>
        /// This is a reference to the row it was made from, not a copy. It is shared by every clone
        /// of this row.
        /// </summary>
        public MachineOperationStackEntity Source { get; private set; }
        public MachineOperationStackRoundSettingEntity RoundSetting { get; private set; }

        [JsonConstructor]
        private SpecialMachineOperationStackEntity()
        {
            RoundSetting = new MachineOperationStackRoundSettingEntity();
        }

        /// <summary>
        /// Used by Clone: the copy keeps the same Source and PDF link and gets its own cloned
        /// rules.
        /// </summary>
        public SpecialMachineOperationStackEntity(SpecialMachineOperationStackEntity stack) : base(stack)
        {
            PDFSource = stack.PDFSource;
            Source = stack.Source;
            PriceTableType.Value = stack.PriceTableType.Value;
            RoundSetting = stack.RoundSetting.Clone();
        }

        /// <summary>
        /// When the argument's static type is MachineOperationStackEntity, C# picks this overload
        /// over the interface one. The row then keeps that entity as its Source and shares its PDF
        /// link.
        /// </summary>
        public SpecialMachineOperationStackEntity(MachineOperationStackEntity stack) : base(stack)
        {
            Source = stack;
            PriceTableType.Value = stack.PriceTableType.Value;
            RoundSetting = stack.RoundSetting.Clone();
            PDFSource = stack.PDFSource;
        }

        /// <summary>From any machine operation stack, as the special yardstick does: no source or PDF link, the stack's own type.</summary>
        public SpecialMachineOperationStackEntity(IMachineOperationStack stack) : base(stack)
        {
            // The stack's StackTypeElement object itself is taken, not a new element built from
            // its value as the typed constructors do.
            StackType = stack.StackType;
            PriceTableType.Value = stack.PriceTableType.Value;
            RoundSetting = stack.RoundSetting.Clone();
        }

        public SpecialMachineOperationStackEntity Clone() => new SpecialMachineOperationStackEntity(this);

        /// <summary>
        /// The current source's PDF link is moved onto the new source, replacing whatever link that
        /// row had; if there was no current source, the new one gets null. Passing null just clears
        /// Source. Example: old source with link P and new source N leads to N.PDFSource = P and
        /// Source = N.
        /// </summary>
        public void UpdateSource(MachineOperationStackEntity machineOperationStackEntity)
        {
            if (machineOperationStackEntity != null)
            {
                machineOperationStackEntity.PDFSource = Source?.PDFSource;
            }
            Source = machineOperationStackEntity;
        }
    }

    /// <summary>A construction package row whose price the user fixed as a lump sum.</summary>
    public sealed class SpecialConstructionPackageStackEntity : BranchStackEntity, ICloneable<SpecialConstructionPackageStackEntity>, IConstructionPackageStackCore
    {
        /// <summary>
        /// Read through Source, so it is null whenever there is no source row.
        /// </summary>
        public ConstructionPackageFormulaAddressEntity ConstructionPackageFormulaAddress => Source?.ConstructionPackageFormulaAddress;
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.SpecialConstructionPackage);
        public IPDFSource PDFSource { get; set; }
        public ConstructionPackageStackEntity Source { get; private set; }
        /// <summary>
        /// Starts empty; every constructor except the JSON one fills it with clones.
        /// </summary>
        public IEnumerable<ConstructionPackageDetailsStackRoundSettingEntity> RoundSettings { get; private set; } = Enumerable.Empty<ConstructionPackageDetailsStackRoundSettingEntity>();

        [JsonConstructor]
        private SpecialConstructionPackageStackEntity() { }

        /// <summary>
        /// Used by Clone: the copy shares Source and the PDF link and clones every detail rule.
        /// </summary>
        public SpecialConstructionPackageStackEntity(SpecialConstructionPackageStackEntity stack) : base(stack)
        {
            PDFSource = stack.PDFSource;
            Source = stack.Source;
            RoundSettings = stack.RoundSettings.Select(x => x.Clone()).ToArray();
        }

        /// <summary>
        /// Chosen over the interface overload when the argument is typed as
        /// ConstructionPackageStackEntity. The row keeps that entity as its Source and shares its
        /// PDF link.
        /// </summary>
        public SpecialConstructionPackageStackEntity(ConstructionPackageStackEntity stack) : base(stack)
        {
            Source = stack;
            PDFSource = stack.PDFSource;
            RoundSettings = stack.RoundSettings.Select(x => x.Clone()).ToArray();
        }

        /// <summary>From any construction package stack, as the special yardstick does: no source or PDF link, the stack's own type.</summary>
        public SpecialConstructionPackageStackEntity(IConstructionPackageStack stack) : base(stack)
        {
            // Takes the stack's own StackTypeElement object and leaves Source and PDFSource null.
            // The formula address therefore reads as null as well.
            StackType = stack.StackType;
            RoundSettings = stack.RoundSettings.Select(x => x.Clone()).ToArray();
        }

        public SpecialConstructionPackageStackEntity Clone() => new SpecialConstructionPackageStackEntity(this);

        /// <summary>
        /// Moves the current source's PDF link onto the new source before replacing it, exactly as
        /// in SpecialMachineOperationStackEntity.UpdateSource.
        /// </summary>
        public void UpdateSource(ConstructionPackageStackEntity constructionPackageStackEntity)
        {
            if (constructionPackageStackEntity != null)
            {
                constructionPackageStackEntity.PDFSource = Source?.PDFSource;
            }
            Source = constructionPackageStackEntity;
        }
    }

    /// <summary>What a basic unit price (基礎単価) row and a hand-made one share.</summary>
    public abstract class BasicUnitPriceBaseStackEntity : StackEntity, IBasicUnitPriceStack, IBasicUnitPriceCore
    {
        public BasicUnitPriceYearElement BasicUnitPriceYear { get; } = new BasicUnitPriceYearElement();
        public BasicUnitPriceMonthElement BasicUnitPriceMonth { get; } = new BasicUnitPriceMonthElement();
        public BasicUnitPriceRevisionElement BasicUnitPriceRevision { get; } = new BasicUnitPriceRevisionElement();
        public BasicUnitPriceCategoryCodeElement BasicUnitPriceCategoryCode { get; } = new BasicUnitPriceCategoryCodeElement(string.Empty);
        public BasicUnitPriceCodeElement BasicUnitPriceCode { get; } = new BasicUnitPriceCodeElement(string.Empty);
        /// <summary>
        /// Starts as StandardUnitPrice until a copy or caller sets another type.
        /// </summary>
        public UnitPriceTypeElement UnitPriceType { get; } = new UnitPriceTypeElement(Privizo.Types.UnitPriceType.StandardUnitPrice);
        /// <summary>
        /// A plain enum property, not an element. It is set by the constructors and copied as a
        /// value.
        /// </summary>
        public BasicUnitPriceType BasicUnitPriceType { get; set; }
        public AggregateCategoryCodeElement AggregateCategoryCode { get; } = new AggregateCategoryCodeElement(string.Empty);
        public UnitPriceElement SourceBaseUnitPrice { get; } = new UnitPriceElement(0);
        public UnitPriceElement BaseUnitPrice { get; } = new UnitPriceElement(0);
        /// <summary>
        /// Starts as null, unlike the other unit prices, which start at 0.
        /// </summary>
        public UnitPriceNullableElement InputUnitPrice { get; } = new UnitPriceNullableElement(null);
        public UpdateDateElement UpdateDate { get; } = new UpdateDateElement();
        public DocumentElement Document { get; } = new DocumentElement(string.Empty);
        public SelectionUnitPriceElement SelectionUnitPrice { get; } = new SelectionUnitPriceElement(string.Empty);
        public Element<bool> IsStandardUnitPrice { get; } = new Element<bool>(false);
        public Element<bool> IsMarketUnitPrice { get; } = new Element<bool>(false);
        public Element<bool> IsNotSiteClosingCorrectionTarget { get; } = new Element<bool>(false);
        public Element<bool> IsUnitConverted { get; } = new Element<bool>(false);
        /// <summary>The unit the record gives, to which a unit conversion returns.</summary>
        public UnitElement SourceUnit { get; } = new UnitElement(string.Empty);
        /// <summary>Whether the record has units it can be converted to.</summary>
        public Element<bool> HasConvertibleUnits { get; } = new Element<bool>(false);
        /// <summary>
        /// The factor starts at 1 and the formula at "{0}"; both are copied only from another
        /// entity of this kind.
        /// </summary>
        public Element<decimal> UnitConversionFactor { get; } = new Element<decimal>(1);
        public Element<string> UnitConversionRoundFormula { get; } = new Element<string>("{0}");
        public IPDFSource PDFSource { get; set; }
        public BasicUnitPriceLocationEntity Locations { get; set; }
        public IEnumerable<MarketUnitPriceSiteClosingCoefficientEntity> MarketUnitPriceSiteClosingCoefficients { get; set; } = Enumerable.Empty<MarketUnitPriceSiteClosingCoefficientEntity>();
        /// <summary>
        /// Has no starting value, so it is null until it is set or copied.
        /// </summary>
        public IEnumerable<BasicUnitPriceCodeElement> UsedRegistrationBasicUnitPriceCodes { get; set; }
        /// <summary>
        /// Has no starting value. The copy constructor clones it only when the source has one, so a
        /// null rule stays null.
        /// </summary>
        public BasicUnitPriceStackRoundSettingEntity RoundSetting { get; set; }

        protected BasicUnitPriceBaseStackEntity() { }

        /// <summary>
        /// Fields from IBasicUnitPriceStack are copied from any source. Selection unit price, unit
        /// conversion data, PDFSource and used registration codes are copied only from another
        /// BasicUnitPriceBaseStackEntity.
        /// </summary>
        protected BasicUnitPriceBaseStackEntity(IBasicUnitPriceStack stack) : base(stack)
        {
            BasicUnitPriceYear.Value = stack.BasicUnitPriceYear.Value;
            BasicUnitPriceMonth.Value = stack.BasicUnitPriceMonth.Value;
            BasicUnitPriceRevision.Value = stack.BasicUnitPriceRevision.Value;
            BasicUnitPriceCategoryCode.Value = stack.BasicUnitPriceCategoryCode.Value;
            BasicUnitPriceCode.Value = stack.BasicUnitPriceCode.Value;
            UnitPriceType.Value = stack.UnitPriceType.Value;
            SourceBaseUnitPrice.Value = stack.SourceBaseUnitPrice.Value;
            InputUnitPrice.Value = stack.InputUnitPrice.Value;
            // What the interface holds comes from any basic unit price stack (a price table selection too).
            BasicUnitPriceType = stack.BasicUnitPriceType;
            AggregateCategoryCode.Value = stack.AggregateCategoryCode.Value;
            BaseUnitPrice.Value = stack.BaseUnitPrice.Value;
            UpdateDate.Value = stack.UpdateDate.Value;
            Document.Value = stack.Document.Value;
            IsStandardUnitPrice.Value = stack.IsStandardUnitPrice.Value;
            IsMarketUnitPrice.Value = stack.IsMarketUnitPrice.Value;
            IsNotSiteClosingCorrectionTarget.Value = stack.IsNotSiteClosingCorrectionTarget.Value;
            // Locations and the site-closing coefficients are shared references, not copies.
            Locations = stack.Locations;
            MarketUnitPriceSiteClosingCoefficients = stack.MarketUnitPriceSiteClosingCoefficients;
            RoundSetting = stack.RoundSetting?.Clone();
            if (stack is BasicUnitPriceBaseStackEntity entity)
            {
                SelectionUnitPrice.Value = entity.SelectionUnitPrice.Value;
                IsUnitConverted.Value = entity.IsUnitConverted.Value;
                SourceUnit.Value = entity.SourceUnit.Value;
                HasConvertibleUnits.Value = entity.HasConvertibleUnits.Value;
                UnitConversionFactor.Value = entity.UnitConversionFactor.Value;
                UnitConversionRoundFormula.Value = entity.UnitConversionRoundFormula.Value;
                PDFSource = entity.PDFSource;
                // This sequence is shared with the source row, not copied.
                UsedRegistrationBasicUnitPriceCodes = entity.UsedRegistrationBasicUnitPriceCodes;
            }
        }
    }

    /// <summary>A basic unit price (基礎単価) row: from the master, the user's own list or a registered price.</summary>
    public class BasicUnitPriceStackEntity : BasicUnitPriceBaseStackEntity, ICloneable<BasicUnitPriceStackEntity>
    {
        /// <summary>
        /// Starts as BasicUnitPrice, but every public constructor overwrites it with a given or
        /// copied type.
        /// </summary>
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.BasicUnitPrice);

        [JsonConstructor]
        protected BasicUnitPriceStackEntity()
        {
        }

        /// <summary>
        /// With the default argument the row is a BasicUnitPrice. The document constructor below
        /// passes RegistrationBasicUnitPrice through this constructor.
        /// </summary>
        public BasicUnitPriceStackEntity(BasicUnitPriceType basicUnitPriceType, StackType stackType = Privizo.Types.StackType.BasicUnitPrice)
        {
            BasicUnitPriceType = basicUnitPriceType;
            StackType = new StackTypeElement(stackType);
        }

        /// <summary>
        /// Keeps the source's stack type value in a new element.
        /// </summary>
        public BasicUnitPriceStackEntity(IBasicUnitPriceStack stack) : base(stack)
        {
            StackType = new StackTypeElement(stack.StackType.Value);
        }

        /// <summary>
        /// A registered unit price read from a document: the line is its PDF source, the unit price
        /// fills the source and current base and unit prices, and a null correction keeps the default.
        /// </summary>
        public BasicUnitPriceStackEntity(XMLParserLibrary.Entities.TourokutankaEntity source, BasicUnitPriceType basicUnitPriceType, DisplayCodeElement displayCode, DisplayCodeElement displaySubCode,
            NameElement name, StandardNameElement standardName, UnitPriceElement unitPrice, UnitElement unit, SummaryElement summary, AggregateCategoryCodeElement aggregateCategoryCode,
            UpdateDateElement updateDate, UnitPriceCorrectionEntity unitPriceCorrection, bool isNotSiteClosingCorrectionTarget)
            : this(basicUnitPriceType, Privizo.Types.StackType.RegistrationBasicUnitPrice)
        {
            PDFSource = new Privizo.Core.Entities.PDFSource.RegistrationUnitPricePDFSourceEntity(source);
            DisplayCode.Value = displayCode.Value;
            DisplaySubCode.Value = displaySubCode.Value;
            Name.Value = name.Value;
            StandardName.Value = standardName.Value;
            // One unit price fills the source and current base unit price and the source and
            // current unit price, so all four agree until one of them is changed.
            SourceBaseUnitPrice.Value = unitPrice.Value;
            BaseUnitPrice.Value = unitPrice.Value;
            SourceUnitPrice.Value = unitPrice.Value;
            UnitPrice.Value = unitPrice.Value;
            Unit.Value = unit.Value;
            // The unit is also the source unit, so a later unit conversion has this unit to return
            // to.
            SourceUnit.Value = unit.Value;
            Summary.Value = summary.Value;
            AggregateCategoryCode.Value = aggregateCategoryCode.Value;
            UpdateDate.Value = updateDate.Value;
            UnitPriceCorrection = unitPriceCorrection ?? UnitPriceCorrection;
            // The flag is taken from the argument.
            IsNotSiteClosingCorrectionTarget.Value = isNotSiteClosingCorrectionTarget;
        }

        public BasicUnitPriceStackEntity Clone() => new BasicUnitPriceStackEntity(this);
    }

    /// <summary>A basic unit price row that the user entered or fixed by hand.</summary>
    public sealed class SpecialBasicUnitPriceStackEntity : BasicUnitPriceBaseStackEntity, ICloneable<SpecialBasicUnitPriceStackEntity>
    {
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.SpecialBasicUnitPrice);
        /// <summary>
        /// This is a reference to the row it was made from, kept by each Clone. It is null for a
        /// hand-made row.
        /// </summary>
        public BasicUnitPriceStackEntity Source { get; private set; }

        [JsonConstructor]
        private SpecialBasicUnitPriceStackEntity() { }

        /// <summary>
        /// A hand-made row with no Source and the type SpecialBasicUnitPrice. The aggregates are
        /// kept as passed in; ToSpecialBasicUnitPrice passes a fresh clone.
        /// </summary>
        public SpecialBasicUnitPriceStackEntity(IEnumerable<ExpenseKindAggregateEntity> expenseKindAggregates, BasicUnitPriceType basicUnitPriceType, string aggregateCategoryCode)
        {
            ExpenseKindAggregates = expenseKindAggregates;
            BasicUnitPriceType = basicUnitPriceType;
            AggregateCategoryCode.Value = aggregateCategoryCode;
        }

        /// <summary>
        /// Chosen over the interface overload when the argument is typed as
        /// BasicUnitPriceStackEntity. The row keeps that entity as its Source, and its StackType
        /// stays SpecialBasicUnitPrice.
        /// </summary>
        public SpecialBasicUnitPriceStackEntity(BasicUnitPriceStackEntity stack) : base(stack)
        {
            Source = stack;
        }

        /// <summary>From any basic unit price stack, as the special yardstick does: no source, the stack's own type.</summary>
        public SpecialBasicUnitPriceStackEntity(IBasicUnitPriceStack stack) : base(stack)
        {
            StackType = stack.StackType;
        }

        /// <summary>
        /// Private, so copies are made only through Clone, which keeps the same Source reference.
        /// </summary>
        private SpecialBasicUnitPriceStackEntity(SpecialBasicUnitPriceStackEntity stack) : base(stack)
        {
            Source = stack.Source;
        }

        public SpecialBasicUnitPriceStackEntity Clone() => new SpecialBasicUnitPriceStackEntity(this);
    }

    /// <summary>A row computed by the system from its siblings (sundry expense, rate detail, memo).</summary>
    public abstract class SystemUnitPriceStackEntity : StackEntity, ISystemUnitPriceStack
    {
        public BasicUnitPriceYearElement BasicUnitPriceYear { get; } = new BasicUnitPriceYearElement();
        public BasicUnitPriceMonthElement BasicUnitPriceMonth { get; } = new BasicUnitPriceMonthElement();
        public BasicUnitPriceRevisionElement BasicUnitPriceRevision { get; } = new BasicUnitPriceRevisionElement();
        public BasicUnitPriceCategoryCodeElement BasicUnitPriceCategoryCode { get; } = new BasicUnitPriceCategoryCodeElement(string.Empty);
        public BasicUnitPriceCodeElement BasicUnitPriceCode { get; } = new BasicUnitPriceCodeElement(string.Empty);
        /// <summary>
        /// Starts at 0 and is copied by value.
        /// </summary>
        public BasicUnitPriceTypeElement BasicUnitPriceType { get; } = new BasicUnitPriceTypeElement(0);
        public UpdateDateElement UpdateDate { get; } = new UpdateDateElement();
        public IPDFSource PDFSource { get; set; }
        public BasicUnitPriceLocationEntity Locations { get; set; }

        protected SystemUnitPriceStackEntity() { }

        /// <summary>
        /// The key and date are copied from any ISystemUnitPriceStack. PDFSource and Locations are
        /// copied only from another SystemUnitPriceStackEntity and are shared, not cloned.
        /// </summary>
        protected SystemUnitPriceStackEntity(ISystemUnitPriceStack stack) : base(stack)
        {
            BasicUnitPriceYear.Value = stack.BasicUnitPriceYear.Value;
            BasicUnitPriceMonth.Value = stack.BasicUnitPriceMonth.Value;
            BasicUnitPriceRevision.Value = stack.BasicUnitPriceRevision.Value;
            BasicUnitPriceCategoryCode.Value = stack.BasicUnitPriceCategoryCode.Value;
            BasicUnitPriceCode.Value = stack.BasicUnitPriceCode.Value;
            BasicUnitPriceType.Value = stack.BasicUnitPriceType.Value;
            UpdateDate.Value = stack.UpdateDate.Value;
            if (stack is SystemUnitPriceStackEntity entity)
            {
                PDFSource = entity.PDFSource;
                Locations = entity.Locations;
            }
        }
    }

    public abstract class SystemUnitPriceCalculateStackEntity : SystemUnitPriceStackEntity, ISystemUnitPriceCalculateStack
    {
        /// <summary>
        /// Both elements start empty or at 0 and are copied by value.
        /// </summary>
        public SundryExpenseNumberElement SundryExpenseNumber { get; } = new SundryExpenseNumberElement(0);
        public RateElement Rate { get; } = new RateElement(string.Empty);
        /// <summary>
        /// A plain bool that the copy constructor does not copy, so every copy and clone starts
        /// with it false.
        /// </summary>
        public bool IsChangeSundryExpenseNumber { get; set; }

        protected SystemUnitPriceCalculateStackEntity() { }

        protected SystemUnitPriceCalculateStackEntity(ISystemUnitPriceCalculateStack stack) : base(stack)
        {
            SundryExpenseNumber.Value = stack.SundryExpenseNumber.Value;
            Rate.Value = stack.Rate.Value;
        }
    }

    /// <summary>A sundry expense (雑材料など) row: a rate of its siblings' prices, or a rounding of them.</summary>
    public sealed class SundryExpenseStackEntity : SystemUnitPriceCalculateStackEntity, ISundryExpenseStack, ICloneable<SundryExpenseStackEntity>
    {
        /// <summary>
        /// Always SundryExpense, since no constructor replaces it.
        /// </summary>
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.SundryExpense);
        /// <summary>
        /// Starts at None. OtherRoundSettingEntity.GetApplySundryExpenseProcessType can turn
        /// RateRound into Rate when this is used.
        /// </summary>
        public SundryExpenseProcessTypeElement SundryExpenseProcessType { get; } = new SundryExpenseProcessTypeElement(Privizo.Types.SundryExpenseProcessType.None);

        [JsonConstructor]
        public SundryExpenseStackEntity() { }

        /// <summary>
        /// The process type is copied only when the source is a SundryExpenseStackEntity; from any
        /// other ISundryExpenseStack it stays None.
        /// </summary>
        public SundryExpenseStackEntity(ISundryExpenseStack stack) : base(stack)
        {
            if (stack is SundryExpenseStackEntity entity)
            {
                SundryExpenseProcessType.Value = entity.SundryExpenseProcessType.Value;
            }
        }

        public SundryExpenseStackEntity Clone() => new SundryExpenseStackEntity(this);
    }

    /// <summary>A rate detail (率明細) row: a rate picked from a master table by the amount it applies to.</summary>
    public sealed class RateDetailStackEntity : SystemUnitPriceCalculateStackEntity, ICloneable<RateDetailStackEntity>
    {
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.RateDetail);
        public RateDetailTypeElement RateDetailType { get; } = new RateDetailTypeElement();
        /// <summary>
        /// Starts at 0. Only the private copy used by Clone carries it over.
        /// </summary>
        public BasicUnitPriceSequenceElement BasicUnitPriceSequence { get; } = new BasicUnitPriceSequenceElement(0);

        [JsonConstructor]
        public RateDetailStackEntity() { }

        /// <summary>
        /// Builds a rate detail from another calculate row and the given type; the basic unit price
        /// sequence stays 0.
        /// </summary>
        public RateDetailStackEntity(ISystemUnitPriceCalculateStack stack, RateDetailType.EnumRateDetailType rateDetailType) : base(stack)
        {
            RateDetailType.Value = rateDetailType;
        }

        /// <summary>
        /// Used by Clone; copies the type and sequence on top of the calculate values.
        /// </summary>
        private RateDetailStackEntity(RateDetailStackEntity stack) : base(stack)
        {
            RateDetailType.Value = stack.RateDetailType.Value;
            BasicUnitPriceSequence.Value = stack.BasicUnitPriceSequence.Value;
        }

        public RateDetailStackEntity Clone() => new RateDetailStackEntity(this);
    }

    /// <summary>A note row without amounts of its own.</summary>
    public sealed class MemoStackEntity : SystemUnitPriceStackEntity, ICloneable<MemoStackEntity>
    {
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.Memo);

        [JsonConstructor]
        public MemoStackEntity() { }

        /// <summary>
        /// Copies only what SystemUnitPriceStackEntity copies, since a memo row has no fields of
        /// its own.
        /// </summary>
        public MemoStackEntity(ISystemUnitPriceStack stack) : base(stack) { }

        public MemoStackEntity Clone() => new MemoStackEntity(this);
    }

    /// <summary>An expense item of the estimate shown under the root: its name and price, nothing entered.</summary>
    public sealed class ExpenseItemStackEntity : StackEntity
    {
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.ExpenseItem);

        /// <summary>
        /// This is the only constructor, and it has no JSON constructor. The price is stored as the
        /// text decimal.ToString() gives, so 1500m becomes "1500".
        /// </summary>
        public ExpenseItemStackEntity(string name, decimal price)
        {
            Name.Value = name;
            Price.Value = price.ToString();
        }
    }

    /// <summary>A row read from a document that matched no known price, with its candidates.</summary>
    public sealed class UnknownStackEntity : StackEntity, IUnknownStack, ICloneable<UnknownStackEntity>
    {
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.Unknown);
        /// <summary>
        /// Starts empty. A copy shares the same candidate sequence with the source.
        /// </summary>
        public IEnumerable<IStack> CandidateStacks { get; set; } = Enumerable.Empty<IStack>();
        public IPDFSource PDFSource { get; set; }

        [JsonConstructor]
        public UnknownStackEntity() { }

        /// <summary>
        /// Candidates and the PDF link are taken only from an IUnknownStack source and are shared,
        /// not copied.
        /// </summary>
        public UnknownStackEntity(IStack stack) : base(stack)
        {
            if (stack is IUnknownStack unknown)
            {
                CandidateStacks = unknown.CandidateStacks;
                PDFSource = unknown.PDFSource;
            }
        }

        public UnknownStackEntity Clone() => new UnknownStackEntity(this);

        /// <summary>The row as a heading of the open estimate, with its names, corrections, aggregates and document line.</summary>
        public ClassificationStackEntity ToClassification()
        {
            // Reads the classification rules of the estimate open in CoreContext, so it needs an
            // open construction. The aggregates are cloned so the heading does not share them with
            // this row, and the heading gets a new StackId.
            var classification = new ClassificationStackEntity(CoreContext.Construction.RoundSetting.Classification, ExpenseKindAggregates.Clone().ToArray()) { PDFSource = PDFSource };
            return CopyTextInto(classification);
        }

        /// <summary>The row as a special yardstick of the default kind, keeping its quantity, unit and prices.</summary>
        public SpecialYardstickStackEntity ToSpecialYardstick()
        {
            // Always uses the Default price table type rules. If the estimate has no Default entry
            // and no yardstick rules at all, GetYardstickRoundSetting returns a new entry with
            // default rules.
            var yardstick = new SpecialYardstickStackEntity(CoreContext.Construction.RoundSetting.GetYardstickRoundSetting(Privizo.Types.PriceTableType.Default), ExpenseKindAggregates.Clone().ToArray())
            {
                PDFSource = PDFSource,
            };
            // Text is copied first and amounts second; the two copies touch different elements, so
            // their order does not change the result.
            return CopyAmountsInto(CopyTextInto(yardstick));
        }

        /// <summary>The row as a special basic unit price of the default aggregate category, whose base unit price is its unit price.</summary>
        public SpecialBasicUnitPriceStackEntity ToSpecialBasicUnitPrice()
        {
            // The aggregate category is the master data's default category, and the type is always
            // BasicUnitPrice.
            var basicUnitPrice = new SpecialBasicUnitPriceStackEntity(ExpenseKindAggregates.Clone().ToArray(), Privizo.Types.BasicUnitPriceType.BasicUnitPrice,
                CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.DefaultBasicUnitPriceAggregateCategoryCode)
            {
                PDFSource = PDFSource,
            };
            CopyAmountsInto(CopyTextInto(basicUnitPrice));
            // CopyAmountsInto does not touch base unit prices, so both are set from the unit price
            // here. Example: a unit price of 2400 gives a source base and a base unit price of
            // 2400.
            basicUnitPrice.SourceBaseUnitPrice.Value = UnitPrice.Value;
            basicUnitPrice.BaseUnitPrice.Value = UnitPrice.Value;
            return basicUnitPrice;
        }

        /// <summary>A special row keeps the display code as its notation code, as a copy into one does.</summary>
        private T CopyTextInto<T>(T target) where T : StackEntity
        {
            // Every target except a heading counts as special.
            var isSpecial = !(target is ClassificationStackEntity);
            target.DisplayCode.Value = isSpecial ? string.Empty : DisplayCode.Value;
            target.DisplaySubCode.Value = DisplaySubCode.Value;
            // Example: with display code "A-1" and an empty notation code, a special target gets
            // an empty display code and notation code "A-1", while a heading keeps display code
            // "A-1" and the empty notation code. A non-empty notation code is kept as it is for
            // both.
            target.NotationCode.Value = isSpecial && string.IsNullOrEmpty(NotationCode.Value) ? DisplayCode.Value : NotationCode.Value;
            target.Name.Value = Name.Value;
            target.StandardName.Value = StandardName.Value;
            target.Summary.Value = Summary.Value;
            target.Remarks.Value = Remarks.Value;
            target.Memo.Value = Memo.Value;
            target.IsSundryExpenseTargets.CopyFrom(IsSundryExpenseTargets);
            // Cloned corrections are added to the target's collection. Corrections it already
            // holds stay, so a target built with corrections ends up with both sets.
            Privizo.Common.Utility.CollectionExtension.AddRange(target.Corrections, Corrections.Clone());
            return target;
        }

        /// <summary>
        /// Copies unit, quantity, and each source and current pair of general unit price, unit
        /// price and price, so both values of every pair match this row.
        /// </summary>
        private T CopyAmountsInto<T>(T target) where T : StackEntity
        {
            target.Unit.Value = Unit.Value;
            target.Quantity.Value = Quantity.Value;
            target.SourceQuantity.Value = SourceQuantity.Value;
            target.SourceGeneralUnitPrice.Value = SourceGeneralUnitPrice.Value;
            target.GeneralUnitPrice.Value = GeneralUnitPrice.Value;
            target.SourceUnitPrice.Value = SourceUnitPrice.Value;
            target.UnitPrice.Value = UnitPrice.Value;
            target.SourcePrice.Value = SourcePrice.Value;
            target.Price.Value = Price.Value;
            return target;
        }
    }

    /// <summary>A row that adjusts the total of its parent by a fixed price.</summary>
    public sealed class AdjustmentPriceStackEntity : StackEntity, ICloneable<AdjustmentPriceStackEntity>
    {
        /// <summary>
        /// Always AdjustmentPrice; the copy constructor copies only the StackEntity part.
        /// </summary>
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.AdjustmentPrice);

        [JsonConstructor]
        public AdjustmentPriceStackEntity() { }

        public AdjustmentPriceStackEntity(IStack stack) : base(stack) { }

        public AdjustmentPriceStackEntity Clone() => new AdjustmentPriceStackEntity(this);
    }

    /// <summary>One line of a construction package's breakdown (its standard unit price, a rate, or an area's unit price).</summary>
    public abstract class ConstructionPackageDetailStackEntity : BaseStackEntity, IConstructionPackageDetailStack
    {
        /// <summary>
        /// Starts as ConstructionPackageDetails. The copy constructor replaces it with a new
        /// element holding the source's type value.
        /// </summary>
        public override StackTypeElement StackType { get; } = new StackTypeElement(Privizo.Types.StackType.ConstructionPackageDetails);
        public ConstructionPackageDetailTypeElement ConstructionPackageDetailType { get; } = new ConstructionPackageDetailTypeElement();
        public IPDFSource PDFSource { get; set; }

        protected ConstructionPackageDetailStackEntity() { }

        /// <summary>
        /// Copies type, detail type and a shared PDF link, but not StackId, so every copy gets a
        /// new id.
        /// </summary>
        protected ConstructionPackageDetailStackEntity(IConstructionPackageDetailStack stack) : base(stack)
        {
            StackType = new StackTypeElement(stack.StackType.Value);
            ConstructionPackageDetailType.Value = stack.ConstructionPackageDetailType.Value;
            PDFSource = stack.PDFSource;
        }
    }

    public sealed class ConstructionPackageDetailStandardUnitPriceStackEntity : ConstructionPackageDetailStackEntity, IConstructionPackageDetailStandardUnitPriceStack, ICloneable<ConstructionPackageDetailStandardUnitPriceStackEntity>
    {
        /// <summary>
        /// The standard unit price starts empty and the remarks start empty.
        /// </summary>
        public UnitPriceElement StandardUnitPrice { get; } = new UnitPriceElement(string.Empty);
        public RemarksElement Remarks { get; } = new RemarksElement(string.Empty);

        [JsonConstructor]
        private ConstructionPackageDetailStandardUnitPriceStackEntity() { }

        /// <summary>
        /// Both values are copied into this row's own elements.
        /// </summary>
        public ConstructionPackageDetailStandardUnitPriceStackEntity(IConstructionPackageDetailStandardUnitPriceStack stack) : base(stack)
        {
            StandardUnitPrice.Value = stack.StandardUnitPrice.Value;
            Remarks.Value = stack.Remarks.Value;
        }

        public ConstructionPackageDetailStandardUnitPriceStackEntity Clone() => new ConstructionPackageDetailStandardUnitPriceStackEntity(this);
    }

    public sealed class ConstructionPackageDetailRateStackEntity : ConstructionPackageDetailStackEntity, IConstructionPackageDetailRateStack, ICloneable<ConstructionPackageDetailRateStackEntity>
    {
        /// <summary>
        /// The constitution rate starts empty and is copied by value.
        /// </summary>
        public RateElement ConstitutionRate { get; } = new RateElement(string.Empty);

        [JsonConstructor]
        private ConstructionPackageDetailRateStackEntity() { }

        public ConstructionPackageDetailRateStackEntity(IConstructionPackageDetailRateStack stack) : base(stack)
        {
            ConstitutionRate.Value = stack.ConstitutionRate.Value;
        }

        public ConstructionPackageDetailRateStackEntity Clone() => new ConstructionPackageDetailRateStackEntity(this);
    }

    /// <summary>What an estimate area unit price line and a hand-fixed one share.</summary>
    public abstract class ConstructionPackageDetailEstimateAreaUnitPriceBaseStackEntity : ConstructionPackageDetailStackEntity, IConstructionPackageDetailEstimateAreaUnitPriceStack
    {
        public DisplayCodeElement DisplayCode { get; } = new DisplayCodeElement(string.Empty);
        public RateElement ConstitutionRate { get; } = new RateElement(string.Empty);
        public UnitPriceElement SourceStandardAreaUnitPrice { get; } = new UnitPriceElement(string.Empty);
        public UnitPriceElement StandardAreaUnitPrice { get; } = new UnitPriceElement(string.Empty);
        public UnitPriceElement SourceEstimateAreaUnitPrice { get; } = new UnitPriceElement(string.Empty);
        public UnitPriceElement EstimateAreaUnitPrice { get; } = new UnitPriceElement(string.Empty);
        /// <summary>
        /// StackExpenseKindAggregates is shared with the source in a copy, while
        /// ExpenseKindAggregates is cloned.
        /// </summary>
        public IEnumerable<StackExpenseKindAggregateItemEntity> StackExpenseKindAggregates { get; set; } = Enumerable.Empty<StackExpenseKindAggregateItemEntity>();
        public IEnumerable<ExpenseKindAggregateEntity> ExpenseKindAggregates { get; set; } = Enumerable.Empty<ExpenseKindAggregateEntity>();
        public FormulaElement FreeLoanMachineDisplayFormula { get; } = new FormulaElement(string.Empty);

        /// <summary>
        /// Computed, not saved. It is true when at least one aggregate is of the SuppliedGoods type
        /// and is selected, and false when the sequence is empty.
        /// </summary>
        [JsonIgnore]
        public bool IsSuppliedGoodsTarget => ExpenseKindAggregates.Any(x => x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.SuppliedGoods && x.IsSelected.Value);

        protected ConstructionPackageDetailEstimateAreaUnitPriceBaseStackEntity() { }

        /// <summary>
        /// Copies display code, rate, the source and current standard and estimate area unit
        /// prices, and the free-loan machine formula by value.
        /// </summary>
        protected ConstructionPackageDetailEstimateAreaUnitPriceBaseStackEntity(IConstructionPackageDetailEstimateAreaUnitPriceStack stack) : base(stack)
        {
            DisplayCode.Value = stack.DisplayCode.Value;
            ConstitutionRate.Value = stack.ConstitutionRate.Value;
            SourceStandardAreaUnitPrice.Value = stack.SourceStandardAreaUnitPrice.Value;
            StandardAreaUnitPrice.Value = stack.StandardAreaUnitPrice.Value;
            SourceEstimateAreaUnitPrice.Value = stack.SourceEstimateAreaUnitPrice.Value;
            EstimateAreaUnitPrice.Value = stack.EstimateAreaUnitPrice.Value;
            StackExpenseKindAggregates = stack.StackExpenseKindAggregates;
            // Cloned so that selecting an aggregate in the copy, which IsSuppliedGoodsTarget
            // reads, leaves the source as it is.
            ExpenseKindAggregates = stack.ExpenseKindAggregates.Clone();
            FreeLoanMachineDisplayFormula.Value = stack.FreeLoanMachineDisplayFormula.Value;
        }

    }

    public sealed class ConstructionPackageDetailEstimateAreaUnitPriceStackEntity : ConstructionPackageDetailEstimateAreaUnitPriceBaseStackEntity, ICloneable<ConstructionPackageDetailEstimateAreaUnitPriceStackEntity>
    {
        [JsonConstructor]
        private ConstructionPackageDetailEstimateAreaUnitPriceStackEntity() { }

        /// <summary>
        /// Only the base part is copied; this class adds no fields.
        /// </summary>
        public ConstructionPackageDetailEstimateAreaUnitPriceStackEntity(IConstructionPackageDetailEstimateAreaUnitPriceStack stack) : base(stack) { }

        public ConstructionPackageDetailEstimateAreaUnitPriceStackEntity Clone() => new ConstructionPackageDetailEstimateAreaUnitPriceStackEntity(this);
    }

    /// <summary>An area unit price line whose price the user fixed by hand.</summary>
    public sealed class SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity : ConstructionPackageDetailEstimateAreaUnitPriceBaseStackEntity, ICloneable<SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity>
    {
        /// <summary>
        /// This is a reference to the line it was made from, shared by each Clone.
        /// </summary>
        public ConstructionPackageDetailEstimateAreaUnitPriceStackEntity Source { get; private set; }

        [JsonConstructor]
        private SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity() { }

        /// <summary>
        /// The new line keeps the given line as its Source, and its values are copied by the base
        /// constructor.
        /// </summary>
        public SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity(ConstructionPackageDetailEstimateAreaUnitPriceStackEntity stack) : base(stack)
        {
            Source = stack;
        }

        /// <summary>
        /// Private, so copies are made only through Clone, which keeps the same Source.
        /// </summary>
        private SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity(SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity stack) : base(stack)
        {
            Source = stack.Source;
        }

        /// <summary>
        /// The current source's PDF link is put onto the new source, replacing that line's own link
        /// with null when there was no source before. Passing null only clears Source.
        /// </summary>
        public void UpdateSource(ConstructionPackageDetailEstimateAreaUnitPriceStackEntity source)
        {
            if (source != null)
            {
                source.PDFSource = Source?.PDFSource;
            }
            Source = source;
        }

        public SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity Clone() => new SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity(this);
    }
}
