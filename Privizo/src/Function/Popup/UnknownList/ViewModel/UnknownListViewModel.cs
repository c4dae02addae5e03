/*
 * Builds the candidate and search lists for an unknown estimate row shown in a popup or modal
 * window. When RpContent changes, RpContent_PropertyChanged resets the search word and the filter
 * toggle, and ShowList rebuilds the candidate list. That list comes either from the unknown
 * stack's CandidateStacks or from price-table candidates. It is ordered by kind, matching code and
 * recent use, then filtered by the toggle selection. ChangeMode flips between candidate and search
 * modes and cancels any pending search through the shared CancellationTokenSource, while Search,
 * More and ChangeSearchResultStackType all share one lazily created CrossSearchSelector. After
 * every list change the basic unit price aggregates, RpIsListEmpty and RpStatusString are
 * recomputed for the list of the current mode.
 */
using Prism.Interactivity;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.BasicUnitPriceAggregates;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Core.Util.XML;
using Privizo.Function.Common.Utility;
using Privizo.Function.NewCreatePDFExcel.Model;
using Privizo.Function.Popup.Common;
using Privizo.Function.Popup.Common.ViewModel;
using Privizo.Function.Popup.UnknownList.Model;
using Privizo.Function.Popup.UnknownList.View;
using Privizo.Function.Popup.UnknownList.ViewModel;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.Unknown;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using XMLParserLibrary.Interfaces;

namespace Privizo.Function.Popup.UnknownList.ViewModel
{
    public sealed partial class UnknownListViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Chooses Popup or ModalWindow behaviour; GetTargetUnknownStack throws
        /// NotSupportedException for any other value, and only ModalWindow takes the search word
        /// from the grid entity name.
        /// </summary>
        public UnknownListViewType UnknownListViewState;

        /// <summary>
        /// Fixed UI texts; Searching is written into RpStatusString while Search awaits the
        /// selector, until UpdateStatusString overwrites it.
        /// </summary>
        private const string GoToSearchMode = "他の候補を検索する";
        private const string BackToCandidateMode = "候補一覧に戻る";
        private const string Searching = "検索中・・・";

        public Action WindowClose { get; set; }

        /// <summary>
        /// Disposed as a whole in Dispose, so everything added to it lives exactly as long as this
        /// view model.
        /// </summary>
        private CompositeDisposable Disposable { get; } = new CompositeDisposable();

        // ボタン制御 Start ----------

        public ReactivePropertySlim<bool> RpConvertToClassificationIsEnabled { get; }

        /// <summary>
        /// GetTargetUnknownStack sets this true in Popup state and clears it in ModalWindow state
        /// or when the row is a construction package detail stack.
        /// </summary>
        public ReactivePropertySlim<bool> RpConvertToSpecialYardstickIsEnabled { get; }

        /// <summary>
        /// GetTargetUnknownStack only ever clears this flag, in ModalWindow state; Popup state
        /// leaves whatever value it already had.
        /// </summary>
        public ReactivePropertySlim<bool> RpConvertToSpecialBasicUnitPriceIsEnabled { get; }

        // ボタン制御 End ------------

        // 置換画面関生項目 Start ------------

        public ReactivePropertySlim<bool> RpIsCandidateMode { get; }
        /// <summary>
        /// The row whose replacement is sought; RpContent_PropertyChanged reacts to a change of its
        /// value.
        /// </summary>
        public ReactivePropertySlim<BaseStackNodeViewModel> RpContent { get; }
        /// <summary>
        /// Set by ShowList on each rebuild; null when the row is neither an unknown stack nor a
        /// construction package detail stack.
        /// </summary>
        public ReactivePropertySlim<UnknownStackEntity> RpTargetUnknownStack { get; }

        // 置換ボタンが押された際に置き換えられる対象
        public ReactivePropertySlim<IUnknownListRowViewModel> RpReplaceSource { get; }

        public ReactivePropertySlim<bool> RpIsExecuteStackReplace;

        // 絞り込み先ビュー表示用
        public ReactivePropertySlim<StackFilterToggleViewModel> RpToggleStatus { get; }

        /// <summary>
        /// Candidate mode shows the candidate count, search mode shows taken count over total
        /// count; see UpdateStatusString.
        /// </summary>
        public ReactivePropertySlim<string> RpStatusString { get; }

