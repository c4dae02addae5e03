/*
 * Holds a StackViewType; the only constructor takes the value, later changes go through
 * SetProperty, and ToString gives the member name.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    public sealed class StackViewTypeElement : BaseElement
    {
        private StackViewType value;
        public StackViewType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }
        [JsonConstructor]
        public StackViewTypeElement(StackViewType value) { this.Value = value; }
        public override string ToString() { return this.Value.ToString(); }
    }
}
