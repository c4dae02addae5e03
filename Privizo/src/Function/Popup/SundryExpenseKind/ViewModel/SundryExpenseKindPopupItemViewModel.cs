/*
 * Holds one expense kind in a selection popup: its number, name, enabled flag and selected flag as
 * reactive properties. RpIsSelectedChanged passes the item's number and the new flag to the
 * SelectionChanged callback when one is set.
 */
using System;
using Prism.Mvvm;
using Reactive.Bindings;

namespace Privizo.Function.Popup.SundryExpenseKind.ViewModel
{
    public sealed class SundryExpenseKindPopupItemViewModel : BindableBase, IDisposable
    {
        #region RpSundryExpenseNumber
        public ReactivePropertySlim<int> RpSundryExpenseNumber { get; }
        #endregion
        
        #region IsSelected
        public ReactivePropertySlim<bool> RpIsSelected { get; }
        
        private Action<int, bool> SelectionChanged { get; set; }

        private void RpIsSelectedChanged(bool isSelected)
        {
            SelectionChanged?.Invoke(RpSundryExpenseNumber.Value, isSelected);
        }
        #endregion
        
        #region IsEnabled
        public ReactivePropertySlim<bool> RpIsEnabled { get; }
        #endregion
        
        #region Name
        public ReactivePropertySlim<string> RpName { get; }
        #endregion
        
        /// <summary>
        /// Disposes only RpIsSelected and clears the callback, so later calls to
        /// RpIsSelectedChanged report nothing.
        /// </summary>
        /// <summary>
        /// The selection callback hears only later changes of the flag, not its starting value.
        /// </summary>
        public SundryExpenseKindPopupItemViewModel(int sundryExpenseNumber, bool isSelected, bool isEnabled, string name, Action<int, bool> selectionChanged)
        {
            RpSundryExpenseNumber = new ReactivePropertySlim<int>(sundryExpenseNumber);
            RpIsSelected = new ReactivePropertySlim<bool>(isSelected, ReactivePropertyMode.DistinctUntilChanged);
            RpIsEnabled = new ReactivePropertySlim<bool>(isEnabled);
            RpName = new ReactivePropertySlim<string>(name);
            SelectionChanged = selectionChanged;
            RpIsSelected.Subscribe(RpIsSelectedChanged);
        }

        public void Dispose()
        {
            RpIsSelected.Dispose();
            SelectionChanged = null;
        }
    }
}