        // 置換ボタンが有効化されているプロパティ
        public ReactivePropertySlim<bool> RpIsPossibleReplace;

        public AsyncReactiveCommand RcChangeMode { get; }

        public ReadOnlyReactivePropertySlim<string> RpModeText { get; }

        // 置換画面関生項目 End ------------

        // 置き換え候補の一覧 Start ---------------

        public ReactivePropertySlim<IEnumerable<UnknownListRowViewModel>> RpItemsList { get; }
        /// <summary>
        /// RpSelectedItem serves candidate mode and RpSearchSelectedItem serves search mode; both
        /// SetBtnReplacementIsEnabled and SetSelectionToReplaceSource pick between them by
        /// RpIsCandidateMode.
        /// </summary>
        public ReactivePropertySlim<UnknownListRowViewModel> RpSelectedItem { get; }
        public ReactivePropertySlim<int> RpItemsCount { get; }

        /// <summary>
        /// Shared by both modes, so every path that shows a list recomputes it from the list of the
        /// mode now active.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsListEmpty { get; }

        // 置き換え候補の一覧 End ------------

        // 検索前の留意点テキスト

        public static string PromptMessage { get; } = "検索キーワードを入力してEnterを押してください";

        // 検索用 Start ------------

        public ReactivePropertySlim<string> RpSearchWord { get; }
        /// <summary>
        /// Always replaced by a new array and never changed in place, so More copies the old rows
        /// and appends the new ones.
        /// </summary>
        public ReactivePropertySlim<IEnumerable<CrossSearchRowViewModel>> RpSearchItemsList { get; }
        public ReactivePropertySlim<CrossSearchRowViewModel> RpSearchSelectedItem { get; }

        /// <summary>
        /// True only while Search is running, including the cancelled path.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSearching { get; }

        // 検索結果総数
        public ReactivePropertySlim<int> RpSearchTotalItemsCount { get; }
        // 検索結果取得数
        public ReactivePropertySlim<int> RpSearchTakeItemsCount { get; }
        // 「さらに取得」ボタンを有効にするかどうか
        public ReadOnlyReactivePropertySlim<bool> RpIsEnabledMore { get; }

        public AsyncReactiveCommand RcSearch { get; }

        public ReactiveCommand RcMore { get; }

        public ReactiveCommand RcClearSearchWord { get; }

        /// <summary>
        /// Raised with null to move focus and scrolling in the view; Dispose swaps in fresh
        /// instances.
        /// </summary>
        public InteractionRequest<Confirmation> FocusSearchWordTextBoxRequest { get; private set; }
        public InteractionRequest<Confirmation> SearchItemScrollIntoViewRequest { get; private set; }

        /// <summary>
        /// Null until the first Search; ChangeMode treats null as "never searched",
        /// ChangeSearchResultStackType returns early on null, and More throws.
        /// </summary>
        private CrossSearchSelector Selector { get; set; }

        /// <summary>
        /// Replaced on every mode change, so a search still awaiting its result sees its own token
        /// cancelled.
        /// </summary>
        private CancellationTokenSource CancellationTokenSource { get; set; }

        // 検索用 End -------------

        public StackIdElement CurrentNodeStackId { get; set; }

