/*
 * Defines the base of every token evaluated on a stack: values push themselves in Eval, while
 * operators and functions, built with a name and argument count, pop inputs through GetFactors and
 * push a result. Default conversions return 0 or false.
 */
using System;
using System.Collections.Generic;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
    // ファクターの共通解釈クラス
    public abstract class Factor
    {
        // スタックで動く継承クラスの処理内容
        public abstract bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables,
            FormulaSet formulas = null);

        // ファクター名
        public string Name { get; }

        // 引数の個数(可変個=-1)
        public int Args { get; }

        // ファクター生成
        protected Factor()
        {
        }

        // オペレータ・関数用のファクターを生成する
        protected Factor(string name, int args)
        {
            // FactorFactory registers and looks up operators and functions by this name, so a null
            // or empty name throws ArgumentException.
            if (string.IsNullOrEmpty((name)))
            {
                throw new ArgumentException();
            }
            Name = name;
            Args = args;
        }

        public override string ToString()
        {
            // Null for factors built with the parameterless constructor unless a subclass
            // overrides this.
            return Name;
        }

        // 数値以外のファクター（エラーなど）は 0 / false として扱う
        public virtual decimal ToDecimal() { return 0m; }

        public virtual int ToInt() { return 0; }

        public virtual bool ToBool() { return false; }

        public virtual Factor Concat(Factor o)
        {
            return new StringFactor(ToString() + o.ToString(), false);
        }

        // スタックからこのファクターに設定された引数数のファクターを取り出す
        public List<Factor> GetFactors(Stack<Factor> stack)
        {
            if (stack == null)
            {
                throw new ArgumentException();
            }
            if (Args == -1) // 引数個数が可変の場合
            {
                if (stack.Count >= 1)
                {
                    // 最後に引数数が積んであるので取り出す
                    int count = (stack.Pop() as NumericFactor).ToInt();
                    // The count is already popped when the stack proves too short, so a null
                    // return still removes the top item; with a count of 2 and one item left, the
                    // count is consumed and null comes back.
                    if (stack.Count >= count)
                    {
                        var list = new List<Factor>();
                        for (int i = 0; i < count; i++)
                        {
                            list.Add(stack.Pop());
                        }
                        return list;
                    }
                }
                return null;
            }
            else
            {
                // Checks before popping, so a short stack is left untouched; items come off the
                // top, so list[0] is the most recently pushed.
                if (stack.Count >= Args)
                {
                    var list = new List<Factor>();
                    for (int i = 0; i < Args; i++)
                    {
                        list.Add(stack.Pop());
                    }
                    return list;
                }
                return null;
            }
        }
    }
}
