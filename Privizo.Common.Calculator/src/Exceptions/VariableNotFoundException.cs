/*
 * Exception raised when a name cannot be resolved during formula evaluation. It keeps the variable
 * table, the formula set and the evaluation stack from that moment, plus a chain of partial
 * formulas. VariableFactor adds each enclosing formula to the chain as the exception passes up
 * through nested evaluations. ToString turns all of this into a text report with CRLF-separated
 * sections for logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Exceptions
{
    public sealed class VariableNotFoundException : Exception
    {
        public Dictionary<string, Factor> Variables { get; private set; }

        public Stack<Factor> Stack { get; private set; }

        /// <summary>
        /// Index 0 is the formula where evaluation failed; later entries are the formulas that
        /// referred to it, innermost first.
        /// </summary>
        public List<PartialFormula> PartFormulas { get; private set; } = new List<PartialFormula>();

        public FormulaSet FomulaSet { get; private set; }

        public string ErrorComment { get; set; }

        /// <summary>
        /// This constructor leaves the formula chain empty, so the report omits the Formula
        /// section.
        /// </summary>
        public VariableNotFoundException(Dictionary<string, Factor> variables, FormulaSet fomulaSet, Stack<Factor> stack, string errorComment = "")
        {
            Variables = variables;
            FomulaSet = fomulaSet;
            Stack = stack;
            ErrorComment = errorComment;
        }

        public VariableNotFoundException(Dictionary<string, Factor> variables, FormulaSet fomulaSet, PartialFormula partFormula, Stack<Factor> stack, string errorComment = "")
        {
            Variables = variables;
            FomulaSet = fomulaSet;
            PartFormulas.Add(partFormula);
            Stack = stack;
            ErrorComment = errorComment;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("-- VariableNotFoundException ---------------------------------------------------------------------");
            sb.Append("\r\n");
            sb.Append("変数が定義されていません");
            sb.Append("\r\n");
            if (!string.IsNullOrEmpty(ErrorComment))
            {
                sb.Append(ErrorComment);
                sb.Append("\r\n");
            }

            if (PartFormulas.Any())
            {
                sb.Append("-- Formula ---------------------------------------------------------------------");
                sb.Append("\r\n");
                // With two or more entries, the enclosing formulas are listed from the last entry
                // down to index 1. For example, [C, B, A] prints "A B " before C's details.
                if (PartFormulas.Count >= 2)
                {
                    sb.Append(string.Format("[上位の式]"));
                    sb.Append("\r\n");
                    for (var i = PartFormulas.Count - 1; i > 0; i--)
                        sb.Append(PartFormulas.ElementAtOrDefault(i)?.Name + " ");
                    sb.Append("\r\n");
                    sb.Append(string.Format("[エラーが発生した式]"));
                    sb.Append("\r\n");
                }
                var f = PartFormulas.FirstOrDefault();
                sb.Append(string.Format("計算式名称: {0}", f.Name));
                sb.Append("\r\n");
                sb.Append(string.Format("計算式: {0}", f.Formula.Value));
                sb.Append("\r\n");
                sb.Append(string.Format("端数計算式: {0}", f.RoundFormula.Value));
                sb.Append("\r\n");
            }

            // A null stack is treated as empty; ToArray yields the factors top first.
            var stack = Stack?.ToArray() ?? new Factor[] { };

            if (stack.Any())
            {
                sb.Append("-- Stack ---------------------------------------------------------------------");
                sb.Append("\r\n");
                foreach (var f in stack)
                {
                    sb.Append(string.Format("{0} = {1}", f.GetType(), f));
                    sb.Append("\r\n");
                    sb.Append(string.Format("Name = {0}, Args = {1}", f.Name, f.Args));
                }
                sb.Append("\r\n");
            }

            sb.Append("-- Stack Trace -----------------------------------------------------------------");
            sb.Append("\r\n");
            // StackTrace is set only once the exception has been thrown, so an instance that was
            // never thrown ends with an empty trace section.
            sb.Append(StackTrace);
            sb.Append("\r\n");

            return sb.ToString();
        }
    }
}
