/*
 * Number of significant digits as an int; Clone returns a new instance with the same value, and no
 * range is enforced here.
 */
using Newtonsoft.Json;
using Privizo.Common;
using System;

namespace Privizo.Core.Elements
{
    public class SignificantDigitsLengthElement : IntValueBaseElement, ICloneable<SignificantDigitsLengthElement>
    {
        [JsonConstructor]
        public SignificantDigitsLengthElement() : base() { }
        public SignificantDigitsLengthElement(int value) : base(value) { }
        public SignificantDigitsLengthElement Clone() { return new SignificantDigitsLengthElement(this.Value); }
    }
}
