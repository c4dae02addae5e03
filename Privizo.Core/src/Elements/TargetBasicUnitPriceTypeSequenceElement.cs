/*
 * Sequence number of a target basic unit price type, stored as an int with no range check.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class TargetBasicUnitPriceTypeSequenceElement : IntValueBaseElement
    {
        [JsonConstructor]
        public TargetBasicUnitPriceTypeSequenceElement() { }
        public TargetBasicUnitPriceTypeSequenceElement(int value) : base(value) { }
    }
}
