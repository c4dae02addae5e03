/*
 * Key of a construction package's constitution item, linking a formula row to its rounding setting.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class ConstitutionItemKeyElement : StringValueBaseElement
    {
        [JsonConstructor]
        public ConstitutionItemKeyElement() { }
        public ConstitutionItemKeyElement(string value) : base(value) { }
    }
}
