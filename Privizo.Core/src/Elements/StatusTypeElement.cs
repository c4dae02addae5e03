/*
 * Status as StatusType.EnumStatusType, set only at construction through a private setter, from the
 * enum or from an int cast without range checks.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    public class StatusTypeElement : BaseElement
    {
        public StatusType.EnumStatusType Value { get; private set; }
        [JsonConstructor]
        public StatusTypeElement() { }
        public StatusTypeElement(int value) { this.Value = (StatusType.EnumStatusType)value; }
        public StatusTypeElement(StatusType.EnumStatusType value) { this.Value = value; }
        public override string ToString() { return this.Value.ToString(); }
    }
}
