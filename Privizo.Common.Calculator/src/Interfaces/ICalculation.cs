/*
 * Input of a calculation: the variable entities and the formula entities, both exposed as
 * read-only sequences.
 */
using System.Collections.Generic;
using Privizo.Entities;

namespace Privizo.Common.Calculator.Interfaces
{
    /// <summary>
    /// 計算の入力（変数と計算式）
    /// </summary>
    public interface ICalculation
    {
        IEnumerable<VariableEntity> Variables { get; }

        IEnumerable<FormulaEntity> Formulas { get; }
    }
}
