/*
 * Mutable result of one calculation: the inputs, the formula in plain, reverse Polish and rounding
 * forms, the result value, and any errors or exception.
 */
using System;
using System.Collections.Generic;
using Privizo.Entities;
using Privizo.Elements;

namespace Privizo.Common.Calculator.Entities
{
    public class CalculationResultEntity
    {
        public Exception InnerException { get; set; }
        public List<ErrorEntity> Errors { get; set; } = new List<ErrorEntity>();
        /// <summary>
        /// True only for a non-null, non-empty Errors list; the list starts empty.
        /// </summary>
        public bool HasError { get => Errors != null && Errors.Count > 0; }
        public RowNumberElement RowNumber { get; set; }
        public IEnumerable<VariableEntity> Variables { get; set; }
        public FormulaElement Formula { get; set; }
        public FormulaElement ReversePolishNotationFormula { get; set; }
        public FormulaElement RoundFormula { get; set; }
        public CalculationResultElement CalculationResult { get; set; }

        public override string ToString()
        {
            return CalculationResult?.Value;
        }
    }
}
