/*
 * Holds a nullable decimal that bound views can change; the class is concrete and can be cloned.
 */
using Privizo.Common;
using System;

namespace Privizo.Core.Elements
{
    public class NullableDecimalValueBaseElement : BaseElement, ICloneable<NullableDecimalValueBaseElement>
    {
        private decimal? value;
        public decimal? Value
        {
            get { return value; }
            set { this.SetProperty(ref this.value, value); }
        }
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public NullableDecimalValueBaseElement() { }

        public NullableDecimalValueBaseElement(decimal? value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public NullableDecimalValueBaseElement Clone()
        {
            // Always builds this base type, so cloning a derived element yields a plain
            // NullableDecimalValueBaseElement with the same value.
            return new NullableDecimalValueBaseElement(Value);
        }
    }
}
