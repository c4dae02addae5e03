/*
 * Update timestamp held as a DateTime through SetProperty; ToString uses the current culture's
 * default date and time format.
 */
using Newtonsoft.Json;
using System;

namespace Privizo.Core.Elements
{
    public class UpdateDateElement : BaseElement
    {
        private DateTime value;
        public DateTime Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }
        [JsonConstructor]
        public UpdateDateElement() { }
        public UpdateDateElement(DateTime value) { this.Value = value; }
        public override string ToString() { return this.Value.ToString(); }
    }
}
