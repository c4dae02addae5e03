/*
 * Deployment row of a construction package. It links a target price table, condition and item to a
 * basic unit price code, and carries a name, a standard name, a unit, a decimal quantity and a
 * decimal unit price.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageConditionDeploymentDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string ConstructionPackageCode { get; set; }
        public string TargetPriceTableCode { get; set; }
        /// <summary>
        /// A string, unlike the short type fields on the basic unit price entities.
        /// </summary>
        public string TargetPriceTableType { get; set; }
        public string TargetConditionCode { get; set; }
        public string TargetConditionItemCode { get; set; }
        public string TextInputValue { get; set; }
        public string BasicUnitPriceCode { get; set; }
        public string Name { get; set; }
        public string StandardName { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Quantity and UnitPrice are separate decimals; nothing in this class multiplies them.
        /// </summary>
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
    }
}
