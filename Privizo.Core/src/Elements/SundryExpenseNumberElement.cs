/*
 * Sundry expense number as an int; Clone makes a new instance from the current Value.
 */
using Newtonsoft.Json;
using Privizo.Common;
using System;

namespace Privizo.Core.Elements
{
    public sealed class SundryExpenseNumberElement : IntValueBaseElement, ICloneable<SundryExpenseNumberElement>
    {
        [JsonConstructor]
        public SundryExpenseNumberElement() { }
        public SundryExpenseNumberElement(int value) : base(value) { this.Value = value; }
        public SundryExpenseNumberElement Clone() { return new SundryExpenseNumberElement(this.Value); }
    }
}
