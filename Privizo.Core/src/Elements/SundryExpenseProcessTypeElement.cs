/*
 * Holds a SundryExpenseProcessType written through SetProperty; the parameterless constructor
 * leaves the enum at its default, and ToString gives the member name.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    public sealed class SundryExpenseProcessTypeElement : BaseElement
    {
        private SundryExpenseProcessType value;
        public SundryExpenseProcessType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }
        [JsonConstructor]
        public SundryExpenseProcessTypeElement() { }
        public SundryExpenseProcessTypeElement(SundryExpenseProcessType value) { this.Value = value; }
        public override string ToString() { return this.Value.ToString(); }
    }
}
