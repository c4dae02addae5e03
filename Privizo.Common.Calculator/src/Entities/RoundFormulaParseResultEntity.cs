/*
 * Result of parsing a rounding formula: its rounding kind, the ordered rounding methods with their
 * lengths, and any parse errors.
 */
using System.Collections.Generic;
using Privizo.Entities;
using Privizo.Elements;

namespace Privizo.Common.Calculator.Entities
{
    public class RoundFormulaParseResultEntity
    {
        public FormulaElement RoundFormula { get; private set; }
        public RoundKindElement RoundKind { get; private set; }
        public IEnumerable<RoundMethodEntity> RoundMethods { get; private set; }
        public List<ErrorEntity> Errors { get; private set; }
        /// <summary>
        /// As with the split result, any non-null Errors list marks an error, even an empty one;
        /// only the four-argument constructor sets it.
        /// </summary>
        public bool HasError { get => Errors != null; }
        public RoundFormulaParseResultEntity(FormulaElement roundFormula, RoundKindElement roundKind, IEnumerable<RoundMethodEntity> roundMethods)
        {
            RoundFormula = roundFormula;
            RoundKind = roundKind;
            RoundMethods = roundMethods;
        }
        public RoundFormulaParseResultEntity(FormulaElement roundFormula, RoundKindElement roundKind, IEnumerable<RoundMethodEntity> roundMethods, List<ErrorEntity> errors)
        {
            RoundFormula = roundFormula;
            RoundKind = roundKind;
            RoundMethods = roundMethods;
            Errors = errors;
        }
    }

    /// <summary>
    /// One rounding step: the method to apply and the length it works to, both fixed at
    /// construction.
    /// </summary>
    public class RoundMethodEntity
    {
        public RoundMethodElement RoundMethod { get; private set; }
        public RoundLengthElement RoundLength { get; private set; }
        public RoundMethodEntity(RoundMethodElement roundMethod, RoundLengthElement roundLength)
        {
            RoundMethod = roundMethod;
            RoundLength = roundLength;
        }
    }
}
