/*
 * Holds one row of a resolved reference code: row number, code, name, specification and unit. Only
 * the code is required. The three descriptive values are optional and default to empty strings.
 */
using Privizo.Types;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities
{
    public class ResolvedReferenceCodeEntity
    {

        /// <summary>
        /// 行番
        /// </summary>
        public int RowNumber{ get; }

        /// <summary>
        /// コード
        /// </summary>
        public string Code { get; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 規格
        /// </summary>
        public string StandardName { get; }

        /// <summary>
        /// 単位
        /// </summary>
        public string Unit { get; }

        public ResolvedReferenceCodeEntity(int rowNumber, string code, string name = null, string standardName = null, string unit = null)
        {
            RowNumber = rowNumber;
            // A null code throws ArgumentNullException, but an empty code is accepted.
            Code = code ?? throw new ArgumentNullException();
            // A null or omitted name, specification or unit becomes an empty string, so these
            // properties are never null.
            Name = name ?? string.Empty;
            StandardName = standardName ?? string.Empty;
            Unit = unit ?? string.Empty;
        }
    }
}