        /// <summary>
        /// Starts in candidate mode; the line handed in through RpContent fills the candidates and
        /// the search word, replacement is possible while a row of the shown list is selected, and
        /// more search results load while fewer than the total are shown and no search runs.
        /// </summary>
        public UnknownListViewModel()
        {
            RpConvertToClassificationIsEnabled = new ReactivePropertySlim<bool>();
            RpConvertToSpecialYardstickIsEnabled = new ReactivePropertySlim<bool>();
            RpConvertToSpecialBasicUnitPriceIsEnabled = new ReactivePropertySlim<bool>();
            RpIsCandidateMode = new ReactivePropertySlim<bool>(true);
            RpContent = new ReactivePropertySlim<BaseStackNodeViewModel>();
            RpTargetUnknownStack = new ReactivePropertySlim<UnknownStackEntity>();
            RpReplaceSource = new ReactivePropertySlim<IUnknownListRowViewModel>();
            RpIsExecuteStackReplace = new ReactivePropertySlim<bool>();
            RpToggleStatus = new ReactivePropertySlim<StackFilterToggleViewModel>(new StackFilterToggleViewModel(null));
            RpStatusString = new ReactivePropertySlim<string>(string.Empty);
            RpIsPossibleReplace = new ReactivePropertySlim<bool>();
            RcChangeMode = new AsyncReactiveCommand().AddTo(Disposable);
            RcChangeMode.Subscribe(_ => ChangeMode());
            RpModeText = RpIsCandidateMode.Select(x => x ? GoToSearchMode : BackToCandidateMode).ToReadOnlyReactivePropertySlim().AddTo(Disposable);
            RpItemsList = new ReactivePropertySlim<IEnumerable<UnknownListRowViewModel>>(Enumerable.Empty<UnknownListRowViewModel>());
            RpSelectedItem = new ReactivePropertySlim<UnknownListRowViewModel>();
            RpItemsCount = new ReactivePropertySlim<int>();
            RpIsListEmpty = new ReactivePropertySlim<bool>();
            RpSearchWord = new ReactivePropertySlim<string>(string.Empty);
            RpSearchItemsList = new ReactivePropertySlim<IEnumerable<CrossSearchRowViewModel>>(Enumerable.Empty<CrossSearchRowViewModel>());
            RpSearchSelectedItem = new ReactivePropertySlim<CrossSearchRowViewModel>();
            RpIsSearching = new ReactivePropertySlim<bool>();
            RpSearchTotalItemsCount = new ReactivePropertySlim<int>();
            RpSearchTakeItemsCount = new ReactivePropertySlim<int>();
            RpIsEnabledMore = RpSearchTakeItemsCount.CombineLatest(RpSearchTotalItemsCount, RpIsSearching, (take, total, isSearching) => !isSearching && take < total).ToReadOnlyReactivePropertySlim().AddTo(Disposable);
            RcSearch = new AsyncReactiveCommand().AddTo(Disposable);
            RcSearch.Subscribe(_ => Search());
            RcMore = RpIsEnabledMore.ToReactiveCommand().AddTo(Disposable);
            RcMore.Subscribe(_ => More());
            RcClearSearchWord = new ReactiveCommand().AddTo(Disposable);
            RcClearSearchWord.Subscribe(_ => ClearSearchWord());
            FocusSearchWordTextBoxRequest = new InteractionRequest<Confirmation>();
            SearchItemScrollIntoViewRequest = new InteractionRequest<Confirmation>();
            CancellationTokenSource = new CancellationTokenSource();

            RpContent.PropertyChanged += RpContent_PropertyChanged;
            RpIsCandidateMode.PropertyChanged += SetBtnReplacementIsEnabled;
            RpSelectedItem.PropertyChanged += SetBtnReplacementIsEnabled;
            RpSearchSelectedItem.PropertyChanged += SetBtnReplacementIsEnabled;
        }

        /// <summary>
        /// In ModalWindow the search word becomes the grid entity name; otherwise it becomes RpName
        /// for the two node types, and any other node type keeps the previous word.
        /// </summary>
        private void RpContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 表示対象が変わったら検索ワードも変更
            if(this.UnknownListViewState == UnknownListViewType.ModalWindow)
            {
                RpSearchWord.Value = GetProdessorName(this.RpContent.Value);
            }
            // 置換ビューの場合はRpNameを含む基底クラスかどうか
            else if (this.RpContent.Value is StackNodeViewModel stackNodeVM)
            {
                RpSearchWord.Value = stackNodeVM.RpName.Value;
            }
            else if (this.RpContent.Value is ConstructionPackageDetailStackNodeViewModel constructionPackageStackNodeViewModel)
            {
                RpSearchWord.Value = constructionPackageStackNodeViewModel.RpName.Value;
            }

            // The handler is detached from the old toggle before it is replaced, so filter changes
            // on the discarded toggle no longer rebuild the lists; the new toggle is built from
            // the new content.
            RpToggleStatus.Value.PropertyChanged -= this.ToggleStatus_PropertyChanged;
            RpToggleStatus.Value = new StackFilterToggleViewModel(RpContent.Value);
            RpToggleStatus.Value.PropertyChanged += this.ToggleStatus_PropertyChanged;

