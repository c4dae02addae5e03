/*
 * Drives the search panel: the trimmed term and the checked filter items run against the
 * construction's stack nodes, and each hit becomes a StackSearchItemViewModel in Results with its
 * breadcrumb selection wired to navigation. The filter check boxes and the select-all box keep
 * each other in step, guarded by IsFilterItemAllChanging. A memo-only mode lists the hits whose
 * stack has a non-empty Memo. Previous, next and double-click move RpSelectedResult with
 * wraparound and open the stack's view through DocumentManager.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Views.Main.ViewModels;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using Privizo.Common.Utility;

namespace Privizo.Panels.StackSearchPanel.ViewModel
{
    public class StackSearchPanelViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Invoked without a null check at the end of every search, so it must be set before any
        /// search runs.
        /// </summary>
        public Action ForcusSearchTextBoxAction { get; set; }

        #region RcSearch

        public Reactive.Bindings.AsyncReactiveCommand RcSearch { get; }

        #endregion

        #region RcNavigate

        public Reactive.Bindings.ReactiveCommand<bool> RcNavigate { get; }

        #endregion

        #region RcNavigatePrevious

        public Reactive.Bindings.ReactiveCommand RcNavigatePrevious { get; }

        #endregion

        #region RcNavigateNext

        public Reactive.Bindings.ReactiveCommand RcNavigateNext { get; }

        #endregion

        #region RcClearSearchWord

        public Reactive.Bindings.ReactiveCommand RcClearSearchWord { get; }

        #endregion

        #region RpSearchWord

        public Reactive.Bindings.ReactivePropertySlim<string> RpSearchWord { get; }

        #endregion

        #region Results

        public ObservableCollection<StackSearchItemViewModel> Results { get; }

        #endregion

        #region RpSelectedResult

        public Reactive.Bindings.ReactivePropertySlim<StackSearchItemViewModel> RpSelectedResult { get; }

        #endregion

        #region FilterItems

        public List<FilterItemViewModel> FilterItems { get; }

        #endregion

        #region RpIsFilterItemAllSelected

        public Reactive.Bindings.ReactivePropertySlim<bool> RpIsFilterItemAllSelected { get; }

        #endregion

        #region IsFilterItemAllChanging

        /// <summary>
        /// Set only while select-all pushes its value into every filter item, so each item's change
        /// handler returns early and a single search runs afterwards.
        /// </summary>
        public bool IsFilterItemAllChanging { get; set; }

        #endregion

        #region RpOnlyMemoDescription

        public Reactive.Bindings.ReactivePropertySlim<bool> RpOnlyMemoDescription { get; }

        #endregion

        #region RpIsBusy

        public Reactive.Bindings.ReactivePropertySlim<bool> RpIsBusy { get; }

        #endregion

        #region RpIsListEmpty

        public Reactive.Bindings.ReactivePropertySlim<bool> RpIsListEmpty { get; }

        #endregion

        #region ActiveDockWin

        /// <summary>
        /// The docking window the main window is to bring forward (MainWindowViewModel follows it).
        /// </summary>
        public ReactivePropertySlim<ActiproSoftware.Windows.Controls.Docking.DockingWindow> ActiveDockWin { get; } = new ReactivePropertySlim<ActiproSoftware.Windows.Controls.Docking.DockingWindow>();

        #endregion

        /// <summary>
        /// An empty list with every field of StackEntityFilterItem offered and checked; changing a
        /// check box or the select-all box searches again, the memo-only switch lists the memos.
        /// </summary>
        public StackSearchPanelViewModel()
        {
            RpSearchWord = new ReactivePropertySlim<string>();
            Results = new ObservableCollection<StackSearchItemViewModel>();
            RpSelectedResult = new ReactivePropertySlim<StackSearchItemViewModel>();
            FilterItems = Enum.GetValues(typeof(StackEntityFilterItem)).Cast<StackEntityFilterItem>().Select(x => new FilterItemViewModel(x)).ToList();
            RpIsFilterItemAllSelected = new ReactivePropertySlim<bool>(true);
            RpOnlyMemoDescription = new ReactivePropertySlim<bool>(false);
            RpIsBusy = new ReactivePropertySlim<bool>(false);
            RpIsListEmpty = new ReactivePropertySlim<bool>(true);

            RcSearch = new AsyncReactiveCommand().WithSubscribe(Search);
            RcNavigate = new ReactiveCommand<bool>().WithSubscribe(OnDoubleClicked);
            RcNavigatePrevious = new ReactiveCommand().WithSubscribe(NavigatePrevious);
            RcNavigateNext = new ReactiveCommand().WithSubscribe(NavigateNext);
            RcClearSearchWord = new ReactiveCommand().WithSubscribe(Clear);

            foreach (var item in FilterItems)
            {
                item.RpIsSelected.Skip(1).Subscribe(OnFilterItemIsSelectedChanged);
            }
            RpIsFilterItemAllSelected.Skip(1).Subscribe(OnIsFilterItemAllSelectedChanged);
            RpOnlyMemoDescription.Skip(1).Subscribe(OnOnlyMemoDescriptionChanged);
        }

        /// <summary>
        /// Old results go before the blank-term check, so a blank term leaves an empty list flagged
        /// as empty; the term is trimmed only once it is known to be non-blank.
        /// </summary>
        private async Task Search()
        {
            RpIsListEmpty.Value = false;
            Results.Dispose();
            Results.Clear();

            if (string.IsNullOrWhiteSpace(RpSearchWord.Value))
            {
                RpIsListEmpty.Value = true;
                return;
            }
            RpSearchWord.Value = RpSearchWord.Value?.Trim();

            var filter = new StackEntityFilter
            {
                FilterItems = FilterItems.Where(x => x.RpIsSelected.Value).Select(x => x.FilterItem).ToList()
            };

            RpIsBusy.Value = true;
            try
            {
                var results = (await filter.Execute(CoreContext.Construction.StackNodes, RpSearchWord.Value))
                    .Select(x => new StackSearchItemViewModel(x.Stack, x.FilterItem.GetDisplayName()));
                Results.AddRange(results);

                foreach (var item in Results)
                {
                    item.Breadcrumb.Selected += Breadcrumb_Selected;
                }
            }
            finally
            {
                // Runs even when Execute throws, so the busy flag is always cleared and the empty
                // flag reflects whatever was added.
                RpIsBusy.Value = false;
                RpIsListEmpty.Value = !(Results.Any());

                ForcusSearchTextBoxAction.Invoke();
            }
        }

        private async Task SearchOnlyMemoDescription()
        {
            RpIsListEmpty.Value = false;
            Results.Dispose();
            Results.Clear();

            // Unlike Search, every filter item is used whatever its check box says, and Execute
            // runs with an empty term.
            var filter = new StackEntityFilter
            {
                FilterItems = FilterItems.Select(x => x.FilterItem).ToList()
            };

            RpIsBusy.Value = true;
            try
            {
                var search = (await filter.Execute(CoreContext.Construction.StackNodes, string.Empty))
                    .Select(x => new StackSearchItemViewModel(x.Stack, x.FilterItem.GetDisplayName()));
                    
                List<StackSearchItemViewModel> results = new List<StackSearchItemViewModel>();
                foreach (var item in search)
                {
                    // Reflection finds the public property named Memo on the stack's runtime type,
                    // and the hit is kept when the text of that value is not empty.
                    if (item.Stack.GetType().GetProperties().Where(type => type.Name == "Memo").First().GetValue(item.Stack).ToString() != string.Empty)
                    {
                        results.Add(item);
                    }                  
                }

                Results.AddRange(results);

                foreach (var item in Results)
                {
                    item.Breadcrumb.Selected += Breadcrumb_Selected;
                }
            }
            finally
            {
                RpIsBusy.Value = false;
                RpIsListEmpty.Value = !(Results.Any());

                ForcusSearchTextBoxAction.Invoke();
            }
        }

        private async void FilterItemIsSelectedChanged()
        {
            if (IsFilterItemAllChanging)
            {
                return;
            }

            // True when every item is checked, false when none is, otherwise unchanged: with 3
            // items all checked it is true, unchecking one keeps its current value, and unchecking
            // all three makes it false.
            RpIsFilterItemAllSelected.Value =
                FilterItems.All(x => x.RpIsSelected.Value)
                || (!FilterItems.All(x => !x.RpIsSelected.Value) && RpIsFilterItemAllSelected.Value);
            await Search();
        }

        private async void OnIsFilterItemAllSelectedChanged(bool value)
        {
            // Raised before the loop so each item's handler skips its own recompute and search,
            // then cleared before the one search below.
            IsFilterItemAllChanging = true;

            foreach (var x in FilterItems)
            {
                x.RpIsSelected.Value = value;
            }
            IsFilterItemAllChanging = false;
            await Search();
        }

        private async void OnOnlyMemoDescriptionChanged(bool value)
        {
            if (value)
            {
                await SearchOnlyMemoDescription();
            }
            else
            {
                // Turning memo mode off just empties the list instead of rerunning the term
                // search.
                Results.Dispose();
                Results.Clear();
                RpIsListEmpty.Value = true;
            }
        }

        public void NavigatePrevious()
        {
            SelectStack(SelectDirection.Previous);
        }

        public void NavigateNext()
        {
            SelectStack(SelectDirection.Next);
        }

        public void Clear()
        {
            RpSearchWord.Value = null;
            RpIsListEmpty.Value = true;
            Results.Dispose();
            Results.Clear();
        }

        private void SelectStack(SelectDirection direction)
        {
            if (!Results.Any())
            {
                return;
            }

            // With nothing selected the walk starts from the opposite end, so the first Next picks
            // the first item and the first Previous picks the last.
            var selected = RpSelectedResult.Value ?? (direction == SelectDirection.Next ? Results.Last() : Results.First());
            var index = Results.IndexOf(selected);
            // ElementAtOrDefault yields null past either end, which wraps around: with 5 results,
            // Next from index 4 gets the first item, and Previous from index 0 (index -1) gets the
            // last.
            var next = Results.ElementAtOrDefault(index + (int)direction)
                ?? (direction == SelectDirection.Next ? Results.First() : Results.Last());
            RpSelectedResult.Value = next;

            // Navigation runs only if the selected stack still exists among the construction's
            // stack nodes; the selection moves regardless.
            if (CoreContext.Construction.StackNodes.Any(x => x.Stack.StackId.Value == next.StackId))
            {
                var (upperSubSystemLevelId, upperBizSystemLevelId) = DocumentManager.GetValidUpperLevelIds(
                    new Core.Elements.StackIdElement(next.StackId));
                DocumentManager.NavigateToStackView(upperSubSystemLevelId, upperBizSystemLevelId, null);
            }
        }

        private void Breadcrumb_Selected(object sender, BreadcrumbViewModel.BreadcrumbSelectedEventArgs e)
        {
            if (CoreContext.Construction.StackNodes.Any(x => x.Stack.StackId.Value == e.StackId.Value))
            {
                // Opens the breadcrumb stack's parent view with that stack as the second argument;
                // a stack without a parent does nothing.
                var upperStackId = CoreContext.Construction.StackNodes.GetParentStackId(e.StackId);
                if (upperStackId != null)
                {
                    DocumentManager.NavigateToStackView(upperStackId, e.StackId, null);
                }
            }
        }

        private void OnDoubleClicked(bool isRowClicked)
        {
            // Ignores clicks outside a row or with no selection, then navigates to the selected
            // item without moving the selection.
            if (!isRowClicked || RpSelectedResult.Value == null)
            {
                return;
            }

            SelectStack(SelectDirection.Current);
        }

        public void Dispose()
        {
            // Resets the same state as Clear.
            RpSearchWord.Value = null;
            RpIsListEmpty.Value = true;
            Results.Dispose();
            Results.Clear();
        }

        private void OnFilterItemIsSelectedChanged(bool value)
        {
            // The new value is ignored because the select-all state is recomputed from all the
            // items.
            FilterItemIsSelectedChanged();
        }

        /// <summary>
        /// The values are the index offsets that SelectStack adds to the current position.
        /// </summary>
        private enum SelectDirection
        {
            Previous = -1,
            Current = 0,
            Next = 1,
        }
    }
}
