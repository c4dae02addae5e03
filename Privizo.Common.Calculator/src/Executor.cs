/*
 * Turns caller-supplied variables and numbered formula rows into a FormulaSet and runs them
 * through CalculateExecutor. It then maps each result back, by index, to a CalculationResultEntity
 * in the same order as Formulas. The parameterized constructor takes Variables and Formulas from
 * another ICalculation and runs Execute at once. Any exception from that run becomes a single
 * result with row number -1 and the stack trace as its error. With the parameterless constructor,
 * Variables and Formulas must be set before Execute is called. HasError enumerates
 * CalculationResults, which stays null until a run has assigned it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Privizo.Entities;
using Privizo.Elements;
using Privizo.Common.Calculator.Entities;
using Privizo.Common.Calculator.Formulas;
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Interfaces;

namespace Privizo.Common.Calculator
{
    public class Executor : ICalculation, ICalculationResult
    {
        /// <summary>
        /// 変数
        /// </summary>
        public IEnumerable<VariableEntity> Variables { get; set; }

        /// <summary>
        /// 計算式
        /// </summary>
        public IEnumerable<FormulaEntity> Formulas { get; set; }

        /// <summary>
        /// 計算結果
        /// </summary>
        public IEnumerable<CalculationResultEntity> CalculationResults { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Executor()
        {
        }

        /// <summary>
        /// パラメータ付きコンストラクタ
        /// </summary>
        /// <param name="calculation"></param>
        /// <param name="isLogEnabled"></param>
        public Executor(ICalculation calculation, bool isLogEnabled = true)
        {
            // 指定されたICalculationをそのまま使用する
            Variables = calculation.Variables;
            Formulas = calculation.Formulas;

            // ExecuteExceptionを内包した場合にExceptionが漏れるのを防ぐ
            try
            {
                // Execute assigns CalculationResults only when it finishes; on any exception the
                // catch block below supplies the results instead.
                Execute(isLogEnabled);
            }
            catch (Exception ex)
            {
                var results = new List<CalculationResultEntity>();
                var calculationResult = new CalculationResultEntity
                {
                    InnerException = ex,
                    RowNumber = new RowNumberElement(-1),
                    Formula = new FormulaElement(""),
                    ReversePolishNotationFormula = new FormulaElement(""),
                    RoundFormula = new FormulaElement(""),
                    CalculationResult = new CalculationResultElement("")
                };
                // The error text recorded here is the exception's stack trace, not its message.
                calculationResult.Errors.Add(new ErrorEntity
                (
                    new ErrorMessageElement(ex.StackTrace)
                    ));
                results.Add(calculationResult);
                CalculationResults = results;
            }
        }

        /// <summary>
        /// 計算の実行
        /// </summary>
        /// <param name="isLogEnabled"></param>
        public void Execute(bool isLogEnabled = true)
        {
            // Formulas is required, while a null Variables simply means the formulas run with no
            // variables.
            if (Formulas == null) throw new ArgumentException();

            var variables = new Dictionary<string, string>();

            if (Variables != null)
            {
                foreach (var variable in Variables)
                {
                    // Dictionary.Add throws ArgumentException on a duplicate variable name, so a
                    // repeated name stops the whole run; on the constructor path this becomes the
                    // row -1 result.
                    variables.Add(variable.Variable.Value, variable.VariableValue.Value);
                }
            }

            var partialFormulas = new FormulaSet();
            foreach (var formulaEntity in Formulas)
            {
                // Each row is labelled with its row number in brackets, e.g. row 3 becomes "[3]".
                // A rounding formula of exactly "{1}" is replaced by "{2:1:2}" for the
                // calculation, while the result entity keeps the original RoundFormula.
                var partialFormula = new PartialFormula
                (
                    $"[{formulaEntity.RowNumber.Value}]",
                    formulaEntity.Formula,
                    formulaEntity.RoundFormula.Value == "{1}"
                        ? new FormulaElement("{2:1:2}")
                        : formulaEntity.RoundFormula,
                    true,
                    false
                );
                partialFormulas.Add(partialFormula);
            }

            var calculateExecutor = new CalculateExecutor(variables, partialFormulas, isLogEnabled);
            var results = calculateExecutor.Results;

            var calculationResults = new List<CalculationResultEntity>();
            // Results are paired with formulas by position, which assumes CalculateExecutor
            // returns one result per formula in input order; Count and ElementAt enumerate
            // Formulas again on every pass.
            for (var i = 0; i < Formulas.Count(); i++)
            {
                var calculationResult = new CalculationResultEntity
                {
                    Variables = Variables,
                    RowNumber = Formulas.ElementAt(i).RowNumber,
                    Formula = Formulas.ElementAt(i).Formula,
                    ReversePolishNotationFormula = new FormulaElement(results.ElementAt(i).Formula.ReversePolishNotationFormula.Value),
                    RoundFormula = Formulas.ElementAt(i).RoundFormula
                };

                if (results.ElementAt(i).HasError)
                {
                    // A failed row reports "0" as its value, together with the error position, the
                    // formula text and the message.
                    calculationResult.CalculationResult = new CalculationResultElement("0");
                    calculationResult.Errors.Add(new ErrorEntity
                    (
                        new ErrorPositionElement(results.ElementAt(i).Pos),
                        new ErrorElement(results.ElementAt(i).Formula.Formula.Value),
                        new ErrorMessageElement(results.ElementAt(i).Message)
                    ));
                }
                else
                {
                    calculationResult.CalculationResult = new CalculationResultElement(results.ElementAt(i).Result.ToString());
                    // Rows that succeed have Errors set to null rather than left empty, so code
                    // reading Errors has to allow for null.
                    calculationResult.Errors = null;
                }

                calculationResults.Add(calculationResult);
            }

            CalculationResults = calculationResults;
        }

        public bool HasError()
        {
            foreach (var calculationResult in CalculationResults)
            {
                // Returns as soon as the first row flagged with an error is found.
                if (calculationResult.HasError)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