            // 新しいフォーカス要素に対しての候補一覧を表示する
            ShowList();
        }

        // ステータスの状態が変化したら絞り込み
        private void ToggleStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both lists are refreshed, so the candidate list and any earlier search results
            // follow the same kind filter.
            ShowList();

            ChangeSearchResultStackType();
        }

        // 置換ボタンを使用するかどうかのフラグを更新
        private void SetBtnReplacementIsEnabled(object sender, PropertyChangedEventArgs e)
        {
            // 候補モードのときはRpSelectedItemを使用、検索モードであればRpSearchSelectedItemが選択された際に有効になる
            RpIsPossibleReplace.Value = (RpIsCandidateMode.Value && (RpSelectedItem.Value != null)) || (!RpIsCandidateMode.Value && (RpSearchSelectedItem.Value != null));
        }

        /// <summary>
        /// 現在の置換画面モードに応じて置換対象選択リストからSourceを取得
        /// </summary>
        public void SetSelectionToReplaceSource()
        {
            // For example, in candidate mode with no candidate selected the source becomes null
            // even if a search row is selected.
            RpReplaceSource.Value = RpIsCandidateMode.Value ? RpSelectedItem.Value : RpSearchSelectedItem.Value;
        }

        // 置き換えが行われた際の処理
        public void ReplaceForWindow(UnknownListView unknownPopupView)
        {
            // モーダルウィンドウ上での置き換え実行
            UnknownListViewUtility.Replace(CurrentNodeStackId, UnknownListViewType.ModalWindow, unknownPopupView, ProcessingType.Replace);
        }

        // 候補モード <-> 検索モードの変更
        private async Task ChangeMode()
        {
            // The old token is cancelled before disposal, and a new source is created, so later
            // searches start uncancelled while an awaiting Search sees cancellation and discards
            // its result.
            RpIsCandidateMode.Value = !RpIsCandidateMode.Value;       // 候補モードと検索モードを反転
            CancellationTokenSource.Cancel();
            CancellationTokenSource.Dispose();
            CancellationTokenSource = new CancellationTokenSource();
            // Called after the flip so the status text matches the mode just entered.
            UpdateStatusString();

            if (!RpIsCandidateMode.Value)
            {
                // 検索モードに飛ばしたらすぐに検索ワードを入力できるようにフォーカス
                FocusSearchWordTextBoxRequest.Raise(null);

                // With no selector yet, Search runs with the current word; an empty word returns
                // at once and leaves the search list as it was.
                if (Selector == null)
                {
                    // 一度でも検索が行われていなければ検索する
                    await Search();
                }
                else
                {
                    // まだ検索リストに値が格納されているので、格納されている値に制御を合わせるだけ
                    RpIsListEmpty.Value = !RpSearchItemsList.Value.Any();
                }
            }
            else
            {
                // 候補リストに値が格納されているので、格納されている値に制御を合わせるだけ
                RpIsListEmpty.Value = !RpItemsList.Value.Any();
            }
        }

        private void UpdateStatusString()
        {
            // For example, 12 candidates give "12項目", and 50 taken out of 230 search hits give "50
            // / 230 項目".
            RpStatusString.Value = RpIsCandidateMode.Value ? RpItemsCount.Value + "項目" : RpSearchTakeItemsCount.Value + " / " + RpSearchTotalItemsCount.Value + " 項目";
        }

        private void ShowList()
        {
            // GetTargetUnknownStack also resets the conversion button flags for the new row.
            RpTargetUnknownStack.Value = GetTargetUnknownStack(RpContent.Value);

            // 表示対象の未知案件でCandidateStacksにアクセスするとDBを参照して件数が取得できないはずなので、
            // ExistsUnitPriceKindDBがFalse(取り込み前)かエラー(取り込み後)
            IEnumerable<IStack> candidateList = (CoreContext.Construction.ExistsUnitPriceKindDB.Value ? RpTargetUnknownStack.Value?.CandidateStacks : null) ?? Enumerable.Empty<IStack>();

            IGridContentsCoreEntity gridContentsCoreEntity = null;

            // Without an unknown stack, candidates come from price-table candidates matched to the
            // row's grid entity; a null RpContent returns early and leaves the previous list and
            // counts untouched.
            if (RpTargetUnknownStack.Value == null)
            {
                if (RpContent.Value != null)
                {
                    gridContentsCoreEntity = PopupPDFSourceHelpers.GetGridContentsCoreEntity(RpContent.Value);
                }
                else
                {
                    // show no items list.
                    return;
                }
                candidateList = GetUnknownCandidateListpopupView(RpContent.Value.ParentStackId, gridContentsCoreEntity);
            }

            // Ranks kinds: registration basic unit price 0, basic unit price 1, yardstick 2,
            // construction package 3, machine operation 4, anything else 5.
            candidateList = candidateList.OrderBy(x => x.StackType.Value switch
            {
                Types.StackType.RegistrationBasicUnitPrice => 0,
                Types.StackType.BasicUnitPrice or Types.StackType.OriginalBasicUnitPrice => 1,
                Types.StackType.Yardstick or Types.StackType.OriginalYardstick => 2,
                Types.StackType.ConstructionPackage or Types.StackType.OriginalConstructionPackage => 3,
                Types.StackType.MachineOperation or Types.StackType.OriginalMachineOperation => 4,
                _ => 5,
            });

            // コードが一致する候補を先頭に並べる
            if (!string.IsNullOrEmpty(RpTargetUnknownStack.Value?.DisplayCode.Value))
            {
                // OrderBy is stable, so rows whose code equals the target's come first and each
                // group keeps the kind order from the previous sort.
                candidateList = candidateList.OrderBy(x => x.DisplayCode.Value == RpTargetUnknownStack.Value?.DisplayCode.Value ? 0 : 1);
            }

            // The sorted candidates are handed to the recent-stack orderer, which wraps them as
            // adapters for the rows.
            IEnumerable<UnknownListItemAdapter> orderedItems = App.PrivizoMainWindowViewModel.UnknownRecentStackOrderer.GetOrderedItems(candidateList, true);
            // Integer kind values selected in the toggle; a candidate whose keyword complement
            // kind is not in this set is dropped.
            var toggleStatusList = RpToggleStatus.Value.GetSelectionSet();

            // ToArray fixes the rows once, so the aggregate step and the Count and Any calls below
            // all see the same row instances.
            RpItemsList.Value = orderedItems.Where(x => toggleStatusList.Contains(x.Item.GetKeywordComplementItemKind().ToInt()))
                                            .Select(x => new UnknownListRowViewModel(x))              // コンストラクタ
                                            .ToArray();

            // 基本単価候補の集計をしておく
            SetBasicUnitPriceAggregareForCandidates();

            // Counted after filtering, so the status text shows only the visible rows.
            RpItemsCount.Value = RpItemsList.Value.Count();
            RpIsListEmpty.Value = !RpItemsList.Value.Any();

            UpdateStatusString();
        }

        // 表示対象の未知案件を取得し、変換ボタンの有効状態を設定
        private UnknownStackEntity GetTargetUnknownStack(BaseStackNodeViewModel row)
        {
            // The flags are reset on every call, so values left from a previous row never carry
            // over before the type checks below narrow them.
            switch (UnknownListViewState)
            {
                case UnknownListViewType.Popup:
                    RpConvertToClassificationIsEnabled.Value = true;
                    RpConvertToSpecialYardstickIsEnabled.Value = true;
                    break;
                case UnknownListViewType.ModalWindow:
                    RpConvertToClassificationIsEnabled.Value = false;
                    RpConvertToSpecialYardstickIsEnabled.Value = false;
                    RpConvertToSpecialBasicUnitPriceIsEnabled.Value = false;
                    break;
                default:
                    throw new NotSupportedException();
            }

            // An unknown stack under any yardstick, machine operation or construction package
            // parent cannot be converted to a classification.
            if (row?.Stack is UnknownStackEntity unknownStack)
            {
                BaseStackEntity parentStack = CoreContext.Construction.StackNodes.GetParentStack(unknownStack.StackId);

                // 代価表の配下にある場合は分類に変換できない
                if (parentStack != null && parentStack.StackType.Value is Types.StackType.OriginalYardstick
                                                                         or Types.StackType.OriginalMachineOperation
                                                                         or Types.StackType.OriginalConstructionPackage
                                                                         or Types.StackType.SpecialYardstick
                                                                         or Types.StackType.SpecialMachineOperation
                                                                         or Types.StackType.SpecialConstructionPackage
                                                                         or Types.StackType.Yardstick
                                                                         or Types.StackType.MachineOperation
                                                                         or Types.StackType.ConstructionPackage)
                {
                    RpConvertToClassificationIsEnabled.Value = false;
                }

                return unknownStack;
            }

            // A detail stack is expected to have exactly one child that is an unknown stack;
            // Single throws on zero or several children and the cast throws on another type.
            if (row?.Stack is IConstructionPackageDetailEstimateAreaUnitPriceStack detailStack)
            {
                RpConvertToClassificationIsEnabled.Value = false;
                RpConvertToSpecialYardstickIsEnabled.Value = false;

                return (UnknownStackEntity)CoreContext.Construction.StackNodes.GetChildStacks(detailStack.StackId).Single();
            }

            // Null sends ShowList to the price-table path.
            return null;
        }


        private async Task Search()
        {
            // Null or empty word does nothing; a whitespace-only word passes this check and is
            // trimmed to empty before the query.
            if (string.IsNullOrEmpty(RpSearchWord.Value))
            {
                return;
            }

            RpSearchWord.Value = RpSearchWord.Value.Trim();

            // 取得し終わっているか
            RpIsSearching.Value = true;
            RpIsListEmpty.Value = false;

            RpStatusString.Value = Searching;

            // Created once and reused by More and ChangeSearchResultStackType, then disposed in
            // Dispose.
            Selector ??= new CrossSearchSelector(CoreContext.Construction, App.PrivizoMainWindowViewModel.CrossSearchRecentStackOrderer);

            // The token is captured before the await, so a cancellation from ChangeMode or Dispose
            // that happens during the query is seen afterwards.
            var token = CancellationTokenSource.Token;
            var result = await Selector.Select(RpSearchWord.Value, RpToggleStatus.Value.GetSelectionSet(), token);

            // A cancelled search keeps the previous search list and only restores the flags.
            if (token.IsCancellationRequested)
            {
                RpIsSearching.Value = false;
                RpIsListEmpty.Value = !RpSearchItemsList.Value.Any();
                return;
            }

            if (result.Count > 0)
            {
                // result.Count is the total number of hits, while TakeCount is how many of them
                // were fetched into this page.
                RpSearchItemsList.Value = result.ResultEntities.Select(x => new CrossSearchRowViewModel(x)).ToArray();

                // 基本単価候補の集計をしておく
                SetBasicUnitPriceAggregateForSearch();

                RpSearchTakeItemsCount.Value = result.TakeCount;
                RpSearchTotalItemsCount.Value = result.Count;

                SetIsUnusedRegistrationBasicUnitPriceParam();
            }
            else
            {
                RpSearchItemsList.Value = Enumerable.Empty<CrossSearchRowViewModel>();
                RpSearchTakeItemsCount.Value = 0;
                RpSearchTotalItemsCount.Value = 0;
            }

            RpIsSearching.Value = false;
            RpIsListEmpty.Value = !RpSearchItemsList.Value.Any();

            UpdateStatusString();

            // The first row is selected and scrolled into view, and focus returns to the search
            // box for the next word.
            RpSearchSelectedItem.Value = RpSearchItemsList.Value.FirstOrDefault();

            SearchItemScrollIntoViewRequest.Raise(null);

            FocusSearchWordTextBoxRequest.Raise(null);
        }

        private void More()
        {
            // The selection is saved because replacing the list resets it; it is restored after
            // the append.
            CrossSearchRowViewModel tmpSelect = RpSearchSelectedItem.Value;

            // Without a selector the result is null and a plain Exception is thrown, so More is
            // only valid after a Search.
            CrossSearchResult result = Selector?.More();

            if (result == null)
            {
                throw new Exception();
            }

            // An empty page leaves the list, counts and selection unchanged.
            if (result.Count == 0)
            {
                return;
            }

            List<CrossSearchRowViewModel> list = new List<CrossSearchRowViewModel>();
            list.AddRange(RpSearchItemsList.Value);
            list.AddRange(result.ResultEntities.Select(x => new CrossSearchRowViewModel(x)));

            RpSearchItemsList.Value = list.ToArray();
            RpIsListEmpty.Value = !RpSearchItemsList.Value.Any();

            SetBasicUnitPriceAggregateForSearch();

            RpSearchSelectedItem.Value = tmpSelect;

            // Adds to the running total, for example 50 + 50 gives "100 / 230 項目".
            RpSearchTakeItemsCount.Value += result.TakeCount;

            UpdateStatusString();
        }

        /// <summary>
        /// Reapplies the kind filter to the selector's last query without querying again, keeping
        /// the selection where an equal row survives.
        /// </summary>
        private void ChangeSearchResultStackType()
        {
            if (Selector == null)
            {
                return;
            }

            CrossSearchRowViewModel tmpSelect = RpSearchSelectedItem.Value;

            var result = Selector.ChangeStackType(RpToggleStatus.Value.GetSelectionSet());

            if (result.Count > 0)
            {
                RpSearchItemsList.Value = result.ResultEntities.Select(x => new CrossSearchRowViewModel(x)).ToArray();
                // 基本単価候補の集計をしておく
                SetBasicUnitPriceAggregateForSearch();

                RpSearchTakeItemsCount.Value = result.TakeCount;
                RpSearchTotalItemsCount.Value = result.Count;
            }
            else
            {
                RpSearchItemsList.Value = Enumerable.Empty<CrossSearchRowViewModel>();
                RpSearchTakeItemsCount.Value = 0;
                RpSearchTotalItemsCount.Value = 0;
            }

            RpIsListEmpty.Value = RpIsCandidateMode.Value ? !RpItemsList.Value.Any() : !RpSearchItemsList.Value.Any();

            UpdateStatusString();

            // For example, a selected row with the same code and kind in the new results stays
            // selected; otherwise the first row is chosen, or null if the list is empty.
            if (tmpSelect != null && RpSearchItemsList.Value.FirstOrDefault(x => SameCrossSearchRowViewModel(x, tmpSelect)) is { } item)
            {
                RpSearchSelectedItem.Value = item;
            }
            else
            {
                RpSearchSelectedItem.Value = RpSearchItemsList.Value.FirstOrDefault();
            }

            SearchItemScrollIntoViewRequest.Raise(null);
        }

        /// <summary>
        /// Rows are rebuilt for every result, so equality compares source code and kind rather than
        /// references.
        /// </summary>
        internal static bool SameCrossSearchRowViewModel(CrossSearchRowViewModel x, CrossSearchRowViewModel y)
        {
            return x.Source.Code == y.Source.Code && x.Source.Kind == y.Source.Kind;
        }

        private void ClearSearchWord()
        {
            // Clearing the word does not run a search; it only empties the box and refocuses it.
            RpSearchWord.Value = string.Empty;
            FocusSearchWordTextBoxRequest.Raise(null);
        }

        // 基本単価候補の集計（検索結果でも表示されるケースがあるので共通化）
        private void SetBasicUnitPriceAggregareForCandidates()
        {
            // Candidate rows wrap stacks, so the items are their CandidateStack values, and each
            // is mapped back to its row by reference; Single requires every stack instance to
            // appear in exactly one row.
            SetBasicUnitPriceAggregateCommon(
                () => RpItemsList.Value.Select(x => x.CandidateStack).OfType<IBasicUnitPriceStack>(),
                (bu, groupKey) => groupKey.IsEqualKey(bu),
                bu => RpItemsList.Value.Single(x => ReferenceEquals(x.CandidateStack, bu))
                );
        }

        private void SetBasicUnitPriceAggregateForSearch()
        {
            // Search rows are themselves the items, so the mapping back to a row is the identity.
            SetBasicUnitPriceAggregateCommon(
                () => RpSearchItemsList.Value.Where(x => x.RpKind.Value.IsBasicUnitPrice()),
                (bu, groupKey) => bu.Source.IsBasicUnitPriceAggregateTarget(groupKey),
                bu => bu
                );
        }

        /// <summary>
        /// Shows the aggregate input price on each basic-unit-price row whose group has one; the
        /// rows are rebuilt for every result, so rows without an input keep their own price.
        /// </summary>
        private void SetBasicUnitPriceAggregateCommon<T>(Func<IEnumerable<T>> getItems, Func<T, ItemGroupKey, bool> isTarget, Func<T, object> toRow)
        {
            var inputItems = App.RpConstructionManager.Value.BasicUnitPriceAggregateManager.BasicUnitPriceAggregateEntity.ObInputItems.Values;
            foreach (var item in getItems().ToArray())
            {
                var input = inputItems.FirstOrDefault(x => isTarget(item, x.Key));
                if (input == null)
                {
                    continue;
                }

                switch (toRow(item))
                {
                    case UnknownListRowViewModel row:
                        row.RpUnitPrice.Value = input.InputTanka;
                        row.RpIsInputUnitPrice.Value = true;
                        break;
                    case CrossSearchRowViewModel row:
                        row.RpUnitPrice.Value = input.InputTanka;
                        row.RpIsInputUnitPrice.Value = true;
                        break;
                }
            }
        }

        // 使用されていない登録基本単価の判断を行う処理
        private void SetIsUnusedRegistrationBasicUnitPriceParam()
        {
            // 登録基本単価が含まれているかどうか
            var contains = RpSearchItemsList.Value.Where(x => x.RpKind.Value == KeywordComplementItemKindType.REGISTRATION_BASIC_UNIT_PRICE);

            // Registration basic unit prices whose Item2 collection is empty count as unused; a
            // search row is flagged when its header code equals one of theirs, and flags are only
            // ever set to true here.
            if (contains.Any())
            {
                // 使用されていない登録基本単価Listを取得
                IEnumerable<BasicUnitPriceStackEntity> unused = App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices.Where(x => !x.Item2.Any()).Select(x => x.Item1);

                foreach (var regBu in contains)
                {
                    // Registration rows are expected to have a BasicUnitPriceHeaderEntity source;
                    // any other source type throws InvalidCastException.
                    var headerSource = (BasicUnitPriceHeaderEntity)regBu.Source;
                    if (unused.Any(x => x.BasicUnitPriceCode.Value == headerSource.BasicUnitPriceCode))
                    {
                        regBu.RpIsUnusedRegistrationBasicUnitPrice.Value = true;
                    }
                }
            }
        }

        /// <summary>
        /// Cancelling before disposing lets an awaiting Search see cancellation; new interaction
        /// requests replace the old ones, and the replacement-button handler is detached from its
        /// three properties.
        /// </summary>
        public void Dispose()
        {
            CancellationTokenSource.Cancel();
            CancellationTokenSource.Dispose();
            Disposable.Dispose();
            FocusSearchWordTextBoxRequest = new InteractionRequest<Confirmation>();
            SearchItemScrollIntoViewRequest = new InteractionRequest<Confirmation>();
            Selector?.Dispose();

            DocumentManager.ClearPopupInstance();

            RpIsCandidateMode.PropertyChanged -= this.SetBtnReplacementIsEnabled;
            RpSelectedItem.PropertyChanged -= this.SetBtnReplacementIsEnabled;
            RpSearchSelectedItem.PropertyChanged -= this.SetBtnReplacementIsEnabled;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the grid entity's Name, or an empty string when the row has no grid entity.
        /// </summary>
        internal static string GetProdessorName(BaseStackNodeViewModel vm)
        {
            IGridContentsCoreEntity gridContentsCoreEntity = PopupPDFSourceHelpers.GetGridContentsCoreEntity(vm);

            if (gridContentsCoreEntity != null)
            {
                return gridContentsCoreEntity.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gathers price-table PDF candidates and matches them against the grid entity. It then
        /// turns the matches into stacks with CreateStackByPDFCandidate, using a connection pool
        /// over the construction's basic unit prices.
        /// </summary>
        internal static IEnumerable<IStack> GetUnknownCandidateListpopupView(StackIdElement parentStackId, IGridContentsCoreEntity gridContentsCoreEntity)
        {
            if (gridContentsCoreEntity == null)
            {
                return Enumerable.Empty<IStack>();
            }

            BasicUnitPriceDBConnectionPool pool = new BasicUnitPriceDBConnectionPool(App.RpConstructionManager.Value.Construction.UnitPriceKind.BasicUnitPrices);

            List<IPDFCandidate> candidates = new List<IPDFCandidate>();
            candidates.AddRange(App.RpConstructionManager.Value.Construction.GetPDFCandidate());

            var generateValue = CandidateItemUtility.GetTargetCandidateItems(gridContentsCoreEntity, candidates);

            // Item2 holds the matched candidates; with no matches the result is empty, as it is
            // when the entity is null.
            if (generateValue.Item2.Count() > 0)
            {
                return XMLPriceTableUtility.GetCandidateItemsStackEntityAtUnknownCandidate(generateValue.Item2, App.RpConstructionManager.Value.StackManager, pool,
                                                                                                (pdfCandidate, stackManager, pool) => pdfCandidate.CreateStackByPDFCandidate(stackManager, pool));
            }

            return Enumerable.Empty<IStack>();
        }
    }
}
