/*
 * Base for bool-valued elements: Value changes go through SetProperty.
 */
namespace Privizo.Core.Elements
{
    public abstract class BoolValueBaseElement : BaseElement
    {
        private bool value;
        public bool Value
        {
            get { return value; }
            set { this.SetProperty(ref this.value, value); }
        }

        [Newtonsoft.Json.JsonConstructor]
        public BoolValueBaseElement()
        {
        }

        public BoolValueBaseElement(bool value)
        {
            Value = value;
        }

        /// <summary>
        /// A database flag: any value other than 0 is true.
        /// </summary>
        public BoolValueBaseElement(int value) : this(value != 0)
        {
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
