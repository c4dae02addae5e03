/*
 * Where a price sits in its master's category tree: the categories from the top down to it, and
 * its own node.
 */
using Privizo.Core.Elements;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.Location
{
    /// <summary>
    /// One entry of the category path that a location lists, pairing a node element with its
    /// location name element.
    /// </summary>
    public class LocationListItemEntity
    {
        public NodeElement Node { get; }
        public LocationNameElement LocationName { get; }

        [Newtonsoft.Json.JsonConstructor]
        public LocationListItemEntity(NodeElement node, LocationNameElement locationName)
        {
            Node = node;
            LocationName = locationName;
        }

        /// <summary>
        /// Builds new elements from the source's values, so the copy and the source hold no element
        /// object in common.
        /// </summary>
        public LocationListItemEntity(LocationListItemEntity source) : this(new NodeElement(source.Node.Value), new LocationNameElement(source.LocationName.Value)) { }
    }

    /// <summary>
    /// Holds the category path from the top down and the node being located; the derived entities
    /// add what identifies the master the path belongs to.
    /// </summary>
    public abstract class BaseLocationEntity
    {
        /// <summary>
        /// Starts as an empty sequence rather than null, so a location made with the protected
        /// parameterless constructor can be enumerated at once.
        /// </summary>
        public IEnumerable<LocationListItemEntity> Nodes { get; private set; } = Enumerable.Empty<LocationListItemEntity>();
        /// <summary>
        /// With no path given, the target node defaults to 0.
        /// </summary>
        public NodeElement TargetNode { get; private set; } = new NodeElement(0);

        protected BaseLocationEntity() { }

        protected BaseLocationEntity(IEnumerable<LocationListItemEntity> nodes, long targetNode)
        {
            // ToArray fixes the path at construction, so later changes to the caller's collection
            // do not show through; a null nodes argument throws ArgumentNullException here.
            Nodes = nodes.ToArray();
            TargetNode = new NodeElement(targetNode);
        }
    }

    /// <summary>
    /// Locates a basic unit price by its master's year, month and revision, its hierarchy category
    /// type, its category code and name, and its own code, together with the inherited path.
    /// </summary>
    public sealed class BasicUnitPriceLocationEntity : BaseLocationEntity
    {
        /// <summary>
        /// Each element starts as a new default instance, so an entity built without arguments has
        /// no null element properties.
        /// </summary>
        public BasicUnitPriceHierarchyCategoryTypeElement HierarchyCategoryType { get; private set; } = new BasicUnitPriceHierarchyCategoryTypeElement();
        public BasicUnitPriceYearElement BasicUnitPriceYear { get; private set; } = new BasicUnitPriceYearElement();
        public BasicUnitPriceMonthElement BasicUnitPriceMonth { get; private set; } = new BasicUnitPriceMonthElement();
        public BasicUnitPriceRevisionElement BasicUnitPriceRevision { get; private set; } = new BasicUnitPriceRevisionElement();
        public BasicUnitPriceCategoryCodeElement BasicUnitPriceCategoryCode { get; private set; } = new BasicUnitPriceCategoryCodeElement();
        public BasicUnitPriceCategoryNameElement BasicUnitPriceCategoryName { get; private set; } = new BasicUnitPriceCategoryNameElement();
        public BasicUnitPriceCodeElement BasicUnitPriceCode { get; private set; } = new BasicUnitPriceCodeElement();

        [Newtonsoft.Json.JsonConstructor]
        public BasicUnitPriceLocationEntity() { }

        /// <summary>
        /// Only the target node's Value reaches the base, which wraps it in a new NodeElement.
        /// </summary>
        public BasicUnitPriceLocationEntity(BasicUnitPriceHierarchyCategoryTypeElement hierarchyCategoryType, BasicUnitPriceYearElement basicUnitPriceYear,
            BasicUnitPriceMonthElement basicUnitPriceMonth, BasicUnitPriceRevisionElement basicUnitPriceRevision, BasicUnitPriceCategoryCodeElement basicUnitPriceCategoryCode,
            BasicUnitPriceCategoryNameElement basicUnitPriceCategoryName, BasicUnitPriceCodeElement basicUnitPriceCode, IEnumerable<LocationListItemEntity> nodes, NodeElement targetNode)
            : base(nodes, targetNode.Value)
        {
            HierarchyCategoryType = hierarchyCategoryType;
            BasicUnitPriceYear = basicUnitPriceYear;
            BasicUnitPriceMonth = basicUnitPriceMonth;
            BasicUnitPriceRevision = basicUnitPriceRevision;
            BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;
            BasicUnitPriceCategoryName = basicUnitPriceCategoryName;
            BasicUnitPriceCode = basicUnitPriceCode;
        }

        /// <summary>
        /// The copy takes each element's Clone, builds every path entry again through the
        /// LocationListItemEntity copy constructor, and wraps the target node in a new element.
        /// </summary>
        public BasicUnitPriceLocationEntity(BasicUnitPriceLocationEntity source)
            : this(source.HierarchyCategoryType.Clone(), source.BasicUnitPriceYear.Clone(), source.BasicUnitPriceMonth.Clone(), source.BasicUnitPriceRevision.Clone(),
                  source.BasicUnitPriceCategoryCode.Clone(), source.BasicUnitPriceCategoryName.Clone(), source.BasicUnitPriceCode.Clone(),
                  source.Nodes.Select(x => new LocationListItemEntity(x)).ToArray(), new NodeElement(source.TargetNode.Value))
        {
        }
    }

    /// <summary>The site-closing coefficient of a market unit price at one accomplishment level.</summary>
    public class MarketUnitPriceSiteClosingCoefficientEntity : Privizo.Common.ICloneable<MarketUnitPriceSiteClosingCoefficientEntity>
    {
        public string AccomplishCode { get; }
        public decimal Coefficient { get; }

        [Newtonsoft.Json.JsonConstructor]
        public MarketUnitPriceSiteClosingCoefficientEntity(string accomplishCode, decimal coefficient)
        {
            AccomplishCode = accomplishCode;
            Coefficient = coefficient;
        }

        /// <summary>
        /// Both properties are get-only, so a new instance with the same code and coefficient is
        /// enough for an independent copy.
        /// </summary>
        public MarketUnitPriceSiteClosingCoefficientEntity Clone() => new MarketUnitPriceSiteClosingCoefficientEntity(AccomplishCode, Coefficient);
    }
}
