/*
 * Rounding method used for the yen stop, a RoundMethodType that can be cloned and prints as its
 * numeric code.
 */
using Newtonsoft.Json;
using Privizo.Common;
using Privizo.Types;
using System;

namespace Privizo.Core.Elements
{
    public class YenStopMethodElement : BaseElement, ICloneable<YenStopMethodElement>
    {
        private RoundMethodType value;
        public RoundMethodType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }

        [JsonConstructor]
        public YenStopMethodElement() { }

        /// <summary>
        /// Any int is cast and stored, whether or not RoundMethodType defines it.
        /// </summary>
        public YenStopMethodElement(int value) { this.Value = (RoundMethodType)value; }
        public YenStopMethodElement(RoundMethodType value) { this.Value = value; }
        /// <summary>
        /// A value with code 1 prints as "1", the same form the int constructor takes.
        /// </summary>
        public override string ToString() { return ((int)this.Value).ToString(); }
        public YenStopMethodElement Clone() { return new YenStopMethodElement(this.Value); }
    }
}
