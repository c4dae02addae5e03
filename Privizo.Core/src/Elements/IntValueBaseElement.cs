/*
 * Base for int-valued elements: Value is set through SetProperty and written as plain decimal
 * text.
 */
namespace Privizo.Core.Elements
{
    public abstract class IntValueBaseElement : BaseElement
    {
        private int value;
        public int Value
        {
            get { return value; }
            set { this.SetProperty(ref this.value, value); }
        }

        [Newtonsoft.Json.JsonConstructor]
        public IntValueBaseElement()
        {
        }

        public IntValueBaseElement(int value)
        {
            // Derived constructors run after this assignment, so their checks see a value that is
            // already stored.
            Value = value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
