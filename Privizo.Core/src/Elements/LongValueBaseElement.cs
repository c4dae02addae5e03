/*
 * Base for long-valued elements: Value changes go through SetProperty, and ToString gives plain
 * decimal text.
 */
namespace Privizo.Core.Elements
{
    public abstract class LongValueBaseElement : BaseElement
    {
        private long value;
        public long Value
        {
            get { return value; }
            set { this.SetProperty(ref this.value, value); }
        }

        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public LongValueBaseElement()
        {
        }

        public LongValueBaseElement(long value)
        {
            // Assigned through the property, so derived constructors see the value already stored.
            Value = value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
