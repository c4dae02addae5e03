/*
 * Variable table keyed by names such as "[A]". The string-dictionary constructor converts each
 * value through FactorFactory.MakeForVariable, and the empty constructor leaves the table to be
 * filled.
 */
using System.Collections.Generic;
using Privizo.Common.Calculator.Factors;

namespace Privizo.Common.Calculator.Calculators
{
    /// <summary>
    /// 変数表（変数名 "[A]" → 値のファクター）
    /// </summary>
    public class Variables : Dictionary<string, Factor>
    {
        public Variables()
        {
        }

        /// <summary>
        /// 文字列の値を数値・文字列・真偽値のファクターに変換して登録する
        /// </summary>
        public Variables(IDictionary<string, string> variables)
        {
            foreach (var variable in variables)
            {
                Add(variable.Key, FactorFactory.MakeForVariable(variable.Value));
            }
        }
    }
}
