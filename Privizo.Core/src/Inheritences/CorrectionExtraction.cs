/*
 * The values of one correction taken out of a row (or out of the master's defaults) so that they
 * can be put into the correction with the same code on another row: the correction popup hands an
 * edited row down to the rows below it, and an imported document puts the corrections it names
 * into the imported rows. The value is kept as text, as the popup edits it.
 */
using Privizo.Core.Entities;
using Privizo.Core.Entities.Correction;
using Privizo.Types;

namespace Privizo.Core.Inheritences
{
    public class CorrectionExtraction
    {
        public string CorrectionCode { get; }
        public bool IsSelected { get; }
        public string CorrectionValue { get; }
        public short? SelectionSequence { get; }
        public string Cell { get; }
        public bool IsFixedByContext { get; }
        public bool IsFixedByParent { get; }
        public bool IsInvalid { get; }
        public bool IsSiteClosingCorrection { get; }

        public CorrectionExtraction(string correctionCode, bool isSelected, string correctionValue = null, short? selectionSequence = null, string cell = null,
            bool isFixedByContext = false, bool isFixedByParent = false, bool isInvalid = false, bool isSiteClosingCorrection = false)
        {
            CorrectionCode = correctionCode;
            IsSelected = isSelected;
            CorrectionValue = correctionValue;
            SelectionSequence = selectionSequence;
            Cell = cell;
            IsFixedByContext = isFixedByContext;
            IsFixedByParent = isFixedByParent;
            IsInvalid = isInvalid;
            IsSiteClosingCorrection = isSiteClosingCorrection;
        }

        public CorrectionExtraction(CorrectionEntity correction)
            : this(correction.CorrectionCode.Value, correction.IsSelected.Value, correction.CorrectionValue.Value.ToString(),
                  (correction as CorrectionSelectionEntity)?.SelectionSequence.Value ?? (correction as CorrectionInputSelectionEntity)?.SelectionSequence.Value,
                  (correction as CorrectionTableSelectionEntity)?.Cell.Value, correction.IsFixedByContext.Value, correction.IsFixedByParent.Value,
                  correction.IsInvalid.Value, correction.CorrectionOrigin.Value.HasFlag(CorrectionOriginType.SiteClosingCorrection))
        {
        }

        /// <summary>
        /// Puts the selection, value, selection sequence or cell and the invalid flag into the
        /// target correction of the same code. Coming from the row above (isFixedByParent), the
        /// target is fixed by its parent while the extraction is selected; otherwise its fixed
        /// flags stay. A value that is not a number, a missing sequence or cell leaves the
        /// target's own. Returns whether anything changed; the change is recorded for undo
        /// unless isAddUndo is false.
        /// </summary>
        public bool AffectToCorrection(CorrectionEntity target, bool isFixedByParent, bool isAddUndo = true)
        {
            if (target == null || target.CorrectionCode.Value != CorrectionCode)
            {
                return false;
            }
            var selection = target as CorrectionSelectionEntity;
            var inputSelection = target as CorrectionInputSelectionEntity;
            var tableSelection = target as CorrectionTableSelectionEntity;

            var before = (target.IsSelected.Value, target.CorrectionValue.Value, target.IsInvalid.Value, target.IsFixedByParent.Value,
                selection?.SelectionSequence.Value ?? inputSelection?.SelectionSequence.Value, tableSelection?.Cell.Value);
            var after = (IsSelected, decimal.TryParse(CorrectionValue, out var value) ? value : before.Item2, IsInvalid, isFixedByParent ? IsSelected : before.Item4,
                (selection != null || inputSelection != null) && SelectionSequence.HasValue ? SelectionSequence : before.Item5, tableSelection != null && Cell != null ? Cell : before.Item6);
            if (before.Equals(after))
            {
                return false;
            }

            void Set((bool IsSelected, decimal Value, bool IsInvalid, bool IsFixedByParent, short? Sequence, string Cell) values)
            {
                target.IsSelected.Value = values.IsSelected;
                target.CorrectionValue.Value = values.Value;
                target.IsInvalid.Value = values.IsInvalid;
                target.IsFixedByParent.Value = values.IsFixedByParent;
                if (selection != null && values.Sequence.HasValue)
                {
                    selection.SelectionSequence.Value = values.Sequence.Value;
                }
                if (inputSelection != null)
                {
                    inputSelection.SelectionSequence.Value = values.Sequence;
                }
                if (tableSelection != null)
                {
                    tableSelection.Cell.Value = values.Cell;
                }
            }

            if (isAddUndo)
            {
                UndoRedo.UndoRedo.AddUndo(() => Set(after), () => Set(before));
            }
            else
            {
                Set(after);
            }
            return true;
        }
    }
}
