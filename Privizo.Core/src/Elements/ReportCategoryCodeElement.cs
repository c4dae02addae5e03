/*
 * Report category code validated here: the parameterless base constructor runs first, then null or
 * text longer than the inherited MaxLength throws before Value is assigned.
 */
using Newtonsoft.Json;
using System;

namespace Privizo.Core.Elements
{
    public class ReportCategoryCodeElement : VariableCodeBaseElement
    {
        [JsonConstructor]
        public ReportCategoryCodeElement() { }
        public ReportCategoryCodeElement(string value)
        {
            if (value == null) { throw new ArgumentNullException(); }
            if (value.Length > this.MaxLength) { throw new ArgumentOutOfRangeException(); }
            this.Value = value;
        }
    }
}
