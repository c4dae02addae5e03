/*
 * Carries an error's position, message and numeric ID as a factor; unlike value factors it cannot
 * be evaluated, since Eval throws NotImplementedException when an instance reaches stack
 * evaluation.
 */
using System;
using System.Collections.Generic;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
    // エラー値のファクター
    public class ErrorFactor : Factor
    {
        public int Position { get; private set; }

        public string Message { get; private set; }

        // エラーID
        public int Id { get; private set; }

        /// <summary>
        /// The ID is 0 when omitted.
        /// </summary>
        public ErrorFactor(int position, string message, int id = 0)
        {
            Position = position;
            Message = message;
            Id = id;
        }

        public override string ToString()
        {
            return $"Error, Pos = {Position}, ID = {Id}, Msg = {Message}";
        }

        public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables,
            FormulaSet formulas = null)
        {
            throw new NotImplementedException();
        }
    }
}
