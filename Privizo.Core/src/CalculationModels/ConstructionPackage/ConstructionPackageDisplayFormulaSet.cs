/*
 * Immutable pairing of a display title with its formula strings for a construction package. It
 * keeps what callers pass and does no formatting or calculation.
 */
using System;
using System.Collections.Generic;

namespace Privizo.Core.CalculationModels.ConstructionPackage
{
    /// <summary>
    /// 工事パッケージの表示用計算式セットです。
    /// </summary>
    public class ConstructionPackageDisplayFormulaSet
    {
        /// <summary>
        /// 表示用のタイトル
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// 計算式
        /// </summary>
        public IEnumerable<string> Formulas { get; }
        
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="title"></param>
        /// <param name="formulas"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public ConstructionPackageDisplayFormulaSet(string title, IEnumerable<string> formulas)
        {
            // Both arguments are required and a null throws ArgumentNullException. An empty
            // formula sequence is accepted as it is.
            Title = title ?? throw new ArgumentNullException();
            Formulas = formulas ?? throw new ArgumentNullException();
        }
    }
}
