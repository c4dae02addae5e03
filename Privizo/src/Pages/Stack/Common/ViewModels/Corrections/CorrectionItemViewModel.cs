/*
 * Wraps one correction for display by mirroring its selected and invalid flags into two-way
 * synchronized properties. For selection-type and table-selection-type corrections it also mirrors
 * the chosen sequence or cell. A change of either flag calls back to the owner through
 * ApplySelectedItems, so the owner can rebuild its selected list. A change of sequence or cell
 * recomputes the icon through the supplied GetIconFileName function, because the icon can depend
 * on which option is chosen. The owner must call Dispose to detach these handlers and release the
 * synchronized properties collected in Disposable.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Correction;
using Privizo.Core.Elements;
using Privizo.Types;
using System;
using System.ComponentModel;
using System.Reactive.Disposables;

namespace Privizo.Pages.Stack.Common.ViewModels.Corrections
{
    public class CorrectionItemViewModel : BindableBase, IDisposable
    {
        private Action ApplySelectedItems { get; set; }

        private Func<CorrectionEntity, string> GetIconFileName { get; set; }

        public CorrectionEntity Correction { get; }

        public ReactivePropertySlim<bool> RpIsSelected { get; }

        public ReactivePropertySlim<bool> RpIsInvalid { get; }

        /// <summary>
        /// Collects the synchronized properties created in the constructor; disposing it ends their
        /// link to the entity's values.
        /// </summary>
        private CompositeDisposable Disposable { get; } = new CompositeDisposable();

        /// <summary>
        /// These defaults serve corrections that are not selection types; the constructor replaces
        /// them with synchronized properties when the correction's type matches.
        /// </summary>
        public ReactivePropertySlim<short> RpSelectedSequence { get; } = new ReactivePropertySlim<short>();

        public ReactivePropertySlim<string> RpSelectedCell { get; } = new ReactivePropertySlim<string>(string.Empty);

        public ReactivePropertySlim<string> RpIconFileName { get; } = new ReactivePropertySlim<string>(string.Empty);

        public CorrectionItemViewModel(CorrectionEntity correction, Action applySelectedItems, Func<CorrectionEntity, string> getIconFileName)
        {
            // All three arguments are required; a null argument throws before any subscription is
            // made, so a failed construction leaves no handlers attached.
            Correction = correction ?? throw new ArgumentNullException();
            ApplySelectedItems = applySelectedItems ?? throw new ArgumentNullException();
            GetIconFileName = getIconFileName ?? throw new ArgumentNullException();
            // Two-way synchronization means a tick in the view writes straight into the entity's
            // value, and a change on the entity flows back to the view.
            RpIsSelected = Correction.IsSelected.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(Disposable);
            RpIsInvalid = Correction.IsInvalid.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(Disposable);
            // Both flags share one handler because a change in either can add this item to the
            // owner's selected list or remove it.
            RpIsSelected.PropertyChanged += RpIsSelectedOrInvalid_PropertyChanged;
            RpIsInvalid.PropertyChanged += RpIsSelectedOrInvalid_PropertyChanged;
            // The two type checks run independently, so a correction that matches both gets both
            // its sequence and its cell wired.
            if (Correction is CorrectionSelectionEntity selection)
            {
                RpSelectedSequence = selection.SelectionSequence.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(Disposable);
                RpSelectedSequence.PropertyChanged += RpSelectedSequence_PropertyChanged;
            }
            if (Correction is CorrectionTableSelectionEntity tableSelection)
            {
                RpSelectedCell = tableSelection.Cell.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(Disposable);
                RpSelectedCell.PropertyChanged += RpSelectedCell_PropertyChanged;
            }
            // The icon is set here for the initial state, because the change handlers only fire on
            // later changes.
            RpIconFileName.Value = GetIconFileName?.Invoke(Correction) ?? string.Empty;
        }

        private void RpIsSelectedOrInvalid_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ApplySelectedItems?.Invoke();
        }

        private void RpSelectedSequence_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpIconFileName.Value = GetIconFileName?.Invoke(Correction) ?? string.Empty;
        }

        private void RpSelectedCell_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpIconFileName.Value = GetIconFileName?.Invoke(Correction) ?? string.Empty;
        }

        /// <summary>注意：イベント購読の解消は必ず呼びましょう。</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                RpIsSelected.PropertyChanged -= RpIsSelectedOrInvalid_PropertyChanged;
                RpIsInvalid.PropertyChanged -= RpIsSelectedOrInvalid_PropertyChanged;
                RpSelectedSequence.PropertyChanged -= RpSelectedSequence_PropertyChanged;
                RpSelectedCell.PropertyChanged -= RpSelectedCell_PropertyChanged;
                // The delegates are invoked with null checks, so once they are cleared here any
                // notification arriving later calls nothing.
                ApplySelectedItems = null;
                GetIconFileName = null;
                Disposable.Dispose();
            }
        }

        /// <summary>注意：イベント購読の解消は必ず呼びましょう。</summary>
        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
