/*
 * Turns a formula string into a reverse Polish notation token list inside a ParseResult or, for
 * text already in that notation, only splits it into parts. Infix text is tokenized by
 * FormulaSplitter and converted recursively: MakeReversePolishNotation tries each level method in
 * a fixed order and keeps the first that finds its operator outside brackets, so comparisons bind
 * loosest, then + and -, *, /, a leading sign, ^, and last brackets and function calls. Results,
 * error results included, go into a static cache keyed by kind and text and shared by all
 * instances. Malformed input mostly throws a bare Exception rather than returning an error result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Splitters;
using Privizo.Elements;

namespace Privizo.Common.Calculator.Parsers {

    public class Parser
    {
        // Cache
        private static readonly Dictionary<Tuple<StringKindForParse, string>, ParseResult> ResultCache = new Dictionary<Tuple<StringKindForParse, string>, ParseResult> ();
        public ParseResult Result { get; }
        public String OriginalFomulaString { get; }

        /// <summary>
        /// FOMULA means infix text to tokenize and convert; REVERSE_POLISH_NOTATION means text
        /// already in that notation, which is only split into parts.
        /// </summary>
        public enum StringKindForParse
        {
            FOMULA
            ,REVERSE_POLISH_NOTATION
        }

        public Parser(string exp, StringKindForParse kind = StringKindForParse.FOMULA)
        {
            OriginalFomulaString = exp;
            // Null or empty text yields an error result with message ArgumentOutOfRange and
            // position -1, and is never cached.
            if (string.IsNullOrEmpty(exp))
            {
                Result = new ParseResult(true, -1, "ArgumentOutOfRange", 0);
            }
            else
            {
                // Check cache first
                var key = new Tuple<StringKindForParse, string>(kind, exp);
                // Lookup and store take the lock separately and parsing runs outside it, so two
                // threads given the same new text may both parse it, and the later store replaces
                // the earlier entry.
                lock (ResultCache)
                {
                    if (ResultCache.TryGetValue(key, out ParseResult cachedtResult))
                    {
                        Result = cachedtResult;
                        return;
                    }
                }

                switch (kind) {
                    case StringKindForParse.FOMULA:
                        var splitter = new FormulaSplitter(new FormulaElement(exp));
                        var rpn = splitter.Split();
                        // end is rpn.Count-1; with no tokens it is -1, start > end, and the "no
                        // string for parse" error result at position 0 comes back instead of an
                        // exception.
                        this.Result = MakeReversePolishNotation(rpn, 0, rpn.Count-1);
                        break;
                    case StringKindForParse.REVERSE_POLISH_NOTATION:
                        var splitter2 = new ReversePolishNotationFormulaSplitter(new FormulaElement(exp));
                        // Each split part becomes one token unchanged, so a bracket group such as
                        // "( x y + )" stays a single token, the same shape makeRPN_level6 emits
                        // for if arguments.
                        this.Result = new ParseResult(splitter2.FormulaSplitResult.FormulaParts.Select(x => x.Formula.Value).ToList());
                        break;
                    default:
                        throw new Exception();
                }

                // Update cache
                lock (ResultCache)
                {
                    // Reached only when nothing threw, so an exception leaves the cache untouched.
                    ResultCache[key] = Result;
                }
            }
        }

        public string GetString()
        {
            // Tokens are joined by single spaces; an if argument token already holds its own
            // spaced "( ... )".
            return string.Join(" ", Result.Result);
        }

        /// <summary>
        /// Converts the inclusive token range start..end. A level returns null when its operator
        /// does not occur outside brackets in the range, so the first level to split takes the
        /// loosest-binding operator. makeRPN_level6 either returns or throws whenever start &lt;=
        /// end, so the closing error result, carrying start as its position, is reached only for an
        /// empty range; most callers turn it into an exception.
        /// </summary>
        private ParseResult MakeReversePolishNotation(List<StringPos> items, int start, int end)
        {
            if (start == end)
            {
                return new ParseResult(new List<string> { items[start].Str }, false, -1, "success", 0);
            }
            ParseResult result = makeRPN_level0(items, start, end);
            if (result != null)
            {
                return result;
            }
            result = makeRPN_level1(items, start, end);
            if (result != null)
            {
                return result;
            }
            result = makeRPN_level2(items, start, end);
            if (result != null)
            {
                return result;
            }
            result = makeRPN_level3(items, start, end);
            if (result != null)
            {
                return result;
            }
            result = makeRPN_level4(items, start, end);
            if (result != null)
            {
                return result;
            }
            result = makeRPN_level5(items, start, end);
            if (result != null)
            {
                return result;
            }
            result = makeRPN_level6(items, start, end);
            if (result != null)
            {
                return result;
            }
            return new ParseResult(null, true, start, "no string for parse", 0);
        }

        // = <> < <= > >=
        private ParseResult makeRPN_level0(List<StringPos> items, int start, int end)
        {
            // Operands are prepended and operators appended, so operands come out right to left
            // before the operators: a < b gives [a, <] in the loop and [b, a, <] after the tail
            // insert, and a = b = c gives [c, b, a, =, =].
            var retVal = new List<string>();
            int valuePos = start;
            // While positive, tokens are skipped except ")" which closes one level; a nested "("
            // still adds one because it is tested first.
            int betweenBrackets = 0;
            for (int i = start; i <= end; i++)
            {
                if (items[i].Str == "(")
                {
                    betweenBrackets++;
                }
                else if (betweenBrackets > 0)
                {
                    if (items[i].Str == ")")
                    {
                        betweenBrackets--;
                    }
                }
                else if (items[i].Str == "=" || items[i].Str == "<>" || items[i].Str == "<" || items[i].Str == "<=" || items[i].Str == ">" || items[i].Str == ">=")
                {
                    // A comparison at the range start or right after a token FactorFactory reports
                    // as an operator or function has no left operand and throws.
                    if (i == start || items[i - 1].Str == "(" || FactorFactory.IsOperatorOrFunction(items[i - 1].Str))
                    {
                        //以下の形式で指定されていることを期待する。
                        // value operator value
                        throw new Exception();
                    }
                    else
                    {
                        var valueR = MakeReversePolishNotation(items, valuePos, i - 1);
                        if (valueR.HasError)
                        {
                            // An operand that comes back as an error result is turned into an
                            // exception, as at every level.
                            throw new Exception();
                        }
                        retVal.InsertRange(0, valueR.Result);
                        retVal.Add(items[i].Str);
                        valuePos = i + 1;
                    }
                }
            }
            // valuePos moves only when an operator was found, so an unchanged valuePos means this
            // level does not apply and null lets the next level try. A trailing comparison leaves
            // valuePos at end+1, whose empty range yields an error result that throws below.
            if (valuePos != start)
            {
                var valueR = MakeReversePolishNotation(items, valuePos, end);
                if (valueR.HasError)
                {
                    throw new Exception();
                }
                retVal.InsertRange(0, valueR.Result);
                return new ParseResult(retVal);
            }
            return null;
        }

        // 「+」と「-(引算)」の処理
        private ParseResult makeRPN_level1(List<StringPos> items, int start, int end)
        {
            var retVal = new List<string>();
            int valuePos = start;
            int betweenBrackets = 0;
            for (int i = start; i <= end; i++)
            {
                if (items[i].Str == "(")
                {
                    betweenBrackets++;
                }
                else if (betweenBrackets > 0)
                {
                    if (items[i].Str == ")")
                    {
                        betweenBrackets--;
                    }
                }
                else if (items[i].Str == "+" || items[i].Str == "-")
                {
                    // A + or - at the range start or right after "(" is a sign and is left for
                    // makeRPN_level4; -a + b splits only at +, giving [b, a, -s, +].
                    if (i != start && items[i - 1].Str != "(")
                    {
                        // A + or - right after a token FactorFactory reports as an operator or
                        // function throws instead of being read as a sign.
                        if (FactorFactory.IsOperatorOrFunction(items[i - 1].Str))
                        {
                            //以下の形式で指定されていることを期待する。
                            // operator (+ or -) value
                            throw new Exception();
                        }
                        {
                            var valueR = MakeReversePolishNotation(items, valuePos, i - 1);
                            if (valueR.HasError)
                            {
                                throw new Exception();
                            }
                            retVal.InsertRange(0, valueR.Result);
                            retVal.Add(items[i].Str);
                            valuePos = i + 1;
                        }
                    }
                }
            }
            if (valuePos != start)
            {
                // valuePos past end means the range ends with the operator and has no right
                // operand.
                if (valuePos > end)
                {
                    throw new Exception();
                }

                var valueR = MakeReversePolishNotation(items, valuePos, end);
                if (valueR.HasError)
                {
                    throw new Exception();
                }
                retVal.InsertRange(0, valueR.Result);
                return new ParseResult(retVal);
            }
            return null;
        }

        // 「*」の処理
        private ParseResult makeRPN_level2(List<StringPos> items, int start, int end)
        {
            // This level runs before the / level, so * is split first and binds looser: a / b * c
            // splits at * into a / b and c, giving [c, b, a, /, *].
            var retVal = new List<string>();
            int valuePos = start;
            int betweenBrackets = 0;
            for (int i = start; i <= end; i++)
            {
                if (items[i].Str == "(")
                {
                    betweenBrackets++;
                }
                else if (betweenBrackets > 0)
                {
                    if (items[i].Str == ")")
                    {
                        betweenBrackets--;
                    }
                }
                else if (items[i].Str == "*")
                {
                    if (i == start || items[i - 1].Str == "(" || FactorFactory.IsOperatorOrFunction(items[i - 1].Str))
                    {
                        //以下の形式で指定されていることを期待する。
                        // value operator value
                        throw new Exception();
                    }
                    else
                    {
                        var valueR = MakeReversePolishNotation(items, valuePos, i - 1);
                        if (valueR.HasError)
                        {
                            throw new Exception();
                        }
                        retVal.InsertRange(0, valueR.Result);
                        retVal.Add(items[i].Str);
                        valuePos = i + 1;
                    }
                }
            }
            if (valuePos != start)
            {
                if (valuePos > end)
                {
                    throw new Exception();
                }
                var valueR = MakeReversePolishNotation(items, valuePos, end);
                if (valueR.HasError)
                {
                    throw new Exception();
                }
                retVal.InsertRange(0, valueR.Result);
                return new ParseResult(retVal);
            }
            return null;
        }

        // 「/」の処理
        private ParseResult makeRPN_level3(List<StringPos> items, int start, int end)
        {
            // Division chains stay flat like the other levels: a / b / c gives [c, b, a, /, /].
            var retVal = new List<string>();
            int valuePos = start;
            int betweenBrackets = 0;
            for (int i = start; i <= end; i++)
            {
                if (items[i].Str == "(")
                {
                    betweenBrackets++;
                }
                else if (betweenBrackets > 0)
                {
                    if (items[i].Str == ")")
                    {
                        betweenBrackets--;
                    }
                }
                else if (items[i].Str == "/")
                {
                    if (i == start || items[i - 1].Str == "(" || FactorFactory.IsOperatorOrFunction(items[i - 1].Str))
                    {
                        //以下の形式で指定されていることを期待する。
                        // value operator value
                        throw new Exception();
                    }
                    else
                    {
                        var valueR = MakeReversePolishNotation(items, valuePos, i - 1);
                        if (valueR.HasError)
                        {
                            throw new Exception();
                        }
                        retVal.InsertRange(0, valueR.Result);
                        retVal.Add(items[i].Str);
                        valuePos = i + 1;
                    }
                }
            }
            if (valuePos != start)
            {
                if (valuePos > end)
                {
                    throw new Exception();
                }
                var valueR = MakeReversePolishNotation(items, valuePos, end);
                if (valueR.HasError)
                {
                    throw new Exception();
                }
                retVal.InsertRange(0, valueR.Result);
                return new ParseResult(retVal);
            }
            return null;
        }

        // 符号「+」「-」の処理
        private ParseResult makeRPN_level4(List<StringPos> items, int start, int end)
        {
            // An empty range returns null so MakeReversePolishNotation falls through to its error
            // result.
            if (start > end)
            {
                return null;
            }
            // Reached only after all binary levels except ^ found nothing at the top level, so the
            // sign covers the rest of the range: -a ^ b gives [b, a, ^, -s].
            if (items[start].Str == "+" || items[start].Str == "-")
            {
                var valueR = MakeReversePolishNotation(items, start + 1, end);
                if (valueR.HasError)
                {
                    throw new Exception();
                }
                // The suffix turns - into -s and + into +s, keeping signs apart from the binary
                // operators.
                var computed = items[start].Str + "s";
                return new ParseResult(new List<string>(valueR.Result) { computed });
            }
            return null;
        }

        // 「^」の処理
        private ParseResult makeRPN_level5(List<StringPos> items, int start, int end)
        {
            // Same flat splitting as the other binary levels, so a ^ b ^ c gives [c, b, a, ^, ^].
            var retVal = new List<string>();
            int valuePos = start;
            int betweenBrackets = 0;
            for (int i = start; i <= end; i++)
            {
                if (items[i].Str == "(")
                {
                    betweenBrackets++;
                }
                else if (betweenBrackets > 0)
                {
                    if (items[i].Str == ")")
                    {
                        betweenBrackets--;
                    }
                }
                else if (items[i].Str == "^")
                {
                    if (i == start || items[i - 1].Str == "(" || FactorFactory.IsOperatorOrFunction(items[i - 1].Str))
                    {
                        //以下の形式で指定されていることを期待する。
                        // value operator value
                        throw new Exception();
                    }
                    else
                    {
                        var valueR = MakeReversePolishNotation(items, valuePos, i - 1);
                        if (valueR.HasError)
                        {
                            throw new Exception();
                        }
                        retVal.InsertRange(0, valueR.Result);
                        retVal.Add(items[i].Str);
                        valuePos = i + 1;
                    }
                }
            }
            if (valuePos != start)
            {
                if (valuePos > end)
                {
                    throw new Exception();
                }
                var valueR = MakeReversePolishNotation(items, valuePos, end);
                if (valueR.HasError)
                {
                    throw new Exception();
                }
                retVal.InsertRange(0, valueR.Result);
                return new ParseResult(retVal);
            }
            return null;
        }

        // 括弧と関数の処理
        private ParseResult makeRPN_level6(List<StringPos> items, int start, int end)
        {
            if (start > end)
            {
                return null;
            }
            // A range opening with "(" and closing with ")" is converted without the outer pair;
            // one opening with "(" but not ending in ")" falls to the final throw.
            if (items[start].Str == "(")
            {
                if (items[end].Str == ")")
                {
                    // () Between
                    return this.MakeReversePolishNotation(items, start + 1, end - 1);
                }
            }
            else
            {
                // if is matched case-insensitively, but the original spelling is what is passed to
                // GetCountOfArgs and appended.
                if (items[start].Str.ToLower() == "if" && items[start + 1].Str == "(")
                {
                    // if
                    if (items[end].Str != ")")
                    {
                        throw new Exception();
                    }
                    // The first argument is inlined as plain tokens, while each later argument is
                    // inserted at the front as one token of "(" plus its tokens plus ")", space
                    // separated: if(c, x, y) gives ["( y )", "( x )", c, if].
                    var retVal = new List<string>();
                    int argsCount = 0;
                    int valuePos = start + 2;

                    int betweenBrackets = 0;
                    for (int i = start + 2; i <= end - 1; i++)
                    {
                        if (items[i].Str == "(")
                        {
                            betweenBrackets++;
                        }
                        else if (betweenBrackets > 0)
                        {
                            if (items[i].Str == ")")
                            {
                                betweenBrackets--;
                            }
                        }
                        else if (items[i].Str == ",")
                        {
                            // A comma at the first argument position, after "(" or after an
                            // operator or function name marks a missing argument and throws.
                            if (i == start + 2 || items[i - 1].Str == "(" || FactorFactory.IsOperatorOrFunction(items[i - 1].Str))
                            {
                                //以下の形式で指定されていることを期待する。
                                // if(value,value,value) value以外は省略可能
                                throw new Exception();
                            }
                            var valueR = MakeReversePolishNotation(items, valuePos, i - 1);
                            if (valueR.HasError)
                            {
                                throw new Exception();
                            }
                            if (argsCount == 0)
                            {
                                retVal.InsertRange(0, valueR.Result);
                            }
                            else
                            {
                                var add = new StringBuilder("(");
                                foreach (var s in valueR.Result)
                                {
                                    add.Append(" " + s);
                                }
                                add.Append(" )");
                                retVal.Insert(0, add.ToString());
                            }
                            ++argsCount;
                            valuePos = i + 1;
                        }
                    }
                    // Handles the text after the last comma, or the whole inside when there is
                    // none; both tests fail only for if(), which adds no argument. A comma right
                    // before the closing bracket, as in if(a,), leaves valuePos at end and throws.
                    if (valuePos != start + 2 || valuePos != end)
                    {
                        if (valuePos != start + 2 && valuePos == end)
                        {
                            //以下の形式で指定されていることを期待する。
                            // if(value,value,value) value以外は省略可能
                            throw new Exception();
                        }
                        else
                        {
                            var valueR = MakeReversePolishNotation(items, valuePos, end - 1);
                            if (valueR.HasError)
                            {
                                throw new Exception();
                            }
                            if (argsCount == 0)
                            {
                                retVal.InsertRange(0, valueR.Result);
                            }
                            else
                            {
                                var add = new StringBuilder("(");
                                foreach (var s in valueR.Result)
                                {
                                    add.Append(" " + s);
                                }
                                add.Append(" )");
                                retVal.Insert(0, add.ToString());
                            }
                            ++argsCount;
                        }
                    }
                    // if()のif
                    if (!FactorFactory.GetCountOfArgs(items[start].Str, out int retIfArgsCount) || retIfArgsCount != argsCount)
                    {
                        throw new Exception();
                    }
                    retVal.Add(items[start].Str);
                    return new ParseResult(retVal);
                }
                else if (items[start + 1].Str == "(")
                {
                    if (items[end].Str != ")")
                    {
                        throw new Exception();
                    }
                    if (!FactorFactory.GetCountOfArgs(items[start].Str, out int retArgsCount))
                    {
                        throw new Exception();
                    }
                    var retVal = new List<string>();
                    int argsCount = 0;
                    int valuePos = start + 2;

                    int betweenBrackets = 0;
                    for (int i = start + 2; i <= end - 1; i++)
                    {
                        if (items[i].Str == "(")
                        {
                            betweenBrackets++;
                        }
                        else if (betweenBrackets > 0)
                        {

                            if (items[i].Str == ")")
                            {
                                betweenBrackets--;
                            }
                        }
                        else if (items[i].Str == ",")
                        {
                            // argsCount here counts commas, one less than the arguments so far, so
                            // with a fixed count of 2 this throws at the third comma of
                            // f(a,b,c,d), while f(a,b,c) passes and fails the final count check.
                            ++argsCount;
                            if (retArgsCount != -1)
                            {
                                if (argsCount > retArgsCount)
                                {
                                    // 数が足りないのは評価するので、 引数の数が多い場合はエラー
                                    throw new Exception();
                                }
                            }
                            // Unlike the if branch, a comma right after another comma is also
                            // rejected here.
                            if (i == start + 2 || items[i - 1].Str == "(" || items[i - 1].Str == "," || FactorFactory.IsOperatorOrFunction(items[i - 1].Str))
                            {
                                //以下の形式で指定されていることを期待する。
                                // func(value,value,value) value以外は省略可能
                                throw new Exception();
                            }
                            var valueR = MakeReversePolishNotation(items, valuePos, i - 1);
                            if (valueR.HasError)
                            {
                                throw new Exception();
                            }
                            // Arguments are prepended, so f(a, b) lists b's tokens before a's.
                            retVal.InsertRange(0, valueR.Result);
                            valuePos = i + 1;
                        }
                    }
                    if (valuePos != start + 2 || valuePos != end)
                    {
                        if (valuePos != start + 2 && valuePos == end)
                        {
                            //以下の形式で指定されていることを期待する。
                            // func(value,value,value) value以外は省略可能
                            throw new Exception();
                        }
                        else
                        {
                            var valueR = MakeReversePolishNotation(items, valuePos, end - 1);
                            if (valueR.HasError)
                            {
                                throw new Exception();
                            }
                            retVal.InsertRange(0, valueR.Result);
                        }
                        ++argsCount;
                    }
                    // A negative count from FactorFactory marks a function with any number of
                    // arguments: the actual count is emitted as its own token before the name, so
                    // f(a, b) gives [b, a, 2, f]. A fixed count must match exactly.
                    if (retArgsCount >= 0)
                    {
                        // 引数の数が一致しなければエラー
                        if (retArgsCount != argsCount)
                        {
                            throw new Exception();
                        }
                    }
                    else
                    {
                        retVal.Add(argsCount.ToString());
                    }
                    retVal.Add(items[start].Str);
                    return new ParseResult(retVal);
                }
            }
            // Reached when a range of several tokens has no operator outside brackets, no
            // enclosing bracket pair and no function call, such as two adjacent values.
            throw new Exception();
        }
    }
}
