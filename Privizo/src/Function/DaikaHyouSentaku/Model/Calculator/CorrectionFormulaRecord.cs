/*
 * Defines one value-typed record whose instances are equal when all three members match.
 */
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator
{
    /// <summary>
    /// A default instance has null Formula and RoundFormula strings.
    /// </summary>
    public record struct CorrectionFormulaRecord(CoefficientRoundCalculationType Type, String Formula, String RoundFormula);
}
