/*
 * Backs the keyword completion list. It queries DataBase for the trimmed search key and the
 * current filter toggle, wraps the results as row view models and tracks loaded and total counts
 * for the status line. Search replaces the list and is called by the property-change handlers;
 * SearchMore appends the next batch and keeps the current selection. Both set RpIsDataCreating
 * while running and use one CancellationTokenSource, which Dispose cancels. After each load,
 * registered basic unit price rows that no line uses are flagged. RcOpenNotationCodeDialog hands
 * the selected stack id and the search key to a shared dialog command.
 */
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.StackData;
using Privizo.Function.Popup.Bases.ViewModel;
using Privizo.Function.Popup.Common.ViewModel;
using Privizo.Function.Popup.KeywordComplement.Model;
using Privizo.Model.DocumentRegistration;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Function.Popup.KeywordComplement.ViewModel
{
    /// <summary>
    /// キーワードポップアップのViewModel
    /// </summary>
    internal partial class KeywordComplementPopupViewModel : BindableBase, IDisposable
    {
        #region IsListEmpty

        /// <summary>
        /// 先頭候補がないかどうか
        /// </summary>
        public ReactivePropertySlim<bool> RpIsListEmpty { get; }

        #endregion IsListEmpty

        #region DataBase

        /// <summary>
        /// キーワードポップアップ データベース
        /// </summary>
        public KeywordComplementItemSelector DataBase { get; private set; }

        #endregion DataBase

        #region CancellationTokenSource

        /// <summary>
        /// キャンセル実行可否
        /// </summary>
        private CancellationTokenSource CancellationTokenSource { get; }

        #endregion CancellationTokenSource

        #region RpContent

        /// <summary>
        /// 入力対象の明細
        /// </summary>
        public ReactivePropertySlim<BaseStackNodeViewModel> RpContent { get; }

        #endregion RpContent


        #region RpDisplayCode

        /// <summary>
        /// 検索キーワード
        /// </summary>
        public ReadOnlyReactivePropertySlim<string> RpDisplayCode { get; private set; }

        #endregion RpDisplayCode

        #region RpItemsList

        /// <summary>
        /// コードリストとDAの候補リスト
        /// </summary>
        public ReactivePropertySlim<IEnumerable<KeywordComplementRowViewModel>> RpItemsList { get; }

        #endregion RpItemsList

        #region RpSelectedItem

        /// <summary>
        /// 現在選択行
        /// </summary>
        public ReactivePropertySlim<KeywordComplementRowViewModel> RpSelectedItem { get; }

        #endregion RpSelectedItem

        #region RpDoubleClickedItem

        /// <summary>
        /// ダブルクリックされた行
        /// </summary>
        public ReactivePropertySlim<KeywordComplementRowViewModel> RpDoubleClickedItem { get; }

        #endregion RpDoubleClickedItem

        #region RpToggleStatus

        /// <summary>
        /// フィルター項目のトグル
        /// </summary>
        public ReactivePropertySlim<StackFilterToggleViewModel> RpToggleStatus { get; }

        #endregion RpToggleStatus

        #region RpIsDataCreating

        /// <summary>
        /// データ取得中かどうか
        /// </summary>
        public ReactivePropertySlim<bool> RpIsDataCreating { get; }

        #endregion RpIsDataCreating

        #region RpTotalItemsCount

        /// <summary>
        /// Total number of matching candidates. Search sets it from result.Count, and SearchMore
        /// never changes it.
        /// </summary>
        public ReactivePropertySlim<int> RpTotalItemsCount { get; }

        #endregion RpTotalItemCount

        #region TakeItemCount

        /// <summary>
        /// Number of rows currently loaded. Search sets it to the batch's TakeCount and SearchMore
        /// adds each further batch's TakeCount, e.g. 50 then 50 more gives 100.
        /// </summary>
        public ReactivePropertySlim<int> RpTakeItemsCount { get; }

        #endregion RpTakeItemCount

        #region RpStatusString

        public ReactivePropertySlim<string> RpStatusString { get; }

        #endregion RpStatusString

        #region RpSearchMoreIsEnabled

        public ReadOnlyReactivePropertySlim<bool> RpSearchMoreIsEnabled { get; }

        #endregion RpSearchMoreIsEnabled

        #region RcSearchMore

        public AsyncReactiveCommand RcSearchMore { get; }

        #endregion RcSearchMore

        #region RcOpenNotationCodeDialog

        /// <summary>
        /// 表記・コード記入欄画面起動コマンド
        /// </summary>
        public ReactiveCommand RcOpenNotationCodeDialog { get; }

        #endregion RcOpenNotationCodeDialog

        #region constructor

        /// <summary>
        /// When the view hands in the line being edited, the candidate source and the filter
        /// toggles are made for it; every change of its display code or of a toggle searches again.
        /// More rows can be loaded while fewer than the total are shown and nothing is loading.
        /// </summary>
        public KeywordComplementPopupViewModel()
        {
            RpIsListEmpty = new ReactivePropertySlim<bool>();
            CancellationTokenSource = new CancellationTokenSource();
            RpContent = new ReactivePropertySlim<BaseStackNodeViewModel>();
            RpItemsList = new ReactivePropertySlim<IEnumerable<KeywordComplementRowViewModel>>(Enumerable.Empty<KeywordComplementRowViewModel>());
            RpSelectedItem = new ReactivePropertySlim<KeywordComplementRowViewModel>();
            RpDoubleClickedItem = new ReactivePropertySlim<KeywordComplementRowViewModel>();
            RpToggleStatus = new ReactivePropertySlim<StackFilterToggleViewModel>();
            RpIsDataCreating = new ReactivePropertySlim<bool>();
            RpTotalItemsCount = new ReactivePropertySlim<int>();
            RpTakeItemsCount = new ReactivePropertySlim<int>();
            RpStatusString = new ReactivePropertySlim<string>(string.Empty);
            RpSearchMoreIsEnabled = RpTakeItemsCount.CombineLatest(RpTotalItemsCount, RpIsDataCreating, (take, total, isCreating) => !isCreating && take < total).ToReadOnlyReactivePropertySlim();
            RcSearchMore = RpSearchMoreIsEnabled.ToAsyncReactiveCommand();
            RcSearchMore.Subscribe(_ => SearchMore());
            RcOpenNotationCodeDialog = new ReactiveCommand();
            RcOpenNotationCodeDialog.Subscribe(_ => OpenNotationCodeDialog());

            RpContent.Where(x => x != null).Subscribe(content =>
            {
                DataBase?.Dispose();
                DataBase = new KeywordComplementItemSelector(CoreContext.Construction, App.PrivizoMainWindowViewModel.KeywordComplementRecentStackOrderer);
                RpToggleStatus.Value = new StackFilterToggleViewModel(content);
                RpToggleStatus.Value.PropertyChanged += ToggleStatus_PropertyChanged;
            });
            RpDisplayCode = RpContent.Select(x => x?.RpDisplayCode ?? Observable.Return<string>(null)).Switch().ToReadOnlyReactivePropertySlim();
            RpDisplayCode.PropertyChanged += RpDisplayCode_PropertyChanged;
        }

        #endregion constructor

        #region delegate

        /// <summary>
        /// 検索キー変更時に初回検索処理を行う
        /// </summary>
        private async void RpDisplayCode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Because the handler is async void, an exception from Search, including the one
            // thrown when DataBase is null, is raised on the synchronization context instead of
            // being returned to a caller.
            await Search();
        }

        /// <summary>
        /// ステータス変更時の検索処理
        /// </summary>
        private async void ToggleStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            await Search();
        }


        private void UpdateStatusString()
        {
            // Example: 100 rows loaded out of 240 matches gives "100 / 240項目".
            this.RpStatusString.Value = $"{RpTakeItemsCount.Value} / {RpTotalItemsCount.Value}項目";
        }

        private int searchSequence;

        private async Task Search()
        {
            // DataBase must be assigned before any search. Without it a plain Exception is thrown
            // before any state changes.
            if (DataBase == null)
            {
                throw new Exception();
            }

            RpIsDataCreating.Value = true;
            // RpIsListEmpty is held false while loading and is recomputed only from the finished
            // list.
            RpIsListEmpty.Value = false;
            RpStatusString.Value = "データ作成中...";
            var displayCode = RpDisplayCode.Value;
            // Only non-empty keys are trimmed; null or empty keys go to Select unchanged.
            if (!string.IsNullOrEmpty(displayCode))
            {
                displayCode = displayCode?.Trim();
            }
            // RpToggleStatus.Value must be non-null here. The shared token lets Dispose cancel a
            // query that is still running.
            var currentSearch = ++this.searchSequence;
            var result = await DataBase.Select(displayCode, this.RpToggleStatus.Value.GetSelectionSet(), CancellationTokenSource.Token);
            // A newer search has started meanwhile; its result and loading flag take precedence.
            if (currentSearch != this.searchSequence)
            {
                return;
            }
            // result.Count feeds the total and TakeCount feeds the loaded count. With zero matches
            // the list is emptied and both counters are reset to 0.
            if (result.Count > 0)
            {
                // ToArray creates the row instances once, so the flags set below land on the same
                // rows the grid shows; a lazy Select would build fresh rows on every enumeration.
                this.RpItemsList.Value = result.ResultEntities.Select(x => new KeywordComplementRowViewModel(x)).ToArray();
                // Both helpers run only after RpItemsList has been replaced, because
                // SetIsUnusedRegistrationBasicUnitPriceParam reads its rows from that list.
                SetBasicUnitPriceAggregare();
                this.RpTakeItemsCount.Value = result.TakeCount;
                this.RpTotalItemsCount.Value = result.Count;
                SetIsUnusedRegistrationBasicUnitPriceParam();
            }
            else
            {
                this.RpItemsList.Value = Enumerable.Empty<KeywordComplementRowViewModel>();
                this.RpTakeItemsCount.Value = 0;
                this.RpTotalItemsCount.Value = 0;
            }

            RpIsDataCreating.Value = false;

            // Computed from the final list, so it is true exactly when nothing matched.
            this.RpIsListEmpty.Value = !this.RpItemsList.Value.Any();
            UpdateStatusString();
        }

        private async Task SearchMore()
        {
            if (DataBase == null)
            {
                throw new Exception();
            }

            RpIsDataCreating.Value = true;
            RpStatusString.Value = "データ作成中...";
            // The selection is saved before the list is replaced and reassigned afterwards, so the
            // row the user had selected stays selected once more rows are appended.
            var tmpSelect = this.RpSelectedItem.Value;
            // SelectMore receives no search key or filter, only the shared token.
            var result = await DataBase.SelectMore(CancellationTokenSource.Token);
            // On an empty batch the list and both counters stay as they were; only the loading
            // flag and the status text are updated.
            if (result.Count > 0)
            {
                List<KeywordComplementRowViewModel> tmpRows = new List<KeywordComplementRowViewModel>();
                // Existing row instances are kept and the new ones go after them, so flags already
                // set are preserved. The helpers then run over the whole list again.
                tmpRows.AddRange(this.RpItemsList.Value);
                tmpRows.AddRange(result.ResultEntities.Select(x => new KeywordComplementRowViewModel(x)));
                this.RpItemsList.Value = tmpRows.ToArray();
                this.RpIsListEmpty.Value = !this.RpItemsList.Value.Any();
                SetBasicUnitPriceAggregare();
                SetIsUnusedRegistrationBasicUnitPriceParam();
                this.RpSelectedItem.Value = tmpSelect;
                // The loaded count accumulates while the total keeps the value from the last
                // Search, e.g. 50 + 50 gives "100 / 240項目".
                this.RpTakeItemsCount.Value = this.RpTakeItemsCount.Value + result.TakeCount;
            }

            RpIsDataCreating.Value = false;
            UpdateStatusString();
        }

        private void OpenNotationCodeDialog()
        {
            // The tuple carries the selected stack id, which may be null, and the search key
            // untrimmed.
            var currentStackId = Core.CoreContext.Construction.RpSelectedStackId.Value;
            OpenNotationCodeDialogCommandSingleton.Instance.Execute((currentStackId, this.RpDisplayCode.Value));
        }


        /// <summary>
        /// 使用されていない基本単価が存在する場合は、該当レコードの使用されていない基本単価フラグをtrueにする
        /// </summary>
        private void SetIsUnusedRegistrationBasicUnitPriceParam()
        {
            // Only REGISTRATION_BASIC_UNIT_PRICE rows are checked. Their Source must be a
            // BasicUnitPriceHeaderEntity, or the cast below throws InvalidCastException.
            var rows = this.RpItemsList.Value.Where(x => x.RpKind.Value == KeywordComplementItemKindType.REGISTRATION_BASIC_UNIT_PRICE);
            if (rows.Any())
            {
                //どの明細にも使用されていない基本単価
                var unusedBasicUnitPrice = App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices
                    .Where(x => !x.Item2.Any())
                    .Select(x => x.Item1);
                foreach (var row in rows)
                {
                    var source = (BasicUnitPriceHeaderEntity)row.Source;
                    // Rows are matched by basic unit price code. The flag is only ever set to true
                    // here, never reset, so a row keeps it across later SearchMore calls.
                    if (unusedBasicUnitPrice.Where(x => x.BasicUnitPriceCode.Value == source.BasicUnitPriceCode).Any())
                    {
                        //使用していない場合は、使用されていない基本単価フラグをtrueにする。
                        row.RpIsUnusedRegistrationBasicUnitPrice.Value = true;
                    }
                }
            }
        }

        #endregion delegate

        #region dispose

        /// <summary>
        /// 破棄時の処理
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cancel comes before Dispose so that a pending Select or SelectMore sees the
                // cancellation instead of a disposed source.
                CancellationTokenSource.Cancel();
                CancellationTokenSource.Dispose();

                // The handler is detached before RpDisplayCode is disposed, so a final change
                // notification cannot start a search on a disposed view model.
                RpDisplayCode.PropertyChanged -= RpDisplayCode_PropertyChanged;
                RpDisplayCode.Dispose();

                this.RpSearchMoreIsEnabled.Dispose();

                DataBase?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);

            // The popup instance is cleared only after every owned resource has been released.
            DocumentManager.ClearPopupInstance();
        }

        #endregion dispose

        /// <summary>
        /// Shows the aggregate input price on each basic-unit-price row whose group has one.
        /// </summary>
        private void SetBasicUnitPriceAggregare()
        {
            var inputItems = App.RpConstructionManager.Value.BasicUnitPriceAggregateManager.BasicUnitPriceAggregateEntity.ObInputItems.Values;
            foreach (var row in this.RpItemsList.Value.Where(x => x.RpKind.Value.IsBasicUnitPrice()))
            {
                var input = inputItems.FirstOrDefault(x => row.Source.IsBasicUnitPriceAggregateTarget(x.Key));
                if (input != null)
                {
                    row.RpUnitPrice.Value = input.InputTanka;
                    row.RpIsInputUnitPrice.Value = true;
                }
            }
        }
    }
}
