/*
 * Holds a ConditionInputType fixed at construction and writes it out as the enum member name.
 */
using Privizo.Types;

namespace Privizo.Core.Elements
{
    public class InputTypeElement : BaseElement
    {
        public ConditionInputType Value { get; }

        [Newtonsoft.Json.JsonConstructor]
        public InputTypeElement(string value)
        {
            // JSON supplies the name text, and ToEnum is given NotSet as its default.
            Value = EnumExtension.ToEnum(value, ConditionInputType.NotSet);
        }
        public InputTypeElement(ConditionInputType value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
