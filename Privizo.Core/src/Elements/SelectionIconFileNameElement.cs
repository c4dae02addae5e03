/*
 * Icon file name of a selection entry, kept as a plain string; nothing here checks that the file
 * exists.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class SelectionIconFileNameElement : StringValueBaseElement
    {
        [JsonConstructor]
        public SelectionIconFileNameElement() { }
        public SelectionIconFileNameElement(string value) : base(value) { }
    }
}
