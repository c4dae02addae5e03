/*
 * Result of splitting a formula into parts, with any errors found along the way.
 */
using System.Collections.Generic;
using Privizo.Entities;
using Privizo.Elements;

namespace Privizo.Common.Calculator.Entities
{
    public class FormulaSplitResultEntity
    {
        public FormulaElement Formula { get; private set; }
        public IEnumerable<FormulaPartEntity> FormulaParts { get; private set; }
        public List<ErrorEntity> Errors { get; private set; }
        /// <summary>
        /// HasError only checks that the list is non-null, so even an empty list passed to the
        /// three-argument constructor counts as an error. The two-argument constructor leaves
        /// Errors null.
        /// </summary>
        public bool HasError { get => Errors != null; }
        public FormulaSplitResultEntity(FormulaElement formula, IEnumerable<FormulaPartEntity> formulaParts)
        {
            Formula = formula;
            FormulaParts = formulaParts;
        }
        public FormulaSplitResultEntity(FormulaElement formula, IEnumerable<FormulaPartEntity> formulaParts, List<ErrorEntity> errors)
        {
            Formula = formula;
            FormulaParts = formulaParts;
            Errors = errors;
        }
    }
}
