/*
 * Splits the formula's text into tokens, each paired with the index where it starts, counted in
 * text elements rather than chars. A single pass walks the string once, keeping a start index for
 * the token being built. Spaces end a token and are dropped. Operators, parentheses, commas and
 * comparison signs become tokens of their own. Text inside [ ], " " or { } is kept whole, brackets
 * and quotes included, and a { } group is also wrapped in an extra pair of double quotes. For
 * example, a+b gives "a"@0, "+"@1, "b"@2.
 */
using Privizo.Elements;
using System.Collections.Generic;
using System.Globalization;


namespace Privizo.Common.Calculator.Splitters
{
    /// <summary>
    /// Each instance reads one formula, set in the constructor, and builds its token list in Split.
    /// </summary>
    public class FormulaSplitter
    {
        private FormulaElement Formula { get; set; }
        /// <summary>
        /// Created once per instance. Split appends to this list and returns the same list object,
        /// so a second call adds a second set of tokens after the first.
        /// </summary>
        private List<StringPos> FormulaParts { get; set; } = new List<StringPos>();

        /// <summary>
        /// Only stores the formula; no parsing happens until Split is called.
        /// </summary>
        public FormulaSplitter(FormulaElement formula)
        {
            Formula = formula;
        }

        public List<StringPos> Split()
        {
            // All indices below count text elements, so a surrogate pair or a combining sequence
            // counts as one position, and each StringPos index is in those units.
            var ei = new StringInfo(Formula.Value);

            int startIndex = 0;
            int i = 0;

            // At most one of these flags is set at a time, because while any of them is set the
            // loop skips every other check until the matching closer.
            bool rowFlag = false;
            bool textFlag = false;
            bool rangeFlag = false;

            for (; i < ei.LengthInTextElements; i++)
            {
                string subString = ei.SubstringByTextElements(i, 1);

                // row
                if (rowFlag)
                {
                    if (subString == "]")
                    {
                        // The length runs from the opening [ through this ], so the token keeps
                        // both brackets, e.g. [r1] at 3 gives len 6-3+1 = 4.
                        int len = i - startIndex + 1;
                        if (len > 0)
                        {
                            string value = ei.SubstringByTextElements(startIndex, len);
                            FormulaParts.Add(new StringPos(value, startIndex));
                        }
                        startIndex = i + 1;
                        rowFlag = false;
                    }
                    continue;
                }

                // text
                if (textFlag)
                {
                    // There is no escape for a quote inside text: the next quote always closes it,
                    // so "a""b" yields the two tokens "a" and "b".
                    if (subString == @"""")
                    {
                        int len = i - startIndex + 1;
                        if (len > 0)
                        {
                            string value = ei.SubstringByTextElements(startIndex, len);
                            FormulaParts.Add(new StringPos(value, startIndex));
                        }
                        startIndex = i + 1;
                        textFlag = false;
                    }
                    continue;
                }

                // range
                if (rangeFlag)
                {
                    if (subString == "}")
                    {
                        int len = i - startIndex + 1;
                        if (len > 0)
                        {
                            // Unlike the other groups, the braces are wrapped in an extra pair of
                            // double quotes, so {A1} becomes "{A1}" as one token, with the
                            // position of the {.
                            string value = @"""" + ei.SubstringByTextElements(startIndex, len) + @"""";
                            FormulaParts.Add(new StringPos(value, startIndex));
                        }
                        startIndex = i + 1;
                        rangeFlag = false;
                    }
                    continue;
                }

                // A space only ends the pending token. It is never emitted, and several spaces in
                // a row give no empty tokens because len is then 0.
                if (subString == " ")
                {
                    int len = i - startIndex;
                    if (len > 0)
                    {
                        string value = ei.SubstringByTextElements(startIndex, len);
                        FormulaParts.Add(new StringPos(value, startIndex));
                    }
                    startIndex = i + 1;
                    continue;
                }

                // Each of these single characters flushes the pending token and is emitted as a
                // token of its own, so 2*(x) gives 2, *, (, x, ).
                if (
                    (subString == "+") ||
                    (subString == "-") ||
                    (subString == "*") ||
                    (subString == "/") ||
                    (subString == "^") ||
                    (subString == "(") ||
                    (subString == ")") ||
                    (subString == ","))
                {
                    int len = i - startIndex;
                    if (len > 0)
                    {
                        string value = ei.SubstringByTextElements(startIndex, len);
                        FormulaParts.Add(new StringPos(value, startIndex));
                    }
                    FormulaParts.Add(new StringPos(subString, i));
                    startIndex = i + 1;
                    continue;
                }

                if (subString == "=")
                {
                    int len = i - startIndex;
                    if (len > 0)
                    {
                        string value = ei.SubstringByTextElements(startIndex, len);
                        FormulaParts.Add(new StringPos(value, startIndex));
                    }
                    FormulaParts.Add(new StringPos(subString, i));
                    startIndex = i + 1;
                    continue;
                }

                if (subString == "<")
                {
                    int len = i - startIndex;
                    if (len > 0)
                    {
                        string value = ei.SubstringByTextElements(startIndex, len);
                        FormulaParts.Add(new StringPos(value, startIndex));
                    }

                    // Looks one element ahead so that <> and <= come out as single two-character
                    // tokens. A < at the very end of the string is emitted alone.
                    if (i + 1 < ei.LengthInTextElements)
                    {
                        string subStringNext = ei.SubstringByTextElements(i + 1, 1);
                        if (subStringNext == ">" || subStringNext == "=")
                        {
                            string value = ei.SubstringByTextElements(i, 2);
                            FormulaParts.Add(new StringPos(value, i));
                            startIndex = i + 2;
                            // Skips the second character of the pair, which has already been
                            // consumed. With x<=1, "<=" is emitted at 1 and scanning resumes at 3.
                            i++;
                        }
                        else
                        {
                            FormulaParts.Add(new StringPos(subString, i));
                            startIndex = i + 1;
                        }
                    }
                    else
                    {
                        FormulaParts.Add(new StringPos(subString, i));
                        startIndex = i + 1;
                    }
                    continue;
                }

                if (subString == ">")
                {
                    int len = i - startIndex;
                    if (len > 0)
                    {
                        string value = ei.SubstringByTextElements(startIndex, len);
                        FormulaParts.Add(new StringPos(value, startIndex));
                    }

                    if (i + 1 < ei.LengthInTextElements)
                    {

                        string subStringNext = ei.SubstringByTextElements(i + 1, 1);
                        // Same pairing as for <: >> and >= become single tokens, and any other
                        // following element leaves > on its own.
                        if (subStringNext == ">" || subStringNext == "=")
                        {
                            string value = ei.SubstringByTextElements(i, 2);
                            FormulaParts.Add(new StringPos(value, i));
                            startIndex = i + 2;
                            i++;
                        }
                        else
                        {
                            FormulaParts.Add(new StringPos(subString, i));
                            startIndex = i + 1;
                        }
                    }
                    else
                    {
                        FormulaParts.Add(new StringPos(subString, i));
                        startIndex = i + 1;
                    }
                    continue;
                }

                if (subString == "[")
                {
                    int len = i - startIndex;
                    if (len > 0)
                    {
                        string value = ei.SubstringByTextElements(startIndex, len);
                        FormulaParts.Add(new StringPos(value, startIndex));
                    }
                    // Starts the group at the [ itself rather than after it, which keeps the
                    // bracket in the token. Any text directly before it is flushed first.
                    startIndex = i;
                    rowFlag = true;
                    continue;
                }

                if (subString == @"""")
                {
                    int len = i - startIndex;
                    if (len > 0)
                    {
                        string value = ei.SubstringByTextElements(startIndex, len);
                        FormulaParts.Add(new StringPos(value, startIndex));
                    }
                    startIndex = i;
                    textFlag = true;
                    continue;
                }

                if (subString == "{")
                {
                    int len = i - startIndex;
                    if (len > 0)
                    {
                        string value = ei.SubstringByTextElements(startIndex, len);
                        FormulaParts.Add(new StringPos(value, startIndex));
                    }
                    startIndex = i;
                    rangeFlag = true;
                    continue;
                }
            }

            {
                // Flushes the last pending token, since the loop only emits on delimiters. If a [,
                // " or { was never closed, the rest of the string from that opener is emitted here
                // as it is. An unclosed { gets no added quotes.
                int len = i - startIndex;
                if (len > 0)
                {
                    string value = ei.SubstringByTextElements(startIndex, len);
                    FormulaParts.Add(new StringPos(value, startIndex));
                }
            }
            return FormulaParts;

        }
    }
}
