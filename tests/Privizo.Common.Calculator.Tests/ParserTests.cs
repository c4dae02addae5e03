/*
 * Checks the two parsers on their own. One turns a formula into space-separated reverse Polish
 * notation, which a splitter cuts into tokens with positions. The other parses a round formula
 * into its kind and method-length pairs, or into an error.
 */
using System.Linq;
using Privizo.Common.Calculator.Parsers;
using Privizo.Common.Calculator.Splitters;
using Privizo.Elements;
using Privizo.Types;
using Xunit;

namespace Privizo.Common.Calculator.Tests
{
    public class ParserTests
    {
        [Fact]
        public void FormulaIsSplitIntoReversePolishNotation()
        {
            // Operands come out in reverse order, and the if arguments are wrapped in parentheses
            // with the last argument first.
            var rpn = new Parser("1+2*[A]-if([B]>1,[C],0)").GetString();
            Assert.Equal("( 0 ) ( [C] ) 1 [B] > if [A] 2 * 1 + -", rpn);

            var parts = new ReversePolishNotationFormulaSplitter(new FormulaElement(rpn)).FormulaSplitResult.FormulaParts.ToArray();
            Assert.Equal(new[] { "( 0 )", "( [C] )", "1", "[B]", ">", "if", "[A]", "2", "*", "1", "+", "-" }, parts.Select(x => x.Formula.Value).ToArray());
            // Each position is the token's start offset in the RPN text. "( 0 )" takes offsets 0
            // to 4 plus a space, so "( [C] )" starts at 6 and "1" starts at 14.
            Assert.Equal(new[] { 0, 6, 14, 16, 20, 22, 25, 29, 31, 33, 35, 37 }, parts.Select(x => x.Position.Value).ToArray());
        }

        [Fact]
        public void RoundFormulaGivesKindMethodsAndLengths()
        {
            var result = new RoundFormulaParser(new FormulaElement("{2:(1:2),(3:-3)}")).RoundFormulaParseResult;
            Assert.False(result.HasError);
            Assert.Equal(RoundKindType.EnumRoundKind.SET_INDIVIDUAL, result.RoundKind.Value);
            Assert.Equal(new[] { (RoundMethodType.ROUNDMETHOD_ROUND, 2), (RoundMethodType.ROUNDMETHOD_ROUNDDOWN, -3) },
                result.RoundMethods.Select(x => (x.RoundMethod.Value, x.RoundLength.Value)).ToArray());

            Assert.Equal(RoundKindType.EnumRoundKind.APPLY_GLOBAL_SETTING, new RoundFormulaParser(new FormulaElement("{1}")).RoundFormulaParseResult.RoundKind.Value);
            // Two parts with one separator fit neither the {1} form nor the {2:method:length}
            // form, so parsing reports a single error.
            var error = new RoundFormulaParser(new FormulaElement("{2:1}")).RoundFormulaParseResult;
            Assert.True(error.HasError);
            Assert.Equal("区切り文字数が不正です。", error.Errors.Single().ErrorMessage.Value);
        }
    }
}
