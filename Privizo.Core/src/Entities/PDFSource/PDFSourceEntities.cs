/*
 * Where a row of an estimate made from an imported document came from: the breakdown line of a
 * heading, the price table (with its conditions), a unit price line, or a registered unit price.
 */
using Privizo.Core.Interfaces.PDFSource;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Interfaces;

namespace Privizo.Core.Entities.PDFSource
{
    /// <summary>The source of the estimate as a whole.</summary>
    public class ConstructionPDFSourceEntity
    {
        /// <summary>
        /// Starts as an empty sequence, so an estimate with no imported files can be enumerated
        /// without a null check.
        /// </summary>
        public IEnumerable<string> SourceFiles { get; set; } = Enumerable.Empty<string>();
    }

    /// <summary>
    /// A classification comes either from a breakdown line (UchiwakeEntity, set only by a
    /// constructor) or from a price table (DaikahyouEntity, which also has a setter). When it is
    /// built from a table alone, UchiwakeEntity stays null.
    /// </summary>
    public class ClassificationPDFSourceEntity : IPDFSource
    {
        public UchiwakeEntity UchiwakeEntity { get; }
        public DaikahyouEntity DaikahyouEntity { get; set; }

        /// <summary>
        /// Only the breakdown line goes through this constructor. The price table has a public
        /// setter, so the deserializer fills it afterwards through the property.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ClassificationPDFSourceEntity(UchiwakeEntity uchiwakeEntity)
        {
            UchiwakeEntity = uchiwakeEntity;
        }

        /// <summary>A classification made from a price table of the document, with no breakdown line.</summary>
        public ClassificationPDFSourceEntity(DaikahyouEntity daikahyouEntity)
        {
            DaikahyouEntity = daikahyouEntity;
        }

        /// <summary>
        /// Source must not be null. The breakdown line passes through the JSON constructor, and the
        /// table is set afterwards, so a copy of a table-only source gets a null breakdown line and
        /// the source's table.
        /// </summary>
        public ClassificationPDFSourceEntity(ClassificationPDFSourceEntity source) : this(source.UchiwakeEntity)
        {
            DaikahyouEntity = source.DaikahyouEntity;
        }
    }

    public class PriceTablePDFSourceEntity : IPDFSource
    {
        public IGridContentsCoreEntity GridContentsCoreFromParent { get; set; }
        /// <summary>
        /// When DaikahyouEntity or its grid contents is null, PDFConditions gives an empty sequence
        /// instead of throwing. This covers rows built with the single-argument constructor below.
        /// </summary>
        public DaikahyouEntity DaikahyouEntity { get; }

        /// <summary>The conditions printed with the price table.</summary>
        public IEnumerable<PDFConditionEntity> PDFConditions => DaikahyouEntity?.GridContentsEntity?.ConditionEntities ?? Enumerable.Empty<PDFConditionEntity>();

        [Newtonsoft.Json.JsonConstructor]
        public PriceTablePDFSourceEntity(IGridContentsCoreEntity gridContentsCoreFromParent, DaikahyouEntity daikahyouEntity)
        {
            GridContentsCoreFromParent = gridContentsCoreFromParent;
            DaikahyouEntity = daikahyouEntity;
        }

        /// <summary>A row of the price table's document (memo, sundry expense, rate detail, unknown) that has its line but no table of its own.</summary>
        public PriceTablePDFSourceEntity(IGridContentsCoreEntity gridContentsCoreFromParent) : this(gridContentsCoreFromParent, null) { }

        /// <summary>
        /// Passes both values on; later setting GridContentsCoreFromParent on either object does
        /// not change the other's property.
        /// </summary>
        public PriceTablePDFSourceEntity(PriceTablePDFSourceEntity source) : this(source.GridContentsCoreFromParent, source.DaikahyouEntity) { }
    }

    public class UnitPricePDFSourceEntity : IPDFSource
    {
        /// <summary>
        /// This has a setter as well as a constructor parameter, so the line can be replaced after
        /// the source is made.
        /// </summary>
        public IGridContentsCoreEntity GridContentsCoreFromParent { get; set; }

        [Newtonsoft.Json.JsonConstructor]
        public UnitPricePDFSourceEntity(IGridContentsCoreEntity gridContentsCoreFromParent)
        {
            GridContentsCoreFromParent = gridContentsCoreFromParent;
        }

        public UnitPricePDFSourceEntity(UnitPricePDFSourceEntity source) : this(source.GridContentsCoreFromParent) { }
    }

    public class RegistrationUnitPricePDFSourceEntity : IPDFSource
    {
        public TourokutankaEntity TourokutankaEntity { get; }
        /// <summary>
        /// The line is not a JSON constructor parameter; the deserializer sets it through its
        /// setter after construction. The registered unit price itself is fixed once built.
        /// </summary>
        public IGridContentsCoreEntity GridContentsCoreFromParent { get; set; }

        [Newtonsoft.Json.JsonConstructor]
        public RegistrationUnitPricePDFSourceEntity(TourokutankaEntity tourokutankaEntity)
        {
            TourokutankaEntity = tourokutankaEntity;
        }

        /// <summary>
        /// Takes the registered unit price through the JSON constructor and then sets the line, so
        /// both values match the source.
        /// </summary>
        public RegistrationUnitPricePDFSourceEntity(RegistrationUnitPricePDFSourceEntity source) : this(source.TourokutankaEntity)
        {
            GridContentsCoreFromParent = source.GridContentsCoreFromParent;
        }
    }

    /// <summary>What the import used of the document.</summary>
    public class PDFImportingOption
    {
        public bool IsExpenseKindConditionMatching { get; }
        public bool IsPriceTableSearching { get; }
        public bool IsPriceTableConditionMatching { get; }
        public bool IsExpenseAggregateCorrectionMatching { get; }
        public bool IsSameConditionSetConditionLink { get; }
        public bool IsSiteClosingCorrectionStateMatching { get; }
        public bool IsUnitEmptyToMemo { get; }

        /// <summary>
        /// The options are get-only, so after this constructor every option stays false for the
        /// life of the object.
        /// </summary>
        public PDFImportingOption() { }

        /// <summary>
        /// Because the class has two constructors, this attribute tells Newtonsoft which one to
        /// use, so each saved option is read back into its property.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public PDFImportingOption(bool isExpenseKindConditionMatching, bool isPriceTableSearching, bool isPriceTableConditionMatching, bool isExpenseAggregateCorrectionMatching,
            bool isSameConditionSetConditionLink, bool isSiteClosingCorrectionStateMatching, bool isUnitEmptyToMemo)
        {
            IsExpenseKindConditionMatching = isExpenseKindConditionMatching;
            IsPriceTableSearching = isPriceTableSearching;
            IsPriceTableConditionMatching = isPriceTableConditionMatching;
            IsExpenseAggregateCorrectionMatching = isExpenseAggregateCorrectionMatching;
            IsSameConditionSetConditionLink = isSameConditionSetConditionLink;
            IsSiteClosingCorrectionStateMatching = isSiteClosingCorrectionStateMatching;
            IsUnitEmptyToMemo = isUnitEmptyToMemo;
        }
    }
}
