/*
 * Holds a StackAreaType whose only constructor takes the value, so no instance exists without one;
 * Clone builds a copy from the current Value.
 */
using Newtonsoft.Json;
using Privizo.Common;
using Privizo.Types;
using System;

namespace Privizo.Core.Elements
{
    public class StackAreaTypeElement : BaseElement, ICloneable<StackAreaTypeElement>
    {
        private StackAreaType value;
        public StackAreaType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }
        [JsonConstructor]
        public StackAreaTypeElement(StackAreaType value) { this.Value = value; }
        public StackAreaTypeElement Clone() { return new StackAreaTypeElement(this.Value); }
        /// <summary>
        /// Gives the enum member's name.
        /// </summary>
        public override string ToString() { return this.Value.ToString(); }
    }
}
