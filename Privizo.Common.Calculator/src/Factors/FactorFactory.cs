/*
 * Turns formula tokens into factor instances and answers questions about the registered operators
 * and functions. A static constructor fills one dictionary keyed by each factor's Name. Make
 * classifies a token by trying number, pi, string literal, bool, [variable], (lazy) and registered
 * name in that order, falling back to a string literal. MakeForVariable applies a narrower set of
 * checks to variable values and also accepts a leading sign. CheckArgs and GetCountOfArgs let a
 * parser validate calls against the registered argument counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Common.Calculator.Factors
{
    public static class FactorFactory
    {
        // 利用可能な演算子・関数の辞書
        private static readonly Dictionary<string, Factor> OperatorsOrFunctions;

        // 演算子・関数・定数の登録
        static FactorFactory()
        {
            // 初期化
            OperatorsOrFunctions = new Dictionary<string, Factor>();

            // 演算子
            AddFunction(new OperatorPlusSingleFactor());
            AddFunction(new OperatorMinusSingleFactor());
            AddFunction(new OperatorAddFactor());
            AddFunction(new OperatorSubFactor());
            AddFunction(new OperatorMultiFactor());
            AddFunction(new OperatorDivFactor());
            AddFunction(new OperatorExpFactor());

            // 数学関数
            AddFunction(new FunctionSinFactor());
            AddFunction(new FunctionCosFactor());
            AddFunction(new FunctionTanFactor());
            AddFunction(new FunctionPowerFactor());
            AddFunction(new FunctionSqrtFactor());
            AddFunction(new FunctionLogFactor());
            AddFunction(new FunctionLog10Factor());
            AddFunction(new FunctionLnFactor());

            // 四捨五入などの数学関数
            AddFunction(new FunctionRoundDownFactor());
            AddFunction(new FunctionRoundUpFactor());
            AddFunction(new FunctionRoundFactor());
            AddFunction(new FunctionRound56Factor());
            AddFunction(new FunctionRoundDownMFactor());
            AddFunction(new FunctionRoundUpMFactor());
            AddFunction(new FunctionRoundMFactor());
            AddFunction(new FunctionRound56MFactor());
            AddFunction(new FunctionLeftRoundDownFactor());
            AddFunction(new FunctionLeftRoundUpFactor());
            AddFunction(new FunctionLeftRoundFactor());
            AddFunction(new FunctionLeftRound56Factor());
            AddFunction(new FunctionLeftRoundDownMFactor());
            AddFunction(new FunctionLeftRoundUpMFactor());
            AddFunction(new FunctionLeftRoundMFactor());
            AddFunction(new FunctionLeftRound56MFactor());
            AddFunction(new FunctionRoundJISFactor());
            AddFunction(new FunctionLeftRoundJisFactor());

            // 集計系
            AddFunction(new FunctionSumFactor());
            AddFunction(new FunctionMaxFactor());
            AddFunction(new FunctionMinFactor());

            // 比較演算
            AddFunction(new OperatorEqFactor());
            AddFunction(new OperatorNeFactor());
            AddFunction(new OperatorLtFactor());
            AddFunction(new OperatorLeFactor());
            AddFunction(new OperatorGtFactor());
            AddFunction(new OperatorGeFactor());
            AddFunction(new FunctionAndFactor());
            AddFunction(new FunctionOrFactor());
            AddFunction(new FunctionNotFactor());

            // 文字列操作
            AddFunction(new FunctionConcatFactor());

            // 条件分岐のための関数
            AddFunction(new FunctionIfFactor());

            // Run関数
            AddFunction(new FunctionRunFactor());
        }

        // 数式解釈トークンに対して、適切なインスタンスを生成する
        public static Factor Make(string obj, bool ignoreUnknown = true)
        {
            if (string.IsNullOrEmpty(obj))
            {
                // トークンが空の場合
                return new StringFactor("", true);
            }
            // Numbers are tested first; IsNumber rejects signs, so a token such as "-5" is not
            // turned into a BigDecimalFactor here.
            if (IsNumber(obj))
            {
                // 数値
                return new BigDecimalFactor(obj);
            }
            if (IsPi(obj))
            {
                // Pi
                return new BigDecimalPiFactor();
            }
            // The quoted token is passed on with its quotes still in place.
            if (IsString(obj))
            {
                // 文字列
                return new StringFactor(obj, false);
            }
            if (IsBool(obj))
            {
                // True/False
                return new BoolFactor(obj);
            }
            // A bracketed token such as [rate] becomes a VariableFactor, with its brackets still
            // in the name.
            if (IsVariable(obj))
            {
                // 評価済み代入変数
                return new VariableFactor(obj, true);
            }
            // A parenthesised token becomes a LazyFactor, which FunctionIfFactor evaluates only
            // for the chosen branch; ignoreUnknown is forwarded to it.
            if (IsLazy(obj))
            {
                // 遅延評価代入変数
                return new LazyFactor(obj, ignoreUnknown);
            }
            // Lookup lowercases the token, so "COS" finds "cos"; a token matching nothing, such as
            // an unregistered name, falls to the string literal below rather than an error.
            if (OperatorsOrFunctions.ContainsKey(obj.ToLower()))
            {
                // Returns the shared registered instance, not a copy, so every occurrence of an
                // operator in every formula uses the same object, and that object must keep no
                // per-evaluation state.
                return OperatorsOrFunctions[obj.ToLower()];
            }
            // 定数文字列をリテラルとして処理する。
            return new StringFactor(obj, false);
        }

        // 変数で使用可能なファクターを生成する
        // 型は数値、String、bool。それ以外はStringで処理する。
        public static Factor MakeForVariable(string obj)
        {
            if (string.IsNullOrEmpty(obj))
            {
                // トークンが空の場合
                return new StringFactor("", true);
            }
            // Unlike Make, this accepts a leading sign and never produces variables, lazy factors
            // or operators, so a value of "sum" stays a string.
            if (IsNumberForVariable(obj))
            {
                // 数値
                return new BigDecimalFactor(obj);
            }
            if (IsPi(obj))
            {
                // Pi
                return new BigDecimalPiFactor();
            }
            if (IsString(obj))
            {
                // 文字列
                return new StringFactor(obj, false);
            }
            if (IsBool(obj))
            {
                // True/False
                return new BoolFactor(obj);
            }
            return new StringFactor(obj, false);
        }

        // 関数名を登録する
        private static void AddFunction(Factor function)
        {
            // Dictionary.Add throws ArgumentException on a repeated Name, and because this runs in
            // the static constructor, the first use of FactorFactory would then fail with
            // TypeInitializationException.
            OperatorsOrFunctions.Add(function.Name, function);
        }

        // 指定した演算子・関数があって、指定された個数だけ引数を取れるかどうかを返す
        public static bool CheckArgs(string obj, int count)
        {
            if (obj == null)
            {
                throw new ArgumentException();
            }
            string str = obj.ToLower();
            // A variable-argument function (Args of -1) accepts any count; otherwise the count
            // must match exactly, so cos with 2 arguments returns false, as does an unknown name.
            if (OperatorsOrFunctions.ContainsKey(str))
            {
                Factor f = OperatorsOrFunctions[str];
                // 可変引数か、指定個数と同じだったら
                if (f.Args == -1 || count == f.Args)
                {
                    return true;
                }
            }
            return false;
        }

        // 演算子・関数の引数がいくつか返す
        public static bool GetCountOfArgs(string obj, out int count)
        {
            if (obj == null)
            {
                throw new ArgumentException();
            }
            string str = obj.ToLower();
            if (OperatorsOrFunctions.ContainsKey(str))
            {
                // An Args of -1 is returned as is and means a variable count; false with a count
                // of 0 means the name is not registered.
                count = OperatorsOrFunctions[str].Args;
                return true;
            }
            else
            {
                count = 0;
                return false;
            }
        }

        // 指定した文字列が数値形式かどうかを返す
        public static bool IsNumber(string str)
        {
            // Accepts only digits and dots, with at least one digit and at most one dot: "12",
            // "1.5", ".5" and "3." pass, while "1.2.3", ".", "-1" and "1e5" fail.
            if (str == null)
            {
                throw new ArgumentException();
            }

            // 数字を1文字以上含む　→　すべての文字がドットか、ドットの数が1個以下の文字列中の数字　→　trueを返す。
            return str.Length > 0 && str.Any(c => '0' <= c && c <= '9') && str.All(c =>
                c == '.' || ( // ドットか
                    '0' <= c && c <= '9' && // 数字で
                    !(str.Count(a => a == '.') > 1) // ドットが1個以下なら
                ));
        }

        // 指定した文字列が数値形式かどうかを返す、正負記号を許容する
        private static bool IsNumberForVariable(string str)
        {
            if (str == null)
            {
                throw new ArgumentException();
            }
            // "-3.5" passes because "3.5" does, but the sign stays in the string given to
            // BigDecimalFactor; a lone "+" fails because the empty remainder has no digit.
            return str.Length != 0 && IsNumber((str[0] == '-' || str[0] == '+') ? str.Substring(1) : str);
        }

        // 文字列が pi であるかどうかを返す
        public static bool IsPi(string str)
        {
            if (str == null)
            {
                throw new ArgumentException();
            }
            return "pi".Equals(str, StringComparison.OrdinalIgnoreCase);
        }

        // 文字列が true/false であるかどうかを返す
        public static bool IsBool(string str)
        {
            if (str == null)
            {
                throw new ArgumentException();
            }
            return "true".Equals(str, StringComparison.OrdinalIgnoreCase) ||
                   "false".Equals(str, StringComparison.OrdinalIgnoreCase);
        }

        // 指定した文字列が文字列リテラル形式かどうかを返す
        public static bool IsString(string str)
        {
            if (str == null)
            {
                throw new ArgumentException();
            }
            int len = str.Length;
            // Only the two ends are checked, so the two-character token "" (an empty literal)
            // qualifies while a lone quote does not.
            return len >= 2 && str[0] == '\"' && str[len - 1] == '\"';
        }

        // 指定した文字列が変数形式かどうかを返す
        public static bool IsVariable(string str)
        {
            if (str == null)
            {
                throw new ArgumentException();
            }
            int len = str.Length;
            // Only the ends are checked, so [] with nothing inside still counts as a variable;
            // IsLazy treats () the same way.
            return len >= 2 && str[0] == '[' && str[len - 1] == ']';
        }

        // 指定した文字列が遅延評価変数形式かどうかを返す
        public static bool IsLazy(string str)
        {
            if (str == null)
            {
                throw new ArgumentException();
            }
            int len = str.Length;
            return len >= 2 && str[0] == '(' && str[len - 1] == ')';
        }

        // 指定した文字列が演算子・関数形式かどうかを返す
        public static bool IsOperatorOrFunction(string str)
        {
            if (str == null)
            {
                throw new ArgumentException();
            }
            return OperatorsOrFunctions.ContainsKey(str.ToLower());
        }
    }
}
