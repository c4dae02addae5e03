/*
 * Describes a price table location as plain values: the year, month and revision of the price
 * table standard, the table's own year, month and revision, the orderer and standard category
 * codes, the price table code and its element type, plus the inherited node path and target node.
 * It keeps category codes only, not their names.
 */
using Privizo.Types;
using System;
using System.Collections.Generic;

namespace Privizo.Model.Location.Entities
{
    public sealed class PriceTableLocationPathEntity:BaseLocationPathEntity
    {
        public String PriceTableStandardYear { get; }


        public String PriceTableStandardMonth { get; }


        public Int16 PriceTableStandardRevision { get; }


        public String PriceTableYear { get; }


        public String PriceTableMonth { get; }


        public Int16 PriceTableRevision { get; }


        public String PriceTableOrdererCategoryCode { get; }


        public String PriceTableStandardCategoryCode { get; }


        public String PriceTableCode { get; }


        public PriceTableElementType PriceTableElementType { get; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PriceTableLocationPathEntity(
            String priceTableStandardYear,
            String priceTableStandardMonth,
            Int16 priceTableStandardRevision,
            String priceTableYear,
            String priceTableMonth,
            Int16 priceTableRevision,
            String priceTableOrdererCategoryCode,
            String priceTableStandardCategoryCode,
            String priceTableCode,
            PriceTableElementType priceTableElementType,
            IEnumerable<Int64> nodes,
            Int64 targetNode) : base(nodes, targetNode)
        {
            // Every string key must be non-null or the constructor throws. The two revisions and
            // the element type are value types and are stored as given, and the node list is
            // checked by the base constructor.
            this.PriceTableStandardYear = priceTableStandardYear ?? throw new ArgumentNullException();
            this.PriceTableStandardMonth = priceTableStandardMonth ?? throw new ArgumentNullException();
            this.PriceTableStandardRevision = priceTableStandardRevision;
            this.PriceTableYear = priceTableYear ?? throw new ArgumentNullException();
            this.PriceTableMonth = priceTableMonth ?? throw new ArgumentNullException();
            this.PriceTableRevision = priceTableRevision;
            this.PriceTableOrdererCategoryCode = priceTableOrdererCategoryCode ?? throw new ArgumentNullException();
            this.PriceTableStandardCategoryCode = priceTableStandardCategoryCode ?? throw new ArgumentNullException();
            this.PriceTableCode = priceTableCode ?? throw new ArgumentNullException();
            this.PriceTableElementType = priceTableElementType;
        }
    }
}
