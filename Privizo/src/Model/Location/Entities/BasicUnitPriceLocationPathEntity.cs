/*
 * Describes a basic unit price location as plain values: the hierarchy category type, the year,
 * month, revision and category code that key the category, the unit price code, and the inherited
 * node path and target node.
 */
using Privizo.Types;
using System;
using System.Collections.Generic;

namespace Privizo.Model.Location.Entities
{
    public sealed class BasicUnitPriceLocationPathEntity:BaseLocationPathEntity
    {
        public BasicUnitPriceHierarchyCategoryType HierarchyCategoryType { get; }


        public string BasicUnitPriceYear { get; }


        public string BasicUnitPriceMonth { get; }


        public Int16 BasicUnitPriceRevision { get; }


        public string BasicUnitPriceCategoryCode { get; }


        public string BasicUnitPriceCode { get; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BasicUnitPriceLocationPathEntity(
            BasicUnitPriceHierarchyCategoryType hierarchyCategoryType,
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            Int16 basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string basicUnitPriceCode,
            IEnumerable<Int64> nodes,
            Int64 targetNode) : base(nodes, targetNode)
        {
            // All four string keys must be non-null or the constructor throws; the hierarchy
            // category type and the revision are value types and are stored as given.
            this.HierarchyCategoryType = hierarchyCategoryType;
            this.BasicUnitPriceYear = basicUnitPriceYear ?? throw new ArgumentNullException();
            this.BasicUnitPriceMonth = basicUnitPriceMonth ?? throw new ArgumentNullException();
            this.BasicUnitPriceRevision = basicUnitPriceRevision;
            this.BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode ?? throw new ArgumentNullException();
            this.BasicUnitPriceCode = basicUnitPriceCode ?? throw new ArgumentNullException();
        }
    }
}
