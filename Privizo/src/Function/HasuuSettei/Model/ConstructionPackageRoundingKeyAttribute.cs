/*
 * Names the constitution item key of the construction-package round setting that a
 * ConstructionPackageRoundingType member stands for.
 */
using System;

namespace Privizo.Function.HasuuSettei.Model
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ConstructionPackageRoundingKeyAttribute : Attribute
    {
        public string Value { get; }

        public ConstructionPackageRoundingKeyAttribute(string value)
        {
            Value = value;
        }
    }
}
