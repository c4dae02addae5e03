/*
 * Parses a rounding setting written in braces into a RoundFormulaParseResultEntity holding the
 * source element, a rounding kind and, for individual settings, method and length pairs. Empty
 * text and {0} give the none kind, {1} the global setting, {2:m:l} one individual setting and
 * {2:(m:l),(m:l)} several; anything else gives a result with no kind and one error message. All
 * work happens in the constructor, and each helper check stores its own error or none result, so
 * the constructor only returns when one fails.
 */
using Privizo.Common.Calculator.Entities;
using Privizo.Elements;
using Privizo.Entities;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Common.Calculator.Parsers
{
    public class RoundFormulaParser
    {
        private FormulaElement RoundFormula { get; set; }
        public RoundFormulaParseResultEntity RoundFormulaParseResult { get; private set; }

        public RoundFormulaParser(FormulaElement roundFormula)
        {
            RoundFormula = roundFormula;

            if (!IsNotNullOrEmpty(RoundFormula.Value))
                return;

            if (!ValidBetweenBrackets(RoundFormula.Value))
                return;

            // Strips the braces: {2:1:0} becomes 2:1:0.
            var roundFormulaValue = RoundFormula.Value.Substring(1, RoundFormula.Value.Length - 2);

            if (roundFormulaValue.IndexOf(':') == -1)
            {
                if (roundFormulaValue == "0")
                {
                    SetResultNone();
                    return;
                }

                if (roundFormulaValue == "1")
                {
                    SetResultInheritOverallSettings();
                    return;
                }

                SetResultError("端数処理区分が不正です。");

                return;
            }

            // With a colon present only kind 2 is accepted, and the colon must follow it directly.
            if (roundFormulaValue.First() != '2')
            {
                SetResultError("端数処理区分が不正です。");
                return;
            }

            if (roundFormulaValue[1] != ':')
            {
                SetResultError("区切り文字が不正です。");
                return;
            }

            roundFormulaValue = roundFormulaValue.Substring(2);

            // Without a comma the rest must be exactly method:length. {2:(1:0)} takes this path,
            // splits into "(1" and "0)", and fails the number check, so a lone bracketed pair is
            // rejected.
            if (roundFormulaValue.IndexOf(',') == -1)
            {
                var formulas = roundFormulaValue.Split(':');
                if (formulas.Count() == 2)
                {
                    if (!IsNumeric(formulas[0]))
                    {
                        return;
                    }
                    if (!IsNumeric(formulas[1]))
                    {
                        return;
                    }
                    var roundMethodEntity = new RoundMethodEntity(
                        new RoundMethodElement(int.Parse(formulas[0])),
                        new RoundLengthElement(int.Parse(formulas[1])));
                    SetResultIndividualSettings(new RoundMethodEntity[] { roundMethodEntity });
                }
                else
                {
                    SetResultError("区切り文字数が不正です。");
                }
                return;
            }

            var individualSettings = new List<RoundMethodEntity>();
            // Each comma-separated piece must be a bracketed method:length pair; the first bad
            // piece ends parsing with its error and no partial list is kept.
            var betweenBracketes = roundFormulaValue.Split(',');
            foreach (var betweenBracket in betweenBracketes)
            {
                if (!ValidBetweenBrackets(betweenBracket, '(', ')'))
                {
                    return;
                }
                var formulas = betweenBracket.Substring(1, betweenBracket.Length - 2).Split(':');
                if (formulas.Count() == 2)
                {
                    if (!IsNumeric(formulas[0]))
                    {
                        return;
                    }
                    if (!IsNumeric(formulas[1]))
                    {
                        return;
                    }

                    var roundMethodEntity = new RoundMethodEntity(
                        new RoundMethodElement(int.Parse(formulas[0])),
                        new RoundLengthElement(int.Parse(formulas[1])));

                    individualSettings.Add(roundMethodEntity);
                }
                else
                {
                    SetResultError("区切り文字数が不正です。");
                    return;
                }
            }

            SetResultIndividualSettings(individualSettings);

            return;
        }

        /// <summary>
        /// Stores the none result as a side effect, so empty text is not an error.
        /// </summary>
        private bool IsNotNullOrEmpty(string formula)
        {
            if (string.IsNullOrEmpty(formula))
            {
                SetResultNone();
                return false;
            }
            return true;
        }

        private bool IsNumeric(string formula)
        {
            // int.TryParse with its default style also accepts surrounding white space and a
            // leading sign.
            if (!int.TryParse(formula, out _))
            {
                SetResultError("数値が不正です。");
                return false;
            }
            return true;
        }

        private bool ValidBetweenBrackets(string formula, char firstBracket = '{', char lastBracket = '}')
        {
            // Length is tested first so First and Last, which throw on an empty sequence, are not
            // reached for empty text.
            if (formula.Length == 0 || formula.First() != firstBracket || formula.Last() != lastBracket)
            {
                SetResultError(string.Format("{0}{1}で括られていません。", firstBracket, lastBracket));
                return false;
            }
            return true;
        }

        private void SetResultNone()
        {
            RoundFormulaParseResult = new RoundFormulaParseResultEntity(
                RoundFormula,
                new RoundKindElement(RoundKindType.EnumRoundKind.SET_NONE),
                null
                );
        }

        private void SetResultInheritOverallSettings()
        {
            RoundFormulaParseResult = new RoundFormulaParseResultEntity(
                RoundFormula,
                new RoundKindElement(RoundKindType.EnumRoundKind.APPLY_GLOBAL_SETTING),
                null
                );
        }

        private void SetResultIndividualSettings(IEnumerable<RoundMethodEntity> roundMethods)
        {
            RoundFormulaParseResult = new RoundFormulaParseResultEntity(
                RoundFormula,
                new RoundKindElement(RoundKindType.EnumRoundKind.SET_INDIVIDUAL),
                roundMethods
                );
        }

        /// <summary>
        /// An error result carries no kind and no methods, only the one message.
        /// </summary>
        private void SetResultError(string massage)
        {
            RoundFormulaParseResult = new RoundFormulaParseResultEntity(
                RoundFormula,
                null,
                null,
                new List<ErrorEntity>() { new ErrorEntity(new ErrorMessageElement(massage)) }
            );
        }

    }
}
