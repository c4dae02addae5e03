/*
 * The JSON settings of the estimate and backup files: every object names its type (type names
 * bound to their assembly, e.g. "Privizo.Core.Entities.ConditionEntity, Privizo.Core") and shared
 * objects and lists are written once and referenced ($id/$ref, lists as $values).
 */
using Newtonsoft.Json;

namespace Privizo.Common.Serializers.Json
{
    public static class JsonSettings
    {
        public static JsonSerializerSettings Default { get; } = CreateDefault();

        public static JsonSerializerSettings CreateDefault() => new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Objects,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
            PreserveReferencesHandling = PreserveReferencesHandling.All,
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };
    }
}
