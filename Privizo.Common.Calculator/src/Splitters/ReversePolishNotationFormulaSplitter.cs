/*
 * Splits text in reverse Polish notation into parts at spaces, keeping a double-quoted string or a
 * top-level bracket group as a single part, and records each part with its starting position.
 * Positions count text elements from StringInfo, not chars. Results go into a static cache keyed
 * by the text, so the constructor's Split call reuses an earlier result for the same text.
 */
using Privizo.Common.Calculator.Entities;
using Privizo.Elements;
using System.Collections.Generic;
using Error = Privizo.Entities.ErrorEntity;
using System.Globalization;

namespace Privizo.Common.Calculator.Splitters
{
    public class ReversePolishNotationFormulaSplitter
    {
        private static readonly IDictionary<string, FormulaSplitResultEntity> resultCache = new Dictionary<string, FormulaSplitResultEntity>();

        private FormulaElement Formula { get; set; }
        public FormulaSplitResultEntity FormulaSplitResult { get; private set; }
        private List<FormulaPartEntity> FormulaParts { get; set; } = new List<FormulaPartEntity>();

        public ReversePolishNotationFormulaSplitter(FormulaElement formula)
        {
            this.Formula = formula;
            Split();
        }

        public void Split()
        {
            lock (resultCache)
            {
                if (resultCache.TryGetValue(Formula.Value, out FormulaSplitResultEntity result))
                {
                    FormulaSplitResult = result;
                    return;
                }
            }

            // Worked example: "a ( b c ) d" gives a at 0, "( b c )" at 2 and d at 10.
            var si = new StringInfo(Formula.Value);
            int prePosition = 0;
            int position = 0;
            bool isInDobuleQuote = false;
            int betweenBrackets = 0;
            for (position = 0; position < si.LengthInTextElements; position++)
            {
                var current = si.SubstringByTextElements(position, 1);
                // Inside quotes only the closing quote matters; spaces and brackets stay in, and
                // the part includes both quotes.
                if (isInDobuleQuote) {
                    if (current == "\"")
                    {
                        AddPreElement(si, ref prePosition, ref position, position - prePosition + 1);
                        prePosition = position + 1;
                        isInDobuleQuote = false;
                    }
                }
                else if (betweenBrackets > 0) {
                    // Nested brackets are counted, so the group ends only at its matching ")".
                    if (current == ")")
                    {
                        betweenBrackets--;
                        if (betweenBrackets == 0)
                        {
                            AddPreElement(si, ref prePosition, ref position, position - prePosition + 1);
                            prePosition = position + 1;
                        }
                    }
                    else if(current == "(")
                    {
                        betweenBrackets++;
                    }
                }
                else if (current == " ")
                {
                    // Consecutive spaces give zero-length pieces, which AddPreElement skips.
                    AddPreElement(si, ref prePosition, ref position, position - prePosition);
                    prePosition = position + 1;
                }
                else if (current == "(")
                {
                    AddPreElement(si, ref prePosition, ref position, position - prePosition);
                    prePosition = position;
                    betweenBrackets = 1;
                }
                else if (current == "\"")
                {
                    AddPreElement(si, ref prePosition, ref position, position - prePosition);
                    prePosition = position;
                    isInDobuleQuote = true;
                }
            }
            // Whatever remains, including an unclosed quote or bracket group, becomes the last
            // part.
            AddPreElement(si, ref prePosition, ref position, position - prePosition);

            SetResult();
        }

        private void AddPreElement(StringInfo si, ref int prePosition, ref int currentPosition, int length)
        {
            if (length > 0)
            {
                var target = si.SubstringByTextElements(prePosition, length).Trim();
                FormulaParts.Add(new FormulaPartEntity(new PositionElement(prePosition), new FormulaElement(target)));
            }
            // Each caller except the last then sets prePosition again to where the next part
            // starts.
            prePosition = currentPosition;
        }

        private void SetResult()
        {
            FormulaSplitResult = new FormulaSplitResultEntity(Formula, FormulaParts, null);
            lock (resultCache)
            {
                // The part list is stored with the result, so a later splitter with the same text
                // reuses it without splitting.
                resultCache[Formula.Value] = FormulaSplitResult;
            }
        }

    }

}
