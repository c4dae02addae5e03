/*
 * Holds a ReportDocumentViewType and has no parameterless constructor, so every instance,
 * deserialized ones included, is built with an explicit value.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    public class ReportDocumentViewTypeElement : BaseElement
    {
        private ReportDocumentViewType value;
        public ReportDocumentViewType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }
        [JsonConstructor]
        public ReportDocumentViewTypeElement(ReportDocumentViewType value) { this.Value = value; }
        /// <summary>
        /// Gives the enum member's name, not its number.
        /// </summary>
        public override string ToString() { return this.Value.ToString(); }
    }
}
