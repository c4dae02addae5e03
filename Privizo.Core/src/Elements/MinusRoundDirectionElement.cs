/*
 * Holds a changeable RoundDirectionType, built from an int or the enum, and can be cloned.
 */
using Privizo.Common;
using Privizo.Types;
using System;

namespace Privizo.Core.Elements
{
    public class MinusRoundDirectionElement : BaseElement, ICloneable<MinusRoundDirectionElement>
    {
        private RoundDirectionType value;
        public RoundDirectionType Value
        {
            get { return value; }
            set { this.SetProperty(ref this.value, value); }
        }

        public MinusRoundDirectionElement(int value)
        {
            // The cast keeps any int, even one that names no defined member.
            this.Value = (RoundDirectionType)value;
        }

        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public MinusRoundDirectionElement(RoundDirectionType value)
        {
            Value = value;
        }

        public override string ToString()
        {
            // For an int-backed enum the hash code equals its number, so ToString gives back the
            // same number the int constructor takes.
            return Value.GetHashCode().ToString();
        }

        public MinusRoundDirectionElement Clone()
        {
            return new MinusRoundDirectionElement(this.Value);
        }
    }
}
