/*
 * Yen-stop length as a YenStopLengthType, clonable and printed as its numeric code.
 */
using Newtonsoft.Json;
using Privizo.Common;
using Privizo.Types;
using System;

namespace Privizo.Core.Elements
{
    public class YenStopLengthElement : BaseElement, ICloneable<YenStopLengthElement>
    {
        private YenStopLengthType value;
        public YenStopLengthType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }
        [JsonConstructor]
        public YenStopLengthElement() { }

        /// <summary>
        /// The cast keeps any int, whether or not it is a defined member.
        /// </summary>
        public YenStopLengthElement(int value) { this.Value = (YenStopLengthType)value; }
        public YenStopLengthElement(YenStopLengthType value) { this.Value = value; }
        /// <summary>
        /// Writes the number, not the member name, so the text matches the int constructor's input.
        /// </summary>
        public override string ToString() { return ((int)this.Value).ToString(); }
        public YenStopLengthElement Clone() { return new YenStopLengthElement(this.Value); }
    }
}
