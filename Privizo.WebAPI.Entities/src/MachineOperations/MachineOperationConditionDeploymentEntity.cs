/*
 * Records one deployed basic unit price for a machine operation under its version and category
 * keys. It names the target price table, condition and condition item, along with any text input.
 * It also holds the resulting basic unit price code, name, standard name, unit, quantity and unit
 * price.
 */
using System;

namespace Privizo.WebAPI.Entities.MachineOperations
{
    public class MachineOperationConditionDeploymentEntity : CommonColumnEntity
    {
        public string MachineOperationYear { get; set; }

        public string MachineOperationMonth { get; set; }

        public Int16 MachineOperationRevision { get; set; }

        public string MachineOperationOrdererCategoryCode { get; set; }

        public string MachineOperationStandardCategoryCode { get; set; }

        public string MachineOperationCode { get; set; }

        public string TargetPriceTableCode { get; set; }

        public string TargetPriceTableType { get; set; }

        public string TargetConditionCode { get; set; }

        public string TargetConditionItemCode { get; set; }

        public string TextInputValue { get; set; }

        public string BasicUnitPriceCode { get; set; }

        public string Name { get; set; }

        public string StandardName { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Quantity and UnitPrice are Decimal, so decimal fractions such as 2.5 stay exact.
        /// </summary>
        public Decimal Quantity { get; set; }

        public Decimal UnitPrice { get; set; }
    }
}
