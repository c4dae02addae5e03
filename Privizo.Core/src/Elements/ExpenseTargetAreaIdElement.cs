/*
 * Holds the Guid identifying an expense target area, notifies bound views when it changes, and
 * writes the Guid in its standard text form.
 */
using System;

namespace Privizo.Core.Elements
{
    public sealed class ExpenseTargetAreaIdElement : BaseElement
    {
        private Guid value;
        public Guid Value
        {
            get { return value; }
            set { this.SetProperty(ref this.value, value); }
        }

        [Newtonsoft.Json.JsonConstructor]
        public ExpenseTargetAreaIdElement()
        {
        }

        public ExpenseTargetAreaIdElement(Guid value)
        {
            // Assigned through the property, so the constructor also goes through SetProperty.
            Value = value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
