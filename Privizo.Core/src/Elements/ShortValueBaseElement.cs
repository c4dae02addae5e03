/*
 * Base for short-valued elements; the public Value setter routes through SetProperty and ToString
 * prints the number, so 7 becomes "7".
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public abstract class ShortValueBaseElement : BaseElement
    {
        private short value;
        public short Value
        {
            get => this.value; set => this.SetProperty(ref this.value, value);
        }

        [JsonConstructor]
        public ShortValueBaseElement() { }
        public ShortValueBaseElement(short value) { this.Value = value; }
        public override string ToString() { return this.Value.ToString(); }
    }
}
