/*
 * Describes where a price table sits in a location tree, on top of the node list and target node
 * kept by BaseLocationEntity. Each attribute is held in its own element wrapper, and every
 * constructor leaves all of them non-null. Entities are built three ways. JSON uses the
 * parameterless constructor. Code uses the full constructor. A copy goes through the copy
 * constructor, which calls the full one with fresh wrappers.
 */
using Privizo.Core.Elements;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.Location
{
    public sealed class PriceTableLocationEntity : BaseLocationEntity
    {
        /// <summary>
        /// Private setters mean only this class can swap these element objects. Each one starts as
        /// a default-constructed element, so an entity built by the parameterless constructor never
        /// holds null here.
        /// </summary>
        public PriceTableStandardYearElement PriceTableStandardYear { get; private set; } = new PriceTableStandardYearElement();
        public PriceTableStandardMonthElement PriceTableStandardMonth { get; private set; } = new PriceTableStandardMonthElement();
        public PriceTableStandardRevisionElement PriceTableStandardRevision { get; private set; } = new PriceTableStandardRevisionElement();

        /// <summary>
        /// These year, month and revision elements are stored apart from the standard ones above,
        /// so the two sets can hold different values.
        /// </summary>
        public PriceTableYearElement PriceTableYear { get; private set; } = new PriceTableYearElement();
        public PriceTableMonthElement PriceTableMonth { get; private set; } = new PriceTableMonthElement();
        public PriceTableRevisionElement PriceTableRevision { get; private set; } = new PriceTableRevisionElement();

        /// <summary>
        /// The code and name of each category pair are separate elements and are set independently
        /// of each other.
        /// </summary>
        public PriceTableOrdererCategoryCodeElement PriceTableOrdererCategoryCode { get; private set; } = new PriceTableOrdererCategoryCodeElement();
        public PriceTableOrdererCategoryNameElement PriceTableOrdererCategoryName { get; private set; } = new PriceTableOrdererCategoryNameElement();

        public PriceTableStandardCategoryCodeElement PriceTableStandardCategoryCode { get; private set; } = new PriceTableStandardCategoryCodeElement();
        public PriceTableStandardCategoryNameElement PriceTableStandardCategoryName { get; private set; } = new PriceTableStandardCategoryNameElement();

        public PriceTableCodeElement PriceTableCode { get; private set; } = new PriceTableCodeElement();

        /// <summary>
        /// Defaults to CreateByUser, so an entity made by the parameterless constructor starts out
        /// as user-created.
        /// </summary>
        public PriceTableElementTypeElement PriceTableElementType { get; private set; } = new PriceTableElementTypeElement(Privizo.Types.PriceTableElementType.CreateByUser);
        
        /// <summary>
        /// Marked for Newtonsoft.Json so it uses this empty constructor instead of the full one;
        /// every element keeps its default instance.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor()]
        public PriceTableLocationEntity() { }
        /// <summary>
        /// The base call runs before the body, so nodes and targetNode.Value reach
        /// BaseLocationEntity first. A null targetNode therefore throws NullReferenceException
        /// there, before any of the null checks below.
        /// </summary>
        public PriceTableLocationEntity(
            PriceTableStandardYearElement priceTableStandardYear
            , PriceTableStandardMonthElement priceTableStandardMonth
            , PriceTableStandardRevisionElement priceTableStandardRevision
            , PriceTableYearElement priceTableYear
            , PriceTableMonthElement priceTableMonth
            , PriceTableRevisionElement priceTableRevision
            , PriceTableOrdererCategoryCodeElement priceTableOrdererCategoryCode
            , PriceTableOrdererCategoryNameElement priceTableOrdererCategoryName
            , PriceTableStandardCategoryCodeElement priceTableStandardCategoryCode
            , PriceTableStandardCategoryNameElement priceTableStandardCategoryName
            , PriceTableCodeElement priceTableCode
            , PriceTableElementTypeElement priceTableElementType
            , IEnumerable<LocationListItemEntity> nodes
            , NodeElement targetNode
            ) : base(nodes, targetNode.Value)
        {
            // Every element must be non-null. The first null met throws ArgumentNullException, and
            // the object is not created.
            PriceTableStandardYear = priceTableStandardYear ?? throw new ArgumentNullException();
            PriceTableStandardMonth = priceTableStandardMonth ?? throw new ArgumentNullException();
            PriceTableStandardRevision = priceTableStandardRevision ?? throw new ArgumentNullException();

            PriceTableYear = priceTableYear ?? throw new ArgumentNullException();
            PriceTableMonth = priceTableMonth ?? throw new ArgumentNullException();
            PriceTableRevision = priceTableRevision ?? throw new ArgumentNullException();

            PriceTableOrdererCategoryCode = priceTableOrdererCategoryCode ?? throw new ArgumentNullException();
            PriceTableOrdererCategoryName = priceTableOrdererCategoryName ?? throw new ArgumentNullException();

            PriceTableStandardCategoryCode = priceTableStandardCategoryCode ?? throw new ArgumentNullException();
            PriceTableStandardCategoryName = priceTableStandardCategoryName ?? throw new ArgumentNullException();

            PriceTableCode = priceTableCode ?? throw new ArgumentNullException();

            PriceTableElementType = priceTableElementType ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Copies source by building a new wrapper from each element's Value and a new
        /// LocationListItemEntity from each node, so the copy shares no wrapper or node object with
        /// source. ToArray runs the node copies at once instead of keeping a lazy query tied to
        /// source.Nodes. A null source throws NullReferenceException.
        /// </summary>
        public PriceTableLocationEntity(PriceTableLocationEntity source) : this(
                priceTableStandardYear: new PriceTableStandardYearElement(source.PriceTableStandardYear.Value)
                , priceTableStandardMonth: new PriceTableStandardMonthElement(source.PriceTableStandardMonth.Value)
                , priceTableStandardRevision: new PriceTableStandardRevisionElement(source.PriceTableStandardRevision.Value)

                , priceTableYear: new PriceTableYearElement(source.PriceTableYear.Value)
                , priceTableMonth: new PriceTableMonthElement(source.PriceTableMonth.Value)
                , priceTableRevision: new PriceTableRevisionElement(source.PriceTableRevision.Value)

                , priceTableOrdererCategoryCode: new PriceTableOrdererCategoryCodeElement(source.PriceTableOrdererCategoryCode.Value)
                , priceTableOrdererCategoryName: new PriceTableOrdererCategoryNameElement(source.PriceTableOrdererCategoryName.Value)

                , priceTableStandardCategoryCode: new PriceTableStandardCategoryCodeElement(source.PriceTableStandardCategoryCode.Value)
                , priceTableStandardCategoryName: new PriceTableStandardCategoryNameElement(source.PriceTableStandardCategoryName.Value)

                , priceTableCode: new PriceTableCodeElement(source.PriceTableCode.Value)

                , priceTableElementType: new PriceTableElementTypeElement(source.PriceTableElementType.Value)

                , nodes: source.Nodes.Select(x => new LocationListItemEntity(x)).ToArray()
                , targetNode: new NodeElement(source.TargetNode.Value)
            )
        { }
    }
}
