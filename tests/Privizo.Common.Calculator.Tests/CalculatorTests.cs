/*
 * Checks the formula engine end to end. Variables and numbered formulas go into a
 * CalculateExecutor, an Executor or Calculator.EvaluateFormulas, and the tests read back each
 * formula's value, rounding and error. A formula may refer to earlier ones by number, so a rounded
 * value or an error passes on to every formula that uses it. Round formulas in the forms {0}, {1},
 * {2:method:length} and {2:(method:length),...} are checked by their output text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator;
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Formulas;
using Privizo.Entities;
using Xunit;

namespace Privizo.Common.Calculator.Tests
{
    public class CalculatorTests
    {
        /// <summary>
        /// Logging is off, and the results come back as an array that the tests index in the order
        /// the formulas were listed.
        /// </summary>
        private static CalcResult[] Calculate(Dictionary<string, string> variables, FormulaSet formulas)
        {
            return new CalculateExecutor(variables, formulas, isLogEnabled: false).Results.ToArray();
        }

        [Fact]
        public void FormulasWithVariablesAndReferencesAreEvaluated()
        {
            // [1] = 1200 × 0.35 = 420. [2] = (420 + 100) / 3 = 520 / 3, which {0} leaves unrounded
            // at full decimal precision. [3] sees 420 >= 400 and takes max(1200, 420, 5000) =
            // 5000.
            var results = Calculate(
                new Dictionary<string, string> { { "[A]", "1200" }, { "[B]", "0.35" } },
                new FormulaSet
                {
                    new PartialFormula("[1]", "[A]*[B]", "{0}"),
                    new PartialFormula("[2]", "([1]+100)/3", "{0}"),
                    new PartialFormula("[3]", "if([1]>=400,max([A],[1],5000),0)", "{0}"),
                });

            Assert.All(results, x => Assert.False(x.HasError));
            Assert.Equal(420m, results[0].Result.ToDecimal());
            Assert.Equal("173.33333333333333333333333333333", results[1].Result.ToString());
            Assert.Equal(5000m, results[2].Result.ToDecimal());
        }

        [Fact]
        public void RoundFormulasRoundByKindMethodAndLength()
        {
            // On 1234.5678, method 1 at length 2 gives 1234.57 and method 3 at length -2 rounds
            // down to hundreds, 1200. The individual form applies its pairs in order and ends with
            // a round-down to tens, 1230. {0} leaves the value as it is.
            var results = Calculate(
                new Dictionary<string, string> { { "[A]", "1234.5678" }, { "[B]", "2.5" } },
                new FormulaSet
                {
                    new PartialFormula("[1]", "[A]", "{2:1:2}"),
                    new PartialFormula("[2]", "[A]", "{2:3:-2}"),
                    new PartialFormula("[3]", "[A]", "{2:(4:0),(3:-1)}"),
                    new PartialFormula("[4]", "[A]", "{0}"),
                    new PartialFormula("[5]", "[A]", "{2:6:2}"),
                    new PartialFormula("[6]", "-[B]", "{2:1:0}"),
                    new PartialFormula("[7]", "-[B]", "{2:1:0}", false),
                    new PartialFormula("[8]", "[B]", "{2:2:0}"),
                    new PartialFormula("[9]", "[B]", "{2:5:0}"),
                });

            // -2.5 under method 1 at length 0 gives -3, away from zero, but it gives -2 when the
            // fourth PartialFormula argument is false. 2.5 gives 2 under both method 2 and method
            // 5.
            Assert.Equal(new[] { "1234.57", "1200", "1230", "1234.5678", "1200", "-3", "-2", "2", "2" },
                results.Select(x => x.Result.ToString()).ToArray());
        }

        [Fact]
        public void EvaluateFormulasStoresResultsOnTheFormulas()
        {
            // 12345 × 0.1 = 1234.5 is rounded down to 1234 by {2:3:0} before [2] reads it, so [2]
            // = 12345 + 1234 = 13579.
            var formulas = new FormulaSet
            {
                new PartialFormula("[1]", "[P]*0.1", "{2:3:0}"),
                new PartialFormula("[2]", "[P]+[1]", "{0}"),
            };
            Calculator.Calculators.Calculator.EvaluateFormulas("run([2])", formulas, new Dictionary<string, string> { { "[P]", "12345" } }, true);

            // Evaluation writes the results into the existing formulas and adds none, so the count
            // stays 2.
            Assert.Equal(2, formulas.Count);
            Assert.Equal(1234m, formulas.Get("[1]").Result.ToDecimal());
            Assert.Equal(13579m, formulas.Get("[2]").Result.ToDecimal());
        }

        [Fact]
        public void ExecutorReportsTheFailingFormulaWithItsPosition()
        {
            // {1} takes the global rounding, which here shows 30 with two decimal places. The
            // second row divides 10 by a [B] of zero and fails.
            var executor = new Executor
            {
                Variables = new[] { new VariableEntity("[A]", "10"), new VariableEntity("[B]", "0") },
                Formulas = new[] { new FormulaEntity(1, "[A]*3", "{1}"), new FormulaEntity(2, "[A]/[B]", "{0}") },
            };
            executor.Execute(false);

            var results = executor.CalculationResults.ToArray();
            // A row that succeeds has null Errors, not an empty list. A failed row has the value 0
            // and one error that holds the formula text, a position and a message containing the
            // operator.
            Assert.Equal("30.00", results[0].CalculationResult.Value);
            Assert.Null(results[0].Errors);
            var error = Assert.Single(results[1].Errors);
            Assert.Equal("0", results[1].CalculationResult.Value);
            Assert.Equal("[A]/[B]", error.Error.Value);
            Assert.Equal(2, error.ErrorPosition.Value);
            Assert.Contains("/", error.ErrorMessage.Value);
            Assert.True(executor.HasError());
        }

        [Fact]
        public void ErrorPathsAreReported()
        {
            // An unknown variable gives an error at its token; a formula that refers to it carries the same error.
            var results = Calculate(new Dictionary<string, string>(), new FormulaSet
            {
                new PartialFormula("[1]", "1+[X]", "{0}"),
                new PartialFormula("[2]", "[1]*2", "{0}"),
            });
            Assert.Equal(new[] { "変数[X]が定義されていません", "変数[X]が定義されていません" }, results.Select(x => x.Message).ToArray());
            Assert.Equal(0, results[0].Pos);

            // A malformed formula fails while parsing: the executor returns one error row instead.
            var executor = new Executor(new Executor { Formulas = new[] { new FormulaEntity(1, "1+", "{0}") } }, false);
            Assert.True(executor.HasError());
            Assert.Equal(-1, executor.CalculationResults.Single().RowNumber.Value);

            // A round formula outside the grammar stops the calculation.
            Assert.ThrowsAny<Exception>(() => Calculate(new Dictionary<string, string>(), new FormulaSet { new PartialFormula("[1]", "1", "{9}") }));
        }

        [Fact]
        public void AFormulaThatFailsIsReportedWhereItIsReferencedToo()
        {
            // An empty formula is an empty text, which its round formula cannot round.
            var results = Calculate(new Dictionary<string, string>(), new FormulaSet
            {
                new PartialFormula("[1]", "", "{2:1:2}"),
                new PartialFormula("[2]", "[1]+1", "{0}"),
            });

            // [2] does not treat the failed [1] as zero; it reports the same failure message.
            Assert.Equal(new[] { "計算に失敗しました", "計算に失敗しました" }, results.Select(x => x.Message).ToArray());
        }
    }
}
