/*
 * Base for string elements: Value is virtual and written through SetProperty, and ToString returns
 * Value itself, so it gives null when Value is null.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public abstract class StringValueBaseElement : BaseElement
    {
        private string value;
        public virtual string Value
        {
            get => this.value; set => this.SetProperty(ref this.value, value);
        }

        [JsonConstructor]
        public StringValueBaseElement() { }

        public StringValueBaseElement(string value)
        {
            this.Value = value;
        }
        public override string ToString() { return this.Value; }
    }
}
