/*
 * Base for elements holding a short that may be null, with changes sent through SetProperty.
 */
namespace Privizo.Core.Elements
{
    public abstract class NullableShortValueBaseElement : BaseElement
    {
        private short? value;
        public short? Value
        {
            get { return value; }
            set { this.SetProperty(ref this.value, value); }
        }

        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public NullableShortValueBaseElement()
        {
        }

        public NullableShortValueBaseElement(short? value)
        {
            // Assigned through the property, so construction takes the same path as later edits.
            Value = value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
