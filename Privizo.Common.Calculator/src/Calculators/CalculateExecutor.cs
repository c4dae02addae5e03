/*
 * Evaluates a FormulaSet against a table of named string values and turns each formula's outcome
 * into a CalcResult. CalculateExecutor does all its work in the constructor. It checks the known
 * names for clashes, collects any name no source defines, and may log these on a background task.
 * It then runs Calculator.EvaluateFormulas over the whole set and reads each formula's Result. A
 * null result, an ErrorFactor and any other factor become three kinds of CalcResult, which Results
 * exposes in formula order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Calculators
{
    public class CalcResult
    {
        public Factor Result { get; private set; }
        public PartialFormula Formula { get; private set; }
        /// <summary>
        /// Error state comes only from Message, so the two-argument constructor, which leaves
        /// Message null, always yields a success.
        /// </summary>
        public bool HasError { get => Message != null; }

        public int Pos { get; }
        public int Id { get; }
        public string Message { get; }

        public CalcResult(Factor result, PartialFormula formula, int pos, int id, string msg)
        {
            Result = result;
            Formula = formula;
            Pos = pos;
            Id = id;
            Message = msg;
        }
        public CalcResult(Factor result, PartialFormula formula)
        {
            Result = result;
            Formula = formula;
            Pos = -1;
            Id = -1;
            Message = null;
        }
        /// <summary>
        /// Position, id and message are added on a third line only when HasError is true.
        /// </summary>
        public override string ToString()
        {
            return $"{Result}{Environment.NewLine}" +
                $"{Formula}" +
                (HasError
                    ? $"{Environment.NewLine}" +
                    $"Pos = {Pos}, ID = {Id}, Msg = {Message}"
                    : "");
        }
    }

    public class CalculateExecutor
    {
        /// <summary>
        /// The lock is static, so every executor in the process takes turns writing the same two
        /// log files.
        /// </summary>
        private static readonly object LogLock = new Object();
        private readonly bool isLogEnabled;
        public IEnumerable<CalcResult> Results { get; private set; }
        public CalculateExecutor(Dictionary<string, string> variables, FormulaSet formulaSet, bool isLogEnabled = true)
        {
            this.isLogEnabled = isLogEnabled;
            ExistsVariavles(variables, formulaSet);

            // The label is built from the formula names; for example, names A and B give
            // "run(A,B)".
            var name = $"run({string.Join(",", formulaSet.Names)})";
            Calculator.EvaluateFormulas(name, formulaSet, variables, true);

            var results = new List<CalcResult>();
            foreach (var formula in formulaSet.Formulas)
            {
                var result = formula.Result;
                // Null means evaluation produced no result for this formula, so it is reported
                // with a generic message and with Pos and Id of -1.
                if (result == null)
                {
                    results.Add(new CalcResult(formula.Result, formula, -1, -1, "計算に失敗しました"));
                }
                else if (result is ErrorFactor)
                {
                    // An ErrorFactor carries its own position, id and message, and these are
                    // copied into the result.
                    var error = result as ErrorFactor;
                    results.Add(new CalcResult(formula.Result, formula, error.Position, error.Id, error.Message));
                }
                else
                {
                    results.Add(new CalcResult(formula.Result, formula));
                }
            }

            Results = results;
        }

        /// <summary>
        /// Builds one set of known names and throws InvalidDataException on the first clash. It
        /// then lists each formula-set variable name missing from that set; that list is used only
        /// for logging.
        /// </summary>
        private void ExistsVariavles(Dictionary<string, string> variables, FormulaSet formulaSet)
        {
            List<string> notExistsVariavles = new List<string> { };
            var dualname = new HashSet<string>();

            var index = 1;
            foreach (var formula in formulaSet.Formulas)
            {
                // Each formula gets a positional key from its 1-based index: the first is "[1]",
                // which is stored as "[[1]]".
                var name = $"[{index}]";
                if (!dualname.Add("[" + name + "]"))
                    throw new InvalidDataException($"{nameof(CalculateExecutor)}.{nameof(ExistsVariavles)} 変数{name}は重複しています。{nameof(formulaSet)}");
                index++;
            }
            // Dictionary keys are already distinct, so this throws only when a variable name
            // equals a positional key such as "[[1]]".
            foreach (var varName in variables.Keys)
            {
                if (!dualname.Add(varName))
                    throw new InvalidDataException($"{nameof(CalculateExecutor)}.{nameof(ExistsVariavles)} 変数{varName}は重複しています。{nameof(variables)}");
            }

            foreach (var varName in formulaSet.VariableNames)
            {
                if (!dualname.Contains(varName))
                    notExistsVariavles.Add(varName);
            }

            // The variable table is passed as a new dictionary, so the background writer works on
            // its own copy.
            if (isLogEnabled)
                Log(new Dictionary<string, string>(variables), formulaSet, notExistsVariavles.ToList());
        }

        private static void Log(Dictionary<string, string> variables, FormulaSet formulaSet, List<string> notExistsVariavles)
        {
            // The task is not awaited, so the files may be written after the constructor returns,
            // and failures only reach the console.
            Task.Run(() =>
            {
                lock (LogLock)
                {
                    try
                    {
                        // Both files sit under a relative Logs folder, are overwritten on each run
                        // (append is false) and are written as UTF-16.
                        using (var sw = new StreamWriter(".\\Logs\\_01_変数.log", false, System.Text.Encoding.Unicode))
                        {
                            foreach (var d in variables)
                            {
                                sw.WriteLine(d.Key + "\t" + d.Value);
                            }
                        }
                        using (var sw = new StreamWriter(".\\Logs\\_02_式と丸め未定義変数.log", false, System.Text.Encoding.Unicode))
                        {
                            sw.WriteLine("-- Formula");
                            foreach (var form in formulaSet.Formulas.ToArray())
                            {
                                sw.WriteLine(form.Formula.Value);
                            }
                            sw.WriteLine("-- RoundFormula");
                            foreach (var form in formulaSet.Formulas.ToArray())
                            {
                                sw.WriteLine(form.RoundFormula.Value);
                            }
                            sw.WriteLine("-- Undefined Variable");
                            foreach (var varName in notExistsVariavles)
                            {
                                sw.WriteLine(varName);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        System.Console.WriteLine($"{nameof(CalculateExecutor)}の変数ログ出力でエラー\n{e}");
                    }
                }
            });
        }
    }
}
