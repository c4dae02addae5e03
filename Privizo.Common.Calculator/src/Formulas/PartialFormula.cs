/*
 * Holds one named partial formula with its round formula and its result state. The constructor
 * replaces an empty formula with an empty string literal and an empty or overridden round formula
 * with "{0}", then parses the formula into reverse Polish order. A parse error is stored at once
 * as an ErrorFactor result and marked calculated. PreCalcRound evaluates the round formula against
 * the variables and wraps the RPN in one rounding function per round method. SetResult,
 * SetCalculated and ClearResult move the result state between runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator.Calculators;
using Privizo.Elements;
using Privizo.Types;

namespace Privizo.Common.Calculator.Formulas
{
    // 部分計算式
    public class PartialFormula
    {
        // 部分計算式の名称
        public string Name { get; private set; }

        // 部分計算式
        public FormulaElement Formula { get; private set; }

        // 端数計算式
        public FormulaElement RoundFormula { get; private set; }

        // 端数計算式の方向 (true:正方向 false:逆方向)
        public bool IsPositiveDirection { get; private set; }

        // 部分計算式の逆ポーランド記法表現
        public FormulaElement ReversePolishNotationFormula { get; private set; }

        // 逆ポーランド記法表現の部分計算式に端数計算式を付けたもの
        public FormulaElement ReversePolishNotationFormulaWithRoundFormula { get; private set; }

        // 計算結果
        public Factors.Factor Result { get; private set; }

        // 計算済み?
        public bool IsCalculated { get; private set; }

        // 変数名一覧
        public IEnumerable<string> VariableNames
        {
            get
            {
                // Keeps tokens of at least three characters that start with '[' and end with ']'.
                // For example, "[A] 2 *" yields "[A]" and "[]" is skipped. Duplicates stay, and an
                // empty RPN yields nothing.
                return from x in ReversePolishNotationFormula.Value.Split(' ')
                    where x.Length > 2 && x.First() == '[' && x.Last() == ']'
                    select x;
            }
        }

        public PartialFormula(string name, string formula, string roundFormula, bool isPositiveDirection = true, bool isChanged = false)
            : this(name, new FormulaElement(formula), new FormulaElement(roundFormula), isPositiveDirection, isChanged)
        {
        }

        public PartialFormula(string name, FormulaElement formula, FormulaElement roundFormula, bool isPositiveDirection = true, bool isChanged = false)
        {
            Name = name;
            Formula = formula;
            if (isChanged)
            {
                // 差し替え指示が行われていたら、置き換え式を計算しない
                RoundFormula = new FormulaElement("{0}");
            }
            else
            {
                RoundFormula = roundFormula;
            }

            IsPositiveDirection = isPositiveDirection;

            // 式が存在しない部分計算式は、加算しても影響しないよう、空文字列とする。
            if (string.IsNullOrEmpty(Formula.Value))
            {
                Formula = new FormulaElement("\"\"");
            }

            // Formula and roundFormula must be non-null elements; only their Value may be null or
            // empty. An empty round formula falls back to "{0}", as in the isChanged case.
            if (string.IsNullOrEmpty(RoundFormula.Value))
            {
                RoundFormula = new FormulaElement("{0}");
            }

            var parser = new Privizo.Common.Calculator.Parsers.Parser(Formula.Value, Common.Calculator.Parsers.Parser.StringKindForParse.FOMULA);

            if (parser.Result.HasError)
            {
                // Setting the rounded form to "" rather than null makes PreCalcRound skip this
                // formula, and the empty RPN makes ClearResult keep the error.
                ReversePolishNotationFormula = new FormulaElement("");
                ReversePolishNotationFormulaWithRoundFormula = new FormulaElement("");
                Result = new Factors.ErrorFactor(parser.Result.Pos, parser.Result.Message, parser.Result.Id);
                IsCalculated = true;
            }
            else
            {
                // The rounded form stays null here so that PreCalcRound builds it on its first
                // call.
                ReversePolishNotationFormula = new FormulaElement(parser.GetString());

                Result = null;
                IsCalculated = false;
            }
        }

        // 端数計算式計算処理
        public void PreCalcRound(Variables variables)
        {
            // The rounded form is built only once, so a later call with other variables keeps the
            // first one. The round formula is evaluated with unknown names ignored, and its
            // printed result is parsed for the round kind and methods.
            if (ReversePolishNotationFormulaWithRoundFormula == null)
            {
                // 部分計算式の逆ポーランド式表記を、置き換え式の逆ポーランド素表記とを合わせた式に変換する
                var seikahoukoushiki = ReversePolishNotationFormula;

                // 価額を加工して置き換え式の完成形を得る
                var strRoundFormula = Calculators.Calculator.CalculateOne(RoundFormula.Value, variables, true).ToString();

                // 置き換え式を解析して、端数式情報を得る
                var parser = new Privizo.Common.Calculator.Parsers.RoundFormulaParser(new FormulaElement(strRoundFormula));
                var roundFormulaParseResult = parser.RoundFormulaParseResult;
                // The exception carries the evaluated round formula text and propagates out of
                // Calculator.EvaluateFormulas.
                if (roundFormulaParseResult.HasError)
                {
                    throw new Exception("端数計算式確定処理に失敗。Round = " + strRoundFormula);
                }

                // RESERVED and NONE leave the RPN unrounded; any kind other than these and ROUND
                // throws.
                switch (roundFormulaParseResult.RoundKind.Value)
                {
                    case Privizo.Types.RoundKindType.EnumRoundKind.ROUNDKIND_RESERVED:
                    case Privizo.Types.RoundKindType.EnumRoundKind.ROUNDKIND_NONE:
                        // 端数の往復計算しない場合
                        break;

                    case Privizo.Types.RoundKindType.EnumRoundKind.ROUNDKIND_ROUND:
                    {
                        // Each method wraps the current expression, so later methods end up
                        // outermost. For example, "[A] 1.1 *" with ROUND length 0 then ROUNDDOWN
                        // length 2 becomes "2 0 [A] 1.1 * round rounddown".
                        foreach (var e in roundFormulaParseResult.RoundMethods)
                        {
                            var roundMethod = e.RoundMethod;
                            var roundLength = e.RoundLength;
                            var rounder = string.Empty;
                            switch (roundMethod.Value)
                            {
                                case RoundMethodType.ROUNDMETHOD_ROUND:
                                    // The direction only chooses between a function and its "m"
                                    // variant; the two JIS methods use one function for both
                                    // directions.
                                    rounder = IsPositiveDirection ? "round" : "roundm";
                                    break;

                                case RoundMethodType.ROUNDMETHOD_ROUND56:
                                    rounder = IsPositiveDirection ? "round56" : "round56m";
                                    break;

                                case RoundMethodType.ROUNDMETHOD_ROUNDDOWN:
                                    rounder = IsPositiveDirection ? "rounddown" : "rounddownm";
                                    break;

                                case RoundMethodType.ROUNDMETHOD_ROUNDUP:
                                    rounder = IsPositiveDirection ? "roundup" : "roundupm";
                                    break;

                                case RoundMethodType.ROUNDMETHOD_ROUNDJIS:
                                    rounder = "roundjis";
                                    break;

                                case RoundMethodType.ROUNDMETHOD_LEFTROUND:
                                    rounder = IsPositiveDirection ? "leftround" : "leftroundm";
                                    break;

                                case RoundMethodType.ROUNDMETHOD_LEFTROUND56:
                                    rounder = IsPositiveDirection ? "leftround56" : "leftround56m" ;
                                    break;

                                case RoundMethodType.ROUNDMETHOD_LEFTROUNDDOWN:
                                    rounder = IsPositiveDirection ? "leftrounddown" : "leftrounddownm";
                                    break;

                                case RoundMethodType.ROUNDMETHOD_LEFTROUNDUP:
                                    rounder = IsPositiveDirection ? "leftroundup" : "leftroundupm";
                                    break;

                                case RoundMethodType.ROUNDMETHOD_LEFTROUNDJIS:
                                    rounder = "leftroundjis";
                                    break;

                                case RoundMethodType.ROUNDMETHOD_NONE:
                                    // This continue applies to the foreach, so a NONE entry adds
                                    // no wrapping and the loop moves on.
                                    continue;

                                default:
                                    // Any other round method throws NotImplementedException.
                                    throw new NotImplementedException();
                            }

                            // A negative length is written as its absolute value followed by "-s".
                            // For example, length -3 gives "3 -s <expr> <rounder>".
                            seikahoukoushiki = new FormulaElement(roundLength.Value >= 0
                                ? string.Format("{0} {1} {2}", roundLength.Value, seikahoukoushiki.Value, rounder)
                                : string.Format("{0} -s {1} {2}", roundLength.Value * -1, seikahoukoushiki.Value, rounder));
                        }

                        break;
                    }

                    default:
                        throw new NotImplementedException();
                }

                ReversePolishNotationFormulaWithRoundFormula = seikahoukoushiki;
            }
        }

        // 指定名か?
        public bool IsName(string name)
        {
            // Ordinal, case-sensitive comparison with the name given at construction.
            return name == Name;
        }

        // 計算結果登録処理
        public void SetResult(Factors.Factor factor)
        {
            // Does not touch IsCalculated; SetCalculated must be called separately.
            Result = factor;
        }

        // 計算済みフラグ登録処理
        public void SetCalculated()
        {
            IsCalculated = true;
        }

        // 計算結果はNULL。計算済みもfalse (構文解析エラー時は結果を保持する)
        public void ClearResult()
        {
            // The constructor sets an empty RPN on a parse error, so that ErrorFactor result and
            // the calculated flag are kept here.
            if (string.IsNullOrEmpty(ReversePolishNotationFormula.Value))
            {
                return;
            }

            Result = null;
            IsCalculated = false;
        }
    }
}
