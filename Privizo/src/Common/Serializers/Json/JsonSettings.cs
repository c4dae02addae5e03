/*
 * The JSON settings of the estimate and backup files: every object names its type (type names
 * bound to their assembly, e.g. "Privizo.Core.Entities.ConditionEntity, Privizo.Core") and every
 * collection is written as {"$type", "$values"}, the form the file upgrades search; shared
 * objects are written once and referenced ($id/$ref), and the reader also writes properties with a
 * non-public setter, behind which the entities keep their state.
 */
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Privizo.Common.Serializers.Json
{
    public static class JsonSettings
    {
        public static JsonSerializerSettings Default { get; } = CreateDefault();

        public static JsonSerializerSettings CreateDefault() => new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
            ContractResolver = NonPublicSetterContractResolver.Instance,
        };

        private sealed class NonPublicSetterContractResolver : DefaultContractResolver
        {
            public static readonly NonPublicSetterContractResolver Instance = new NonPublicSetterContractResolver();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (!property.Writable && member is PropertyInfo info && info.GetSetMethod(true) != null)
                {
                    property.Writable = true;
                }
                return property;
            }
        }
    }
}
