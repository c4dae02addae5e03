/*
 * Records the condition texts found under one root text on a given PDF page.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace XMLParserLibrary.Entities
{
    public class ExpenseKindConditionValueEntity
    {
        /// <summary>
        /// Internal constructor used by Newtonsoft.Json; any arguments after rootText become the
        /// conditions.
        /// </summary>
        [JsonConstructor]
        internal ExpenseKindConditionValueEntity(string pdfSourcePath, int page, string rootText, params string[] conditions)
        {
            this.PDFSourcePath = pdfSourcePath;
            this.Page = page;
            this.RootText = rootText;
            // Conditions holds the params array itself, a fixed-size list, until it is replaced
            // through the setter.
            this.Conditions = conditions;
        }

        public string PDFSourcePath { get; }
        public int Page { get; }
        public string RootText { get; }
        public IList<string> Conditions { get; set; }

        /// <summary>
        /// Joins the conditions with commas; no conditions gives an empty string.
        /// </summary>
        public override string ToString()
        {
            return string.Join(",", this.Conditions.ToArray());
        }
    }
}
