/*
 * Rounding method for significant digits, stored as a RoundMethodType, clonable, and printed as
 * its numeric code.
 */
using Newtonsoft.Json;
using Privizo.Common;
using Privizo.Types;
using System;

namespace Privizo.Core.Elements
{
    public class SignificantDigitsMethodElement : BaseElement, ICloneable<SignificantDigitsMethodElement>
    {
        private RoundMethodType value;
        public RoundMethodType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }
        [JsonConstructor]
        public SignificantDigitsMethodElement() { }
        /// <summary>
        /// The int is cast without checking, so values outside the defined members are kept.
        /// </summary>
        public SignificantDigitsMethodElement(int value) { this.Value = (RoundMethodType)value; }
        public SignificantDigitsMethodElement(RoundMethodType value) { this.Value = value; }
        /// <summary>
        /// Prints the underlying number rather than the member name, the same form the int
        /// constructor accepts.
        /// </summary>
        public override string ToString() { return ((int)this.Value).ToString(); }
        public SignificantDigitsMethodElement Clone() { return new SignificantDigitsMethodElement(this.Value); }
    }

    
}
