/*
 * Upper bound of a rate detail, a nullable decimal that may hold no value at all.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class RateDetailMaximumValueElement : NullableDecimalValueBaseElement
    {
        [JsonConstructor]
        public RateDetailMaximumValueElement() { }
        public RateDetailMaximumValueElement(decimal? value) : base(value) { }

    }
}
