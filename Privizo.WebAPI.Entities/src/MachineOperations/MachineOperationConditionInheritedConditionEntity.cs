/*
 * Links one condition item of a machine operation to the condition item it inherits from. That
 * item is given by price table type and code, condition code and item code. Unlike the other
 * condition rows, this one carries no version or category keys.
 */
namespace Privizo.WebAPI.Entities.MachineOperations
{
    public class MachineOperationConditionInheritedConditionEntity
    {
        public string MachineOperationCode { get; set; }

        public string ConditionCode { get; set; }

        public string ConditionItemCode { get; set; }

        public string InheritedPriceTableType { get; set; }

        public string InheritedPriceTableCode { get; set; }

        public string InheritedConditionCode { get; set; }

        public string InheritedConditionItemCode { get; set; }
    }
}
