/*
 * An error or warning attached to a row: its kind and its code.
 */
using Privizo.Core.Elements;

namespace Privizo.Core.Entities
{
    public class StatusEntity
    {
        public StatusTypeElement StatusType { get; }
        public StatusCodeElement StatusCode { get; }

        [Newtonsoft.Json.JsonConstructor]
        public StatusEntity(StatusTypeElement statusType, StatusCodeElement statusCode)
        {
            StatusType = statusType;
            StatusCode = statusCode;
        }

        public StatusEntity(StatusEntity source) : this(new StatusTypeElement(source.StatusType.Value), new StatusCodeElement(source.StatusCode.Value))
        {
        }
    }
}
