/*
 * How headings are numbered in their summary: the text before and after the number, the padding
 * (digits minus one), whether to number, and whether the imported summary is used; for headings
 * and for lower headings apart.
 */
using Privizo.Types;

namespace Privizo.Core.Entities.ClassificationSummary
{
    /// <summary>
    /// Holds the numbering settings as read-only values filled once by the constructor; nothing is
    /// checked or defaulted, so null texts are kept as null.
    /// </summary>
    public class ClassificationSummaryConditionsEntity
    {
        public string ClassificationForwardSentence { get; }
        public string ClassificationBackwardSentence { get; }
        public int ClassificationPaddingDigit { get; }
        public bool ClassificationCheckBoxIsChecked { get; }
        public ReWriteSummaryType ClassificationReWriteSummaryType { get; }
        public string LowerClassificationForwardSentence { get; }
        public string LowerClassificationBackwardSentence { get; }
        public int LowerClassificationPaddingDigit { get; }
        public bool LowerClassificationCheckBoxIsChecked { get; }
        public ReWriteSummaryType LowerClassificationReWriteSummaryType { get; }

        /// <summary>
        /// Arguments are positional: the first five are for headings and the next five, in the same
        /// order, for lower headings; since both groups share the same types, swapping them still
        /// compiles.
        /// </summary>
        public ClassificationSummaryConditionsEntity(string forwardSentence, string backwardSentence, int selectedDigitIndex, bool checkBoxIsChecked, ReWriteSummaryType reWriteSummaryType,
            string lowerClassificationForwardSentence, string lowerClassificationBackwardSentence, int lowerClassificationSelectedDigitIndex, bool lowerClassificationCheckBoxIsChecked,
            ReWriteSummaryType lowerClassificationReWriteSummaryType)
        {
            ClassificationForwardSentence = forwardSentence;
            ClassificationBackwardSentence = backwardSentence;
            // The argument is stored as passed, with no range check, so whatever the caller gives
            // as the selected digit index is what readers get as the padding.
            ClassificationPaddingDigit = selectedDigitIndex;
            ClassificationCheckBoxIsChecked = checkBoxIsChecked;
            ClassificationReWriteSummaryType = reWriteSummaryType;
            LowerClassificationForwardSentence = lowerClassificationForwardSentence;
            LowerClassificationBackwardSentence = lowerClassificationBackwardSentence;
            // Lower headings keep their own padding, independent of the headings' value above, so
            // one level can pad while the other does not.
            LowerClassificationPaddingDigit = lowerClassificationSelectedDigitIndex;
            LowerClassificationCheckBoxIsChecked = lowerClassificationCheckBoxIsChecked;
            LowerClassificationReWriteSummaryType = lowerClassificationReWriteSummaryType;
        }
    }
}
