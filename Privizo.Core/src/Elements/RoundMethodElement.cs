/*
 * Rounding method held as a RoundMethodType that can be cloned.
 */
using Newtonsoft.Json;
using Privizo.Common;
using Privizo.Types;
using System;

namespace Privizo.Core.Elements
{
    public sealed class RoundMethodElement : BaseElement, ICloneable<RoundMethodElement>
    {
        private RoundMethodType value;
        public RoundMethodType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }
        [JsonConstructor]
        public RoundMethodElement() { }
        /// <summary>
        /// The cast does not check that the int names a defined member, so any int is stored.
        /// </summary>
        public RoundMethodElement(int value) { this.Value = (RoundMethodType)value; }
        public RoundMethodElement(RoundMethodType value) { this.Value = value; }
        /// <summary>
        /// Writes the underlying number rather than the member name, e.g. code 2 gives "2", so the
        /// text matches what the int constructor takes.
        /// </summary>
        public override string ToString() { return ((int)this.Value).ToString(); }
        public RoundMethodElement Clone() { return new RoundMethodElement(this.Value); }
    }
}
