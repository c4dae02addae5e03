/*
 * Newtonsoft.Json helpers that edit parsed JSON in place. ReplaceKey renames a property while
 * keeping its value. ChangeType writes a $type tag holding a type's assembly-qualified name with
 * the version, culture and key details removed, including inside generic arguments.
 */
namespace Privizo.Files
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using Newtonsoft.Json.Linq;

    public static class JObjectExtension
    {
        public static void ReplaceKey(this JObject jobject, string oldKey, string newKey)
        {
            // Nothing happens when oldKey is absent. Add runs before Remove, so JObject.Add throws
            // if newKey already exists, including when newKey equals oldKey. The renamed property
            // ends up last in the object.
            if (jobject.TryGetValue(oldKey, out var value))
            {
                // 新規キー名に変更
                jobject.Add(newKey, value);
                // もともとのキー削除
                jobject.Remove(oldKey);
            }
        }

        public static void ChangeType(this JToken jobject, Type type)
        {
            // The tag overwrites any existing $type value. It uses the full assembly-qualified
            // name, so the assembly details are removed before the value is stored.
            jobject["$type"] = RemoveAssemblyDetails(type.AssemblyQualifiedName);
        }

        /// <summary>
        /// Keeps each type name and its first assembly-name part and drops the rest. For example,
        /// "A.B, Lib, Version=x, Culture=neutral" becomes "A.B, Lib": the first comma is kept and
        /// the second starts skipping.
        /// </summary>
        private static string RemoveAssemblyDetails(string fullyQualifiedTypeName)
        {
            var sb = new StringBuilder();

            // loop through the type name and filter out qualified assembly details from nested type names
            var writingAssemblyName = false;
            var skippingAssemblyDetails = false;
            foreach (var ch in fullyQualifiedTypeName)
            {
                switch (ch)
                {
                    // Brackets reset both flags, so each nested generic argument starts again with
                    // its own type name and assembly name.
                    case '[':
                        writingAssemblyName = false;
                        skippingAssemblyDetails = false;
                        sb.Append(ch);
                        break;
                    case ']':
                        writingAssemblyName = false;
                        skippingAssemblyDetails = false;
                        sb.Append(ch);
                        break;
                    // Inside one name, the first comma separates the type from the assembly and is
                    // kept. Each later comma turns on skipping until the next bracket.
                    case ',':
                        if (!writingAssemblyName)
                        {
                            writingAssemblyName = true;
                            sb.Append(ch);
                        }
                        else
                        {
                            skippingAssemblyDetails = true;
                        }
                        break;
                    default:
                        if (!skippingAssemblyDetails)
                        {
                            sb.Append(ch);
                        }
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
