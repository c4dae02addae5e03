/*
 * Turns each expense constitution line into an ExpenseItemEntity by running its formulas through
 * CalculateExecutor in four passes, each keyed "[sequence]". Amounts are computed first, then
 * comments, hidden flags and adjustment orders; these later passes can read every amount because
 * the amounts are merged into the variables as "[X.sequence]". Results are matched to lines by
 * position, so every pass must keep the constitutions' order. When any line is rebated, rounding
 * differences are collected and moved onto the line whose adjustment order is 1.
 * FormatDisplayFormura builds each visible line's display text by evaluating function calls in
 * place and substituting values, and ApplyChangeState copies change flags back by sequence.
 */
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Formulas;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Utility;
using Privizo.Entities;
using Privizo.Elements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// 経費明細計算処理
    /// </summary>
    public static class ExpenseKindCalculationHelper
    {
        /// <summary>
        /// 経費算出処理を実行する
        /// </summary>
        /// <param name="constitutions">経費明細構造</param>
        /// <param name="variables">変数</param>
        /// <returns></returns>
        public static IEnumerable<ExpenseItemEntity> Execute(IEnumerable<ExpenseKindConstitutionEntity> constitutions, Dictionary<string, string> variables, bool isLogEnabled = true)
        {
            // 金額を求める
            var amountFormulaSet = new FormulaSet(
                constitutions.Select(x => new PartialFormula(
                    string.Format("[{0}]", x.ConstitutionSequence), x.Formula, x.RoundFormula, true, x.IsChanged || x.IsConstructionPriceRebated)));
            // Amount pass: each name is "[sequence]", and the last flag is set when the line is
            // changed or rebated. Results are later read by index, so they are expected in
            // constitution order.
            var amounts = new CalculateExecutor(variables, amountFormulaSet, 
                isLogEnabled: isLogEnabled).Results;
            // Adds each amount as "[X.n]" to a copy of the variables, so later passes and the
            // rebate recalculation can refer to amounts. This must run before the comment pass,
            // and duplicate sequences make it throw.
            variables = MergeVariables(variables, amounts);

            var commentFormulaSet = new FormulaSet(constitutions.Select(x => 
                new PartialFormula(
                    string.Format("[{0}]", x.ConstitutionSequence), 
                    ReplaceOmittedString(x.ConstitutionSequence, x.CommentFormula), 
                    ReplaceOmittedString(x.ConstitutionSequence, x.CommentRoundFormula), true, false)
            ).ToArray());
            var comments = new CalculateExecutor(variables, commentFormulaSet,
                isLogEnabled: isLogEnabled).Results;

            // Hidden pass: an empty formula is evaluated as "0" so that every line still gets a
            // result at the same index; the round formula is fixed to "{0}".
            var hideFormulaSet = new FormulaSet(constitutions.Select(x =>
                new PartialFormula(string.Format("[{0}]", x.ConstitutionSequence),
                x.HiddenFormula == "" ? "0" : ReplaceOmittedString(x.ConstitutionSequence, x.HiddenFormula), "{0}", true, false)).ToArray());
            var hiddens = new CalculateExecutor(variables, hideFormulaSet,
                isLogEnabled: isLogEnabled).Results;

            // Adjustment-order pass, built the same way; an empty formula gives 0, which never
            // matches the order 1 that receives the rounding difference.
            var displayOrderFormulaSet = new FormulaSet(constitutions.Select(x =>
                new PartialFormula(string.Format("[{0}]", x.ConstitutionSequence),
                x.ConstructionPriceAdjustmentSequenceFormula == "" ? "0" : ReplaceOmittedString(x.ConstitutionSequence, x.ConstructionPriceAdjustmentSequenceFormula), "{0}", true, false)).ToArray());
            var displayOrders = new CalculateExecutor(variables, displayOrderFormulaSet,
                isLogEnabled: isLogEnabled).Results;

            var results = new List<ExpenseItemEntity>();
            // diff sums, over rebated lines, the first-pass amount minus the recalculated amount;
            // diffResults maps a line index to the recalculated amount that replaces its own.
            decimal diff = 0;
            var diffResults = new List<(int, decimal)>();         

            // 工事価格調整にチェックが入っている科目が入っている場合は経費区分の丸めが適用された金額での合計体にあわせるために金額調整を行う
            if (constitutions.Any(x => x.IsConstructionPriceRebated))
            {
                // constitutions is enumerated again by Count and ElementAt on each step, so it
                // must yield the same items in the same order every time.
                for (int cnt = 0; cnt < constitutions.Count(); cnt++)
                {
                    var constitution = constitutions.ElementAt(cnt);
                    // A null amount result is treated as 0.
                    decimal amount = amounts.ElementAt(cnt).Result == null ? 0 : amounts.ElementAt(cnt).Result.ToDecimal();
                           
                    // Only rebated lines whose round formula is not exactly "{0}" are
                    // recalculated.
                    if (constitution.IsConstructionPriceRebated && constitution.RoundFormula != "{0}")
                    {
                        // 丸めた元金額を取る
                        var partial = new FormulaSet(constitutions.Where(x => x.ConstitutionSequence == constitution.ConstitutionSequence).Select(x => new PartialFormula(string.Format("[{0}]", x.ConstitutionSequence), x.Formula, x.RoundFormula, true, false)));
                        // Recalculates this line alone with the same name, formula and round
                        // formula but with the last flag false, against variables that now also
                        // hold the "[X.n]" amounts. If sequences repeat, the first match is used.
                        var temp = new CalculateExecutor(variables, partial, isLogEnabled: isLogEnabled).Results.First();

                        if (temp.Result != null)
                        {
                            decimal orgAmount = temp.Result == null ? 0 : temp.Result.ToDecimal();

                            // Example: if the first pass gives 1,000 and the recalculation gives
                            // 980, diff grows by 20, this line will show 980, and the 20 is later
                            // added to the adjustment-order-1 line. A null recalculation leaves
                            // the line unchanged.
                            if (amount - orgAmount != 0)
                            {
                                diff += (amount - orgAmount);
                                amount = orgAmount;
                                diffResults.Add((cnt, amount));
                            }
                        }
                    }
                }
            }

            // Builds one entity per constitution, in input order, taking each value from the four
            // passes by index.
            for (int i = 0; i < constitutions.Count(); i++)
            {
                var item = constitutions.ElementAt(i);

                // A line counts as not hidden when its stored formula text is empty; otherwise its
                // result is read as a boolean.
                bool isHidden = hiddens.ElementAt(i).Formula.Formula.Value == "" ? false : hiddens.ElementAt(i).Result.ToBool();
                // Hidden lines get an empty display text; the others get the amount formula with
                // its values filled in, using the line's round formula for any function call
                // inside it.
                string comment = isHidden ? "" : FormatDisplayFormura(item.Formula, item.RoundFormula, variables, amounts);
                // The adjustment order is read as an int and later narrowed to short for the
                // entity.
                int displayOrder = displayOrders.ElementAt(i).Formula.Formula.Value == "" ? 0 : displayOrders.ElementAt(i).Result.ToInt();

                decimal result;

                // A recalculated rebated line takes precedence: even if it has adjustment order 1
                // it keeps its own amount, and the difference goes to a later order-1 line.
                if (diffResults.Any(x => x.Item1 == i))
                {
                    // 整調金額があったらそれをもってくる
                    result = diffResults.First(x => x.Item1 == i).Item2;
                }
                else if (displayOrder == 1 && diff != 0)
                {
                    // 本処理対象ではないけど差額は最初に入ってくる「材料費」に足しておく
                    result = ((amounts.ElementAt(i).Result == null ? 0 : amounts.ElementAt(i).Result.ToDecimal()) + diff);
                     // Clearing diff means only the first qualifying order-1 line receives it.
                     // Any nonzero total is moved, and if no such line follows, no line
                     // receives it.
                     diff = 0;
                }
                else
                {
                    result = amounts.ElementAt(i).Result == null ? 0 : amounts.ElementAt(i).Result.ToDecimal();
                }

                // Arguments are positional: the display text goes before the amount, and the
                // evaluated comment, with trailing zeros removed, comes after the hidden flag.
                var entity = new
                    ExpenseItemEntity(
                    item.IsCombinedArea,
                    item.ConstitutionSequence,
                    item.ExpenseKindItemLevel,
                    item.ExpenseKindItemName,
                    item.ConstructionCostConstitutionType,
                    item.CombineAdditionTargetType,
                    item.IsDeemedAssignLine,
                    item.IsReferSingleColumn,
                    item.EditableType,
                    item.IsHiddenReportMainAreaItem,
                    item.IsHiddenReportNotMainAreaItem,
                    comment,
                    result,
                    isHidden,
                    RemoveDotZero(comments.ElementAt(i).Result?.ToString() ?? ""), (short)displayOrder,
                    item.ConstructionPriceAdjustmentMinimumLimit,
                    item.DisplayOrder,
                    item.IsChanged,
                    item.IsRebated,
                    item.IsConstructionPriceRebated);

                results.Add(entity);
            }

            return results;
        }

        private static string RemoveDotZero(string value)
        {
            decimal d;
            // When the text does not parse through Utility.TryParseRoundDecimal it is returned
            // unchanged, so non-numeric comment results pass through as they are.
            if (!Utility.TryParseRoundDecimal(value, out d))
            {
                return value;
            }
            // Formats with up to 14 decimals and drops trailing zeros, e.g. 1500.00 gives "1500"
            // and 0.50 gives "0.5".
            return d.ToString("0." + new string('#', 14));
        }

        private static string ReplaceOmittedString(short constitutionSequence, string formula)
        {
            if (string.IsNullOrEmpty(formula))
            {
                return string.Empty;
            }

            // Points "[X]" at the line's own amount, e.g. sequence 7 turns "[X]*0.1" into
            // "[X.7]*0.1"; null or empty input becomes an empty string.
            return formula.Replace("[X]", string.Format("[X.{0}]", constitutionSequence.ToString()));
        }

        private static Dictionary<string, string> MergeVariables(Dictionary<string, string> variables, IEnumerable<CalcResult> results)
        {
            if (results == null)
            {
                // With no results, the same dictionary instance is returned rather than a copy.
                return variables;
            }

            // Works on a copy so the caller's dictionary is not changed.
            var temp = new Dictionary<string, string>(variables);
            foreach (var item in results)
            {
                // A result named "[12]" becomes key "[X.12]"; its value passes through
                // RemoveDotZero, so 3000.00 is stored as "3000".
                var key = string.Format("[{0}.{1}]", "X", item.Formula.Name.Replace("[", string.Empty).Replace("]", string.Empty));
                var value = RemoveDotZero(item.Result.ToString());
                // Add throws if the key already exists, so the variables must not already hold
                // "[X.n]" keys and sequences must be unique.
                temp.Add(key, value);
            }

            return temp;
        }

        private static string FormatDisplayFormura(string formura, string roundFormula, Dictionary<string, string> variables, IEnumerable<CalcResult> results)
        {
            // Lookup table for the display text: the variables plus each result under its own
            // name, e.g. "[3]". A variable already named like a result makes Add throw.
            var val = new Dictionary<string, string>(variables);
            foreach (var item in results)
            {
                val.Add(item.Formula.Name, RemoveDotZero(item.Formula.Result.ToString()));
            }

            // Quoted literals are moved into the table as "[STR0]", "[STR1]" and so on before
            // spaces are removed and the text is upper-cased, so their spacing and case survive.
            // An odd number of quotes throws.
            string text = formura.Trim();
            //ダブルクォーテーションの数を数える
            int num = text.Where(x => x == '"').Count();
            //ダブルクォーテーションの数によって処理を分別
            if (num > 0)
            {
                //数が奇数の場合は例外とする
                if (num % 2 != 0) throw new Exception();

                //ダブルクォーテーションの数ループする
                for (int i = 0; i < num / 2; i++)
                {
                    //ダブルクォーテーションのインデックスを取得
                    int f = text.IndexOf('"', 0);
                    // Each pass takes the first remaining pair, e.g. IF([1]>0,"yes","no") becomes
                    // IF([1]>0,[STR0],[STR1]).
                    int e = text.IndexOf('"', f + 1);
                    //値を保存する
                    val.Add("[STR" + i.ToString() + "]", text.Substring(f + 1, e - f - 1));
                    string textL = text.Substring(0, f);
                    string textR = text.Substring(e + 1, text.Length - e - 1);
                    //ダブルクォーテーションで挟まれた文字列を[STRn]の値に置き換え
                    text = textL + "[STR" + i.ToString() + "]" + textR;
                }
            }

            //スペース
            char[] specialChars = @" ".ToCharArray();
            // From here on, positions refer to the space-free, upper-case text. The table copy
            // uses the default case-sensitive comparer, so its keys must be upper case to be found
            // later.
            text = specialChars.Aggregate(text, (s, c) => s.Replace(c.ToString(), ""));
            text = text.ToUpper();
            //丸括弧のインデックスと記号を保存する為のディクショナリ
            var keys = new System.Collections.Generic.SortedDictionary<int, string>();
            //丸括弧を取得
            int i2 = 0;
            // Records every "(" by position; the sorted dictionary keeps all brackets in text
            // order for the nesting walk.
            while (i2 >= 0)
            {
                i2 = text.IndexOf("(", i2);
                if (i2 >= 0)
                {
                    //丸括弧の位置を保存する
                    keys.Add(i2, "(");
                    i2++;
                }
            }
            //新たにKeyValueの配列を作り、Forで回せるように対応
            foreach (var myKey in keys.ToArray())
            {
                // Works on a snapshot because entries are moved: a "(" preceded by a known
                // function name is re-keyed to the start of the name, e.g. in "[3]*MAX(" the
                // bracket at 7 becomes key 4 with value "MAX(". Shorter names are tested first,
                // and LOG10( is reached only because "10(", "G10(" and "OG10(" match none of the
                // shorter names.
                if (myKey.Key >= 2)
                {
                    //配列の長さ2以上、丸括弧の値から2以上あるか調べる。片方の条件をクリアしなかった場合は括弧の中身を計算するだけ
                    if (text.Substring(myKey.Key - 2, 3) == "IF(")
                    {
                        keys.Remove(myKey.Key);
                        keys.Add(myKey.Key - 2, "IF(");
                    }
                    else if (text.Substring(myKey.Key - 2, 3) == "OR(")
                    {
                        keys.Remove(myKey.Key);
                        keys.Add(myKey.Key - 2, "OR(");
                    }
                    else if (myKey.Key >= 3)
                    {
                        if (text.Substring(myKey.Key - 3, 4) == "AND(")
                        {
                            keys.Remove(myKey.Key);
                            keys.Add(myKey.Key - 3, "AND(");
                        }
                        else if (text.Substring(myKey.Key - 3, 4) == "LOG(")
                        {
                            keys.Remove(myKey.Key);
                            keys.Add(myKey.Key - 3, "LOG(");
                        }
                        else if (text.Substring(myKey.Key - 3, 4) == "MAX(")
                        {
                            keys.Remove(myKey.Key);
                            keys.Add(myKey.Key - 3, "MAX(");
                        }
                        else if (text.Substring(myKey.Key - 3, 4) == "MIN(")
                        {
                            keys.Remove(myKey.Key);
                            keys.Add(myKey.Key - 3, "MIN(");
                        }
                        else if (text.Substring(myKey.Key - 3, 4) == "NOT(")
                        {
                            keys.Remove(myKey.Key);
                            keys.Add(myKey.Key - 3, "NOT(");
                        }
                        else if (text.Substring(myKey.Key - 3, 4) == "SUM(")
                        {
                            keys.Remove(myKey.Key);
                            keys.Add(myKey.Key - 3, "SUM(");
                        }
                        else if (myKey.Key >= 4)
                        {
                            if (text.Substring(myKey.Key - 4, 5) == "SQRT(")
                            {
                                keys.Remove(myKey.Key);
                                keys.Add(myKey.Key - 4, "SQRT(");
                            }
                            else if (myKey.Key >= 5)
                            {
                                //配列の長さ5以上、丸括弧の値から5以上あるか調べる。片方の条件をクリアしなかった場合は括弧の中身を計算するだけ
                                if (text.Substring(myKey.Key - 5, 6) == "LOG10(")
                                {
                                    keys.Remove(myKey.Key);
                                    keys.Add(myKey.Key - 5, "LOG10(");
                                }
                                else if (text.Substring(myKey.Key - 5, 6) == "POWER(")
                                {
                                    keys.Remove(myKey.Key);
                                    keys.Add(myKey.Key - 5, "POWER(");
                                }
                                else if (myKey.Key >= 6 && text.Substring(myKey.Key - 6, 7) == "CONCAT(")
                                {
                                    keys.Remove(myKey.Key);
                                    keys.Add(myKey.Key - 6, "CONCAT(");
                                }
                            }
                        }
                    }
                }
            }
            //丸括弧を取得
            i2 = 0;
            // Adds every ")" so the map now holds function starts, plain "(" and ")" in text
            // order.
            while (i2 >= 0)
            {
                i2 = text.IndexOf(")", i2);
                if (i2 >= 0)
                {
                    //丸括弧の位置を保存する
                    keys.Add(i2, ")");
                    i2++;
                }
            }
            //ネストする数調べるために使っているFor
            int count = 0;
            int start = 0;
            int dif = 0;
            // Walks the map with a nesting count. At depth 0 only a function start opens a span,
            // so top-level plain brackets and stray ")" are left as text; inside a span, any
            // opener adds one and ")" subtracts one.
            foreach (var myPair in keys)
            {
                switch (count)
                {
                    case 0:
                        switch (myPair.Value)
                        {
                            case "IF(":
                            case "AND(":
                            case "CONCAT(":
                            case "LOG(":
                            case "LOG10(":
                            case "MAX(":
                            case "MIN(":
                            case "NOT(":
                            case "OR(":
                            case "POWER(":
                            case "SQRT(":
                            case "SUM(":
                                start = myPair.Key;
                                count++;
                                break;
                        }
                        break;
                    default:
                        switch (myPair.Value)
                        {
                            //ネストしている関数で関数が付いているものは全て加算
                            case "AND(":
                            case "LOG(":
                            case "MAX(":
                            case "MIN(":
                            case "NOT(":
                            case "SUM(":
                            case "CONCAT(":
                            case "LOG10(":
                            case "POWER(":
                            case "OR(":
                            case "IF(":
                            case "SQRT(":
                                count++;
                                break;
                            //丸括弧が開いたら加算
                            case "(":
                                count++;
                                break;
                            //丸括弧が閉まったら減算
                            case ")":
                                count--;
                                break;
                            default:
                                throw new Exception();
                        }
                        //関数と丸括弧が対応しているか判定
                        if (count == 0)
                        {
                            //関数を抜き出した時点でそれに由来する丸括弧は消すため、一々配列が数えた値から1減らすのは辛いので設定しておいた値を使い切る
                            string partialFormula = text.Substring(start - dif, ((myPair.Key - dif) - (start - dif) + 1));
                            //計算をし計算結果を式の中に埋め込む
                            var f = new FormulaSet(new[] { new PartialFormula("[0]", partialFormula, roundFormula, true, false) });
                            // When the count returns to 0, the whole call, from function name to
                            // its matching ")", is evaluated alone with the line's round formula
                            // and the lookup table, and its result text replaces it.
                            var c = new CalculateExecutor(val, f, isLogEnabled: false).Results;
                            string textL = text.Substring(0, start - dif);
                            string textR = text.Substring(myPair.Key - dif + 1, text.Length - (myPair.Key - dif) - 1);
                            string val2 = textL + RemoveDotZero(c.First().Formula.Result.ToString()) + textR;
                            // dif is how much the text has shrunk so far, so original positions
                            // still map to the current text. Example: in "[3]*MAX([1],[2])" the
                            // span runs from 4 to 15; if it evaluates to 200, the text becomes
                            // "[3]*200", dif becomes 9, and a later call at original position p is
                            // read at p-9.
                            dif += (text.Length - val2.Length);
                            text = val2;
                        }
                        break;
                }
            }
            // Quotes left after evaluation are stored under "[STR_n]", a different prefix, so they
            // do not clash with the first placeholders already in the table.
            int number = text.Where(x => x == '"').Count();
            if (number > 0)
            {
                if (number % 2 != 0) throw new Exception();
                for (int i = 0; i < number / 2; i++)
                {
                    int f = text.IndexOf('"', 0);
                    int e = text.IndexOf('"', f + 1);
                    val.Add("[STR_" + i.ToString() + "]", text.Substring(f + 1, e - f - 1));
                    string textL = text.Substring(0, f);
                    string textR = text.Substring(e + 1, text.Length - e - 1);
                    text = textL + "[STR_" + i.ToString() + "]" + textR;
                }
            }
            dif = 0;
            // The bracket count is taken once; each step replaces the leftmost "[...]" with its
            // table value, e.g. "[3]*200" with [3] = 5 gives "5*200".
            int number1 = text.Where(x => x == '[').Count();
            if (number1 > 0)
            {
                for (int i = 0; i < number1; i++)
                {
                    int s = text.IndexOf('[', 0);
                    int e = text.IndexOf(']', s + 1);
                    string key = text.Substring(s, e - s + 1);
                    string textL = text.Substring(0, s);
                    string textR = text.Substring(e + 1, text.Length - e - 1);
                    // A name that is not in the table throws KeyNotFoundException.
                    text = textL + val[key] + textR;
                }
            }

            return text;
        }

        public static IList<ExpenseItemEntity> ApplyChangeState(IEnumerable<ExpenseItemEntity> entities, IEnumerable<ExpenseItemEntity> changedItems)
        {
            foreach (var entity in entities)
            {
                // An entity's flag becomes true only when some changed item with the same sequence
                // has that flag set; entities with no match are reset to false.
                entity.IsChanged = changedItems.Any(x => x.IsChanged && x.ConstitutionSequence == entity.ConstitutionSequence);
                entity.IsConstructionPriceRebated = changedItems.Any(x => x.IsConstructionPriceRebated && x.ConstitutionSequence == entity.ConstitutionSequence);
            }

            // The flags are set on the enumerated objects themselves, and the read-only list holds
            // those same objects, so entities must yield the same instances on each enumeration.
            return entities.ToList().AsReadOnly();
        }
    }
}
