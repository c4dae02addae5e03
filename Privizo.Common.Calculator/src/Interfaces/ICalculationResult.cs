/*
 * Output of a calculation, exposed as a read-only sequence of CalculationResultEntity items.
 */
using System.Collections.Generic;
using Privizo.Common.Calculator.Entities;

namespace Privizo.Common.Calculator.Interfaces
{
    /// <summary>
    /// 計算の結果
    /// </summary>
    public interface ICalculationResult
    {
        IEnumerable<CalculationResultEntity> CalculationResults { get; }
    }
}
