/*
 * Keeps the working state behind a screen that edits a firm's own unit prices. LoadHierarchies
 * fills BasicUnitPriceItemDic with one item list per category code and adds a virtual trash
 * category. Every list refresh first searches into SearchedDisplayBasicUnitPrices
 * (ApplySearchAndFilter) and then filters into RpDisplayBasicUnitPrices
 * (ApplyBasicUnitPriceFilter). Edits to the selected item arrive through PropertyChanged handlers
 * hooked onto the current edit target, which recompute the item's status, its category's error
 * status and whether OK is enabled. Deleting only marks items and collects them in
 * TrashBasicUnitPriceItemList, and imports only add in-memory items; nothing reaches the database
 * until Apply runs one bulk insert, update and delete. LoadHierarchies must run before the search,
 * filter and status methods, since they read RpCategories and the dictionaries.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Privizo.Common.Format;
using Privizo.Core.Managers;
using Privizo.Function.Common.ViewModel;
using Privizo.Function.EditOriginalBasicUnitPrice.Model;
using Privizo.Model.OriginalBasicUnitPrice;
using Privizo.Properties;
using Privizo.SQLite.DBLibraries;
using Privizo.SQLite.DBEntities;
using Microsoft.Win32;

namespace Privizo.Function.EditOriginalBasicUnitPrice.ViewModel
{
    /// <summary>
    /// 編集画面ViewModel
    /// </summary>
    internal class OriginalBasicUnitPriceEditViewModel : BindableBase
    {
        #region 定数定義

        /// <summary> 削除ボタン名 </summary>
        private const string DeleteButtonName = "削除";
        /// <summary> 削除解除ボタン名 </summary>
        private const string UndeleteButtonName = "削除解除";
        /// <summary> 削除されたデータを管理 </summary>
        private const string TrashCategoryName = "ゴミ箱";

        #endregion 定数定義

        /// <summary>
        /// フィルターボタン状態
        /// </summary>
        /// <remarks>フィルター表示状態の場合、True。 非表示の場合、False。</remarks>
        public ReactivePropertySlim<bool> RpIsFilterMode { get; } = new ReactivePropertySlim<bool>(false);
        /// <summary> フィルターオプション設定 </summary>
        public ReactivePropertySlim<FilterSelectViewModel> RpFilterSetting { get; } = new ReactivePropertySlim<FilterSelectViewModel>();
        /// <summary>
        /// 絞り込み条件表示 編集済みのみ
        /// </summary>
        /// <remarks>編集済みの時、True。 それ以外、False。</remarks>
        public ReactivePropertySlim<bool> RpIsFilterOnlyEdited { get; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// 絞り込み条件表示 エラーのみ
        /// </summary>
        /// <remarks>エラーの時、True。 それ以外、False。</remarks>
        public ReactivePropertySlim<bool> RpIsFilterOnlyError { get; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// リストの表示条件が空かどうか
        /// </summary>
        /// <remarks>データが一件もない場合、True。 それ以外、False。</remarks>
        public ReactivePropertySlim<bool> RpIsListEmpty { get; } = new ReactivePropertySlim<bool>(true);
        /// <summary>
        /// 検索ボタン押下イベント
        /// </summary>
        /// <remarks>リストの絞り込みを行う</remarks>
        public ReactiveCommand RcSearch { get; } = new ReactiveCommand();
        /// <summary>
        /// 検索条件クリアイベント
        /// </summary>
        /// <remarks>カテゴリ内の検索条件をクリアし、現在のカテゴリのアイテムをすべて表示する</remarks>
        public ReactiveCommand RcClearSearchWord { get; } = new ReactiveCommand();
        /// <summary>
        /// Search text. ApplySearchAndFilter trims it and splits it on both ASCII and full-width
        /// spaces, so every word must match somewhere in an item (AND search).
        /// </summary>
        public ReactivePropertySlim<string> RpSearchWord { get; } = new ReactivePropertySlim<string>(string.Empty);
        /// <summary>
        /// Every category in the list: the standard categories, then the firm's own ones, then the
        /// trash category, which is always last and has an empty code.
        /// </summary>
        public ReactivePropertySlim<IEnumerable<OriginalBasicUnitPriceCategoryViewModel>> RpCategories { get; } = new ReactivePropertySlim<IEnumerable<OriginalBasicUnitPriceCategoryViewModel>>();
        /// <summary>
        /// The same categories without the trash entry, set before the trash is appended, so it is
        /// the set an item can be moved into.
        /// </summary>
        public ReactiveProperty<IEnumerable<OriginalBasicUnitPriceCategoryViewModel>> RpAggregateCategoryComboBoxItems { get; } = new ReactiveProperty<IEnumerable<OriginalBasicUnitPriceCategoryViewModel>>();
        /// <summary>
        /// Category view models by code, filled once in LoadHierarchies. Import uses it to tell
        /// whether a row's category code is known.
        /// </summary>
        public Dictionary<string, OriginalBasicUnitPriceCategoryViewModel> AggregateCategoryItemDic { get; } =
            new Dictionary<string, OriginalBasicUnitPriceCategoryViewModel>();

        /// <summary>
        /// Category whose items are listed. Null maps to the empty code in ApplySearchAndFilter and
        /// yields an empty list.
        /// </summary>
        public ReactivePropertySlim<OriginalBasicUnitPriceCategoryViewModel> RpSelectedCategory { get; } = new ReactivePropertySlim<OriginalBasicUnitPriceCategoryViewModel>();
        /// <summary>
        /// Working copy of every item, keyed by the category code it currently belongs to. Items
        /// marked for deletion stay in their list with IsDeleteTarget set and are hidden by the
        /// filter. The trash has no key here.
        /// </summary>
        public Dictionary<string, List<OriginalBasicUnitPriceDataViewModel>> BasicUnitPriceItemDic { get; } = new Dictionary<string, List<OriginalBasicUnitPriceDataViewModel>>();
        /// <summary>
        /// Items marked for deletion, in marking order. Its count is shown on the trash category,
        /// added to the edited counts, and its codes become the delete set on save.
        /// </summary>
        public List<OriginalBasicUnitPriceDataViewModel> TrashBasicUnitPriceItemList { get; } = new List<OriginalBasicUnitPriceDataViewModel>();

        /// <summary>
        /// Result of the search step alone, kept apart so a filter change can re-run
        /// GetFilterBasicUnitPrice without searching again.
        /// </summary>
        public IEnumerable<OriginalBasicUnitPriceDataViewModel> SearchedDisplayBasicUnitPrices { get; set; } = new OriginalBasicUnitPriceDataViewModel[0];
        /// <summary>
        /// What the list shows: SearchedDisplayBasicUnitPrices after the delete-mark, status, unit
        /// and date filters.
        /// </summary>
        public ReactivePropertySlim<IEnumerable<OriginalBasicUnitPriceDataViewModel>> RpDisplayBasicUnitPrices { get; set; } = new ReactivePropertySlim<IEnumerable<OriginalBasicUnitPriceDataViewModel>>(new OriginalBasicUnitPriceDataViewModel[0]);
        /// <summary>
        /// Selected list row. DeleteData and UndoData act on it, and the finally blocks use it to
        /// restore the button states.
        /// </summary>
        public ReactivePropertySlim<OriginalBasicUnitPriceDataViewModel> RpSelectedBasicUnitPrice { get; set; } = new ReactivePropertySlim<OriginalBasicUnitPriceDataViewModel>(null);
        /// <summary>
        /// The one item whose property events are currently hooked by ChangeSelectedBasicUnitPrice.
        /// The handlers act on it rather than on the event sender, which is the individual
        /// property.
        /// </summary>
        private OriginalBasicUnitPriceDataViewModel EditTargetBasicUnitPrice { get; set; }

        /// <summary>
        /// 建設物単価件数
        /// </summary>
        public ReactivePropertySlim<int> RpBasicUnitPriceCount { get; set; } = new ReactivePropertySlim<int>(0);
        /// <summary>
        /// 削除ボタン名
        /// </summary>
        public ReactivePropertySlim<string> RpDeleteButtonName { get; } = new ReactivePropertySlim<string>(Privizo.Function.EditOriginalBasicUnitPrice.ViewModel.OriginalBasicUnitPriceEditViewModel.DeleteButtonName);
        /// <summary>
        /// 編集状態
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnableEdit { get; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// 削除ボタンの活性状態
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnableDeleteData { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// 削除解除ボタン押下イベント
        /// </summary>
        /// <remarks>データの削除指定もしくは解除指定を切り替える。</remarks>
        public ReactiveCommand RcDeleteData { get; } = new ReactiveCommand();

        /// <summary>
        /// 元に戻すボタンの活性状態
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnableUndoData { get; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// 元に戻すボタン押下イベント
        /// </summary>
        /// <remarks>選択しているデータを初期状態に戻す</remarks>
        public ReactiveCommand RcUndoData { get; } = new ReactiveCommand();

        /// <summary>
        /// フィルタボタン強制押下動作
        /// </summary>
        /// <remarks>フィルタボタンが無効状態にするときはフィルタをクリアする必要がある。<br/>
        /// 一度フィルタをクリアした上でフィルタボタンを強制押下する。</remarks>
        public ReactiveCommand RcFilterButtonCommand { get; } = new ReactiveCommand();
        /// <summary>
        /// フィルターボタン押下イベント
        /// </summary>
        public ReactiveCommand RcFilterInitCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// メインページ戻るボタン
        /// </summary>
        public ReactiveCommand RcBackToIndexCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// テンプレート設置ボタン
        /// </summary>
        /// <remarks>テンプレートの設置を指示</remarks>
        public ReactiveCommand RcTemplateCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 外部ファイルデータ取込ボタン
        /// </summary>
        /// <remarks>外部ファイルデータ取込を指示</remarks>
        public ReactiveCommand RcFileDataCaptureCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 取込時のエラー情報
        /// </summary>
        public ReactivePropertySlim<IEnumerable<FileImportErrorItemViewModel>> RpImportErrorList { get; } =
            new ReactivePropertySlim<IEnumerable<FileImportErrorItemViewModel>>();
        /// <summary>
        /// OKボタンの活性状態
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnableOK { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// ビジー状態を表す
        /// </summary>
        /// <remarks>データ取込を行う時、True。それ以外はFalse</remarks>
        public ReactivePropertySlim<bool> RpIsBusy { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// Wires the commands and the selections; the lists are read by LoadHierarchies.
        /// </summary>
        public OriginalBasicUnitPriceEditViewModel()
        {
            RpFilterSetting.Value = new FilterSelectViewModel();
            RcSearch.Subscribe(ApplySearchAndFilter);
            RcClearSearchWord.Subscribe(ClearSearchWord);
            RcDeleteData.Subscribe(DeleteData);
            RcUndoData.Subscribe(UndoData);
            RcFilterButtonCommand.Subscribe(OnFilterButtonExecuted);
            RcFilterInitCommand.Subscribe(() =>
            {
                InitializeFilterSetting();
                OnFilterInitExecuted();
            });
            RpSelectedCategory.PropertyChanged += (sender, e) => ChangeSelectedCategories(RpSelectedCategory.Value);
            RpSelectedBasicUnitPrice.PropertyChanged += (sender, e) =>
            {
                ChangeSelectedBasicUnitPrice(RpSelectedBasicUnitPrice.Value);
                UpdateEnableEditTabControl(RpSelectedBasicUnitPrice.Value);
            };
        }

        /// <summary>
        /// オーナー設定
        /// </summary>
        /// <param name="owner"></param>
        internal void SetSubscribeOwner(Window owner)
        {
            // The owner window is captured in the lambdas, so the dialogs and message boxes raised
            // by these async handlers belong to it.
            RcTemplateCommand            .Subscribe(() => SaveTemplate(owner));
            RcFileDataCaptureCommand     .Subscribe(() => FileDataCapture(owner));
        }

        #region データ読込
        /// <summary>
        /// 一式単価データ読込
        /// </summary>
        internal void LoadHierarchies()
        {
            // The three libraries stay open for the whole loop, because each category needs a
            // hierarchy lookup and an item query; all three are disposed at the end of the block.
            using (var baseDb = new OriginalBasicUnitPriceHierarchyDBLibrary())
            using (var categoryRb = new OriginalBasicUnitPriceCategoryDBLibrary())
            using (var dataDb = new OriginalBasicUnitPriceListDBLibrary())
            {
                // カテゴリ一覧生成
                var categoryList = new List<(string, string)>();
                // 新Sculd標準カテゴリ追加
                var dynamicCategories = Privizo.Core.CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.OriginalBasicUnitPriceAggregates;
                // Standard categories go in first and the firm's own categories follow. This order
                // carries into both the combo box items and the category list.
                categoryList.AddRange(dynamicCategories.Select(x => (x.BasicUnitPriceAggregateCategoryCode, x.BasicUnitPriceAggregateCategoryName)));
                // 独自カテゴリ追加
                categoryList.AddRange(categoryRb.SelectOriginal().Select(x => (x.BasicUnitPriceAggregateCategoryCode, x.BasicUnitPriceAggregateCategoryName)));

                // カテゴリに紐づく一式単価を生成
                var categoryItemList = new List<OriginalBasicUnitPriceCategoryViewModel>();
                // Each category gets a view model, a dictionary entry keyed by its code and its
                // own list of database items.
                foreach (var category in categoryList)
                {
                    var name = category.Item2;
                    var code = category.Item1;
                    // The hierarchy row for the code supplies the node that both the category view
                    // model and the item query use.
                    var hierarchyNode = baseDb.SelectFromCategoryCode(code).Node;
                    var newCategoryItem = new OriginalBasicUnitPriceCategoryViewModel(hierarchyNode, name, code, false, false);
                    categoryItemList.Add(newCategoryItem);
                    // Dictionary.Add throws on a code that is already present. Each code may
                    // therefore appear only once across the two sources, and LoadHierarchies can
                    // run only once per instance.
                    AggregateCategoryItemDic.Add(code, newCategoryItem);

                    // Items read from the database pass false as the last constructor argument,
                    // whereas rows from an imported file pass true.
                    var basicUnitPriceItem = dataDb.Select(hierarchyNode)
                        .Select(x => new OriginalBasicUnitPriceDataViewModel(x, newCategoryItem, false))
                        .ToList();
                    BasicUnitPriceItemDic.Add(code, basicUnitPriceItem);
                }
                // The combo box list is fixed here, before the trash is appended, so the trash can
                // never be chosen as an item's category.
                RpAggregateCategoryComboBoxItems.Value = categoryItemList.ToArray();
                // ゴミ箱にカテゴリ追加
                categoryItemList.Add(new OriginalBasicUnitPriceCategoryViewModel(categoryItemList.Count + 1, TrashCategoryName, string.Empty, true, true));

                // The list now ends with the trash category. Its empty code has no entry in
                // BasicUnitPriceItemDic, so other methods recognise it by IsSystemCategory
                // together with its name.
                RpCategories.Value = categoryItemList.ToArray();
                // カテゴリ先頭を選択
                RpSelectedCategory.Value = RpCategories.Value.First();
            }
        }

        /// <summary>
        /// Collects the distinct, non-blank unit names stored in the database, sorts them and hands
        /// them to the filter settings. RpFilterSetting.Value must already hold a settings object.
        /// </summary>
        internal void LoadFilterUnits()
        {
            List<string> unitNameList = new List<string>();
            using (var dataDb = new OriginalBasicUnitPriceListDBLibrary())
            {
                foreach (var unit in dataDb.SelectUnitList())
                {
                    // Blank units and repeats are skipped. For example, m, kg, m and a blank give
                    // m, kg, which becomes kg, m after sorting.
                    if (!unitNameList.Contains(unit) && !string.IsNullOrWhiteSpace(unit))
                    {
                        unitNameList.Add(unit);
                    }
                }
                unitNameList.Sort();
                RpFilterSetting.Value.SetUnitNameList(unitNameList.ToArray());
            }
        }

        #endregion データ読込

        #region フィルター

        /// <summary>
        /// Restores the filter options to their defaults through the settings object.
        /// </summary>
        private void InitializeFilterSetting() { RpFilterSetting.Value.SetDefultSetting(); }

        /// <summary>
        /// Both filter commands only toggle the filter panel; the filter itself is applied when the
        /// panel closes.
        /// </summary>
        private void OnFilterButtonExecuted() { SwitchFilterMode(); }

        private void OnFilterInitExecuted() { SwitchFilterMode(); }

        /// <summary>
        /// フィルター表示モードを切り替え
        /// </summary>
        private void SwitchFilterMode()
        {
            // Opening the panel changes nothing in the list. Only closing it applies the options
            // chosen while it was open.
            RpIsFilterMode.Value = !RpIsFilterMode.Value;
            if (!RpIsFilterMode.Value)
            {
                ApplyBasicUnitPriceFilter();
            }
        }

        /// <summary>
        /// 絞込条件に該当する物を取得
        /// </summary>
        /// <param name="basicUnitPrices"></param>
        /// <returns></returns>
        private IEnumerable<OriginalBasicUnitPriceDataViewModel> GetFilterBasicUnitPrice(IEnumerable<OriginalBasicUnitPriceDataViewModel> basicUnitPrices)
        {
            // 母集団のアイテムが存在しない時は、処理を終了
            if (!basicUnitPrices.Any())
            {
                // An empty input is returned as it is, before RpSelectedCategory is read.
                return basicUnitPrices;
            }

            // ゴミ箱カテゴリでは既に削除マーク済みアイテムのみ抽出。
            // ゴミ箱カテゴリ以外は、未削除マークアイテムのみ抽出。
            var selectedCategory = RpSelectedCategory.Value;
            // The trash view keeps only items marked for deletion, and every other category keeps
            // only unmarked ones. Because a marked item stays in its category list, this is what
            // hides it there.
            var isShowDeleteItem = (selectedCategory.IsSystemCategory && selectedCategory.CategoryName == TrashCategoryName);
            
            // 編集済み or エラーのアイテムのみ表示
            IEnumerable<OriginalBasicUnitPriceDataViewModel> items = basicUnitPrices
                                .Where(x => x.IsDeleteTarget == isShowDeleteItem);
            // When both edited-only and error-only are on, Edited is used, so the two flags never
            // combine into an OR.
            if (RpIsFilterOnlyEdited.Value || RpIsFilterOnlyError.Value)
            {
                // The status filter compares the item's current RpStatusType, which
                // UpdateBasicUnitPriceStatus refreshes after each edit.
                var targetType = RpIsFilterOnlyEdited.Value ? OriginalBasicUnitPriceEditStatusType.Edited : OriginalBasicUnitPriceEditStatusType.Error;
                items = items.Where(x => x.RpStatusType.Value == targetType);
            }
            // 該当するアイテムの単位のみ表示
            if (RpFilterSetting.Value.IsFliterUnit.Value)
            {
                // The lambda reads RpFilterSetting.Value when it is enumerated. The ToArray below
                // forces that to happen now.
                items = items.Where(x => RpFilterSetting.Value.IsCheckShowUnit(x.RpUnit.Value));
            }
            // 期間指定
            if (RpFilterSetting.Value.IsFliterDate.Value)
            {
                // The date filter applies to each item's update date and uses the same settings
                // object as the unit filter.
                items = items.Where(x => RpFilterSetting.Value.IsCheckShowDate(x.RpUpdateDate.Value));
            }
            // The array fixes the result, so later changes to the flags or settings cannot alter
            // what the display holds, and Count on it is cheap.
            return items.ToArray();
        }
        #endregion フィルター

        #region 検索

        /// <summary>
        /// Clears the search text and shows every item of the current category, still passing
        /// through the filter.
        /// </summary>
        private void ClearSearchWord()
        {
            RpSearchWord.Value = string.Empty;
            ApplySearchAndFilter();
        }

        /// <summary>
        /// Rebuilds the search result for the selected category and always re-filters it. Category
        /// changes, category moves, imports and resets all go through here.
        /// </summary>
        public void ApplySearchAndFilter()
        {
            // A null selection and the trash both map to codes with no dictionary entry, so they
            // fall through to the branches below.
            var currentCategoryCode = RpSelectedCategory.Value?.CategoryCode ?? string.Empty;
            if (BasicUnitPriceItemDic.ContainsKey(currentCategoryCode))
            {
                // スペース除去
                var trimmedSearchWord = RpSearchWord.Value?.Trim() ?? string.Empty;
                // スペース区切りでAND検索
                if (!string.IsNullOrEmpty(trimmedSearchWord))
                {
                    // Each word is paired with its formatted form. Code, name and standard name
                    // are matched against the formatted word, while remarks and unit are matched
                    // against the word as typed.
                    var searchWords = trimmedSearchWord
                        .Split(' ', '　')
                        .Select(x => (x, PrivizoFormating.ReplacePrivizoFormatString(x)));

                    // For example, the words pipe and 100 keep only items where each word appears
                    // in at least one of the five fields, and the two words may be in different
                    // fields.
                    SearchedDisplayBasicUnitPrices = BasicUnitPriceItemDic[currentCategoryCode]
                        .Where(x => searchWords.All(search => IsSearchTarget(x, search.Item1, search.Item2)))
                        .ToArray();
                }
                else
                {
                    SearchedDisplayBasicUnitPrices = BasicUnitPriceItemDic[currentCategoryCode].ToArray();
                }
            }
            else if (RpSelectedCategory.Value?.IsSystemCategory ?? false)
            {
                // The trash is read from TrashBasicUnitPriceItemList because it has no dictionary
                // entry. A system category with another name keeps the previous search result.
                if (RpSelectedCategory.Value.CategoryName == TrashCategoryName)
                {
                    SearchedDisplayBasicUnitPrices = TrashBasicUnitPriceItemList.ToArray();
                }
            }
            else
            {
                // A category with no item list shows nothing.
                SearchedDisplayBasicUnitPrices = Enumerable.Empty<OriginalBasicUnitPriceDataViewModel>();
            }
            // Filtering always follows searching, so the delete-mark rule of
            // GetFilterBasicUnitPrice also applies to the trash.
            ApplyBasicUnitPriceFilter();
        }

        /// <summary>
        /// True when any of the five fields contains the word, compared with the shared
        /// IsContainsIgnoreCaseWidthKana helper. The name is first passed through
        /// LineReplaceByCase.
        /// </summary>
        private bool IsSearchTarget(OriginalBasicUnitPriceDataViewModel vm, string searchWord, string privizoFormatWord)
        {
            return Privizo.Common.Utility.Utility.IsContainsIgnoreCaseWidthKana(vm.RpBasicUnitPriceDisplayCode.Value, privizoFormatWord)
                || Privizo.Common.Utility.Utility.IsContainsIgnoreCaseWidthKana(PrivizoFormating.LineReplaceByCase(vm.RpBasicUnitPriceName.Value), privizoFormatWord)
                || Privizo.Common.Utility.Utility.IsContainsIgnoreCaseWidthKana(vm.RpBasicUnitPriceStandardName.Value, privizoFormatWord)
                || Privizo.Common.Utility.Utility.IsContainsIgnoreCaseWidthKana(vm.RpRemarks.Value, searchWord)
                || Privizo.Common.Utility.Utility.IsContainsIgnoreCaseWidthKana(vm.RpUnit.Value, searchWord);
        }

        /// <summary>
        /// Publishes the filtered list and its count. RpIsListEmpty stays false while no category
        /// is selected, even when the count is zero.
        /// </summary>
        public void ApplyBasicUnitPriceFilter()
        {
            RpDisplayBasicUnitPrices.Value = GetFilterBasicUnitPrice(SearchedDisplayBasicUnitPrices);
            RpBasicUnitPriceCount.Value = RpDisplayBasicUnitPrices.Value.Count();
            RpIsListEmpty.Value = RpBasicUnitPriceCount.Value == 0 && RpSelectedCategory.Value != null;
        }
        #endregion 検索

        /// <summary>
        /// Runs when the selected category changes. The delete button reads as undelete only in the
        /// trash, and the list is then rebuilt for the new category.
        /// </summary>
        private void ChangeSelectedCategories(OriginalBasicUnitPriceCategoryViewModel newCategory)
        {
            // The button text is chosen by the same system-flag and name test that
            // GetFilterBasicUnitPrice uses to recognise the trash.
            RpDeleteButtonName.Value = (newCategory?.IsSystemCategory == true && newCategory?.CategoryName == TrashCategoryName) ? UndeleteButtonName : DeleteButtonName;
            ApplySearchAndFilter();
        }

        /// <summary>
        /// Moves the PropertyChanged hooks from the previous edit target to the new selection, so
        /// edits to the selected item update statuses at once. The category field gets its own
        /// handler because changing it moves the item between dictionary lists.
        /// </summary>
        private void ChangeSelectedBasicUnitPrice(OriginalBasicUnitPriceDataViewModel newdata)
        {
            // 記憶している編集ターゲットが仕様を満たしていない時、編集ターゲットをセットしなおす
            if (EditTargetBasicUnitPrice != null && EditTargetBasicUnitPrice != newdata)
            {
                // Unhooking comes before the target is replaced; otherwise later edits to a row
                // that is no longer selected would still trigger status updates.
                EditTargetBasicUnitPrice.RpBasicUnitPriceDisplayCode     .PropertyChanged -= SelectedBasicUnitPriceValue_PropertyChanged;
                EditTargetBasicUnitPrice.RpBasicUnitPriceName            .PropertyChanged -= SelectedBasicUnitPriceValue_PropertyChanged;
                EditTargetBasicUnitPrice.RpBasicUnitPriceStandardName    .PropertyChanged -= SelectedBasicUnitPriceValue_PropertyChanged;
                EditTargetBasicUnitPrice.RpUnit                          .PropertyChanged -= SelectedBasicUnitPriceValue_PropertyChanged;
                EditTargetBasicUnitPrice.RpUnitPrice                     .PropertyChanged -= SelectedBasicUnitPriceValue_PropertyChanged;
                EditTargetBasicUnitPrice.RpAggregateCategoryCode         .PropertyChanged -= SelectedBasicUnitPriceCategoryCode_PropertyChanged;
                EditTargetBasicUnitPrice.RpRemarks                       .PropertyChanged -= SelectedBasicUnitPriceValue_PropertyChanged;
                EditTargetBasicUnitPrice = null;
            }

            // This is reached only when no target is held. Selecting the same item again therefore
            // never hooks it twice, and selecting null leaves nothing hooked.
            if (EditTargetBasicUnitPrice == null && newdata != null)
            {
                EditTargetBasicUnitPrice = newdata;
                newdata.RpBasicUnitPriceDisplayCode     .PropertyChanged += SelectedBasicUnitPriceValue_PropertyChanged;
                newdata.RpBasicUnitPriceName            .PropertyChanged += SelectedBasicUnitPriceValue_PropertyChanged;
                newdata.RpBasicUnitPriceStandardName    .PropertyChanged += SelectedBasicUnitPriceValue_PropertyChanged;
                newdata.RpUnit                          .PropertyChanged += SelectedBasicUnitPriceValue_PropertyChanged;
                newdata.RpUnitPrice                     .PropertyChanged += SelectedBasicUnitPriceValue_PropertyChanged;
                newdata.RpAggregateCategoryCode         .PropertyChanged += SelectedBasicUnitPriceCategoryCode_PropertyChanged;
                newdata.RpRemarks                       .PropertyChanged += SelectedBasicUnitPriceValue_PropertyChanged;
            }
        }

        /// <summary>
        /// Any field edit other than the category goes through the status and filter update for the
        /// hooked item.
        /// </summary>
        private void SelectedBasicUnitPriceValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ChangeBasicUnitPriceValue(EditTargetBasicUnitPrice);
        }

        /// <summary>
        /// A category edit moves the hooked item to the list of its newly chosen category.
        /// </summary>
        private void SelectedBasicUnitPriceCategoryCode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ChangeAggregateCategoryCode(EditTargetBasicUnitPrice);
        }

        /// <summary>
        /// Editing needs a selection, no busy operation and a non-system category. Delete and
        /// undelete only need a selection, so they also work in the trash. Undo needs editing to be
        /// allowed and the item to have changes.
        /// </summary>
        private void UpdateEnableEditTabControl(OriginalBasicUnitPriceDataViewModel newSelect)
        {
            var isSelected = !RpIsBusy.Value && newSelect != null;
            var category = RpSelectedCategory.Value;

            RpIsEnableEdit.Value = isSelected
                && category?.IsSystemCategory == false
                && category?.CategoryName != TrashCategoryName;
            RpIsEnableDeleteData.Value = isSelected;
            // When newSelect is null, RpIsEnableEdit is already false, so the && stops before
            // IsCheckEdited is called on null.
            RpIsEnableUndoData.Value = RpIsEnableEdit.Value && newSelect.IsCheckEdited();
        }

        #region 削除
        /// <summary>
        /// Toggles the delete mark on the selected item and expects a selection. Marking adds the
        /// item to the trash list and undeleting removes it, but the item stays in its category
        /// list either way.
        /// </summary>
        private void DeleteData()
        {
            var selectData = RpSelectedBasicUnitPrice.Value;
            // The trash list and the item's flag are checked together, so an item whose flag and
            // membership disagree is not added or removed twice.
            var containsTrash = TrashBasicUnitPriceItemList.Contains(selectData);
            // 未削除の場合
            if (!selectData.IsDeleteTarget && !containsTrash)
            {
                TrashBasicUnitPriceItemList.Add(selectData);
            }
            // 削除解除の場合
            else if (selectData.IsDeleteTarget && containsTrash)
            {
                TrashBasicUnitPriceItemList.Remove(selectData);
            }

            // 「ゴミ箱」カテゴリの取得
            var trashCategory = RpCategories.Value.FirstOrDefault(x => x.IsSystemCategory && x.CategoryName == TrashCategoryName);
            // The trash category's count follows the list size. The list is updated before the
            // flag flips, because the two conditions above read the old flag.
            trashCategory.RpItemCount.Value = TrashBasicUnitPriceItemList.Count;

            selectData.IsDeleteTarget = !selectData.IsDeleteTarget;
            // The update is forced because the item's own status may not change, while
            // UpdateCategoryStatus ignores marked items. For example, deleting the only error item
            // in a category turns that category Normal, and OK can then enable.
            UpdateBasicUnitPriceStatus(selectData, true);
            UpdateEnableEditTabControl(selectData);

            // A marked item leaves the current category view, and an unmarked one leaves the trash
            // view.
            ApplyBasicUnitPriceFilter();
        }
        #endregion 削除

        #region 元に戻す
        /// <summary>
        /// Restores the selected item's initial values. A changed category is moved back first, and
        /// the error status of both categories is then refreshed.
        /// </summary>
        private void UndoData()
        {
            var selectedBasicUnitPrice = RpSelectedBasicUnitPrice.Value;
            if (selectedBasicUnitPrice != null)
            {
                var initialCategoryCode = selectedBasicUnitPrice.GetInitialValueOfCategoryCode();
                // Read before ResetToInitialValue, which brings the item back to its initial
                // state.
                var currentCategoryCode = selectedBasicUnitPrice.RpAggregateCategoryCode.Value.CategoryCode;
                // The earlier status is kept so that, without a move, the list is re-filtered only
                // when the status actually changed.
                var tempType = selectedBasicUnitPrice.RpStatusType.Value;
                var categoryCodeList = new List<string> { currentCategoryCode };
                var isCategoryUpdate = initialCategoryCode != currentCategoryCode;
                if (isCategoryUpdate)
                {
                    // The item returns to its initial category's list before its values are reset,
                    // and that category is added to the status refresh.
                    MoveBasicUnitPriceCategory(currentCategoryCode, initialCategoryCode, selectedBasicUnitPrice);
                    categoryCodeList.Add(initialCategoryCode);
                }
                selectedBasicUnitPrice.ResetToInitialValue();

                foreach (var code in categoryCodeList)
                {
                    UpdateCategoryStatus(code);
                }

                UpdateEnableOKButton();
                UpdateEnableEditTabControl(selectedBasicUnitPrice);

                // A move needs a full re-search because the item changed lists. Otherwise only a
                // status change can affect the edited-only or error-only filter.
                if (isCategoryUpdate)
                {
                    ApplySearchAndFilter();
                }
                else if (tempType != selectedBasicUnitPrice.RpStatusType.Value)
                {
                    // カテゴリ移動していない時は、ステータス変更が加わった時を対象に絞込を再発動
                    if (RpIsFilterOnlyEdited.Value || RpIsFilterOnlyError.Value)
                    {
                        ApplyBasicUnitPriceFilter();
                    }
                }
            }
        }
        #endregion 元に戻す

        #region 入力項目

        /// <summary>
        /// 一式単価カテゴリ変更時処理
        /// </summary>
        /// <param name="oldCategoryCode"></param>
        /// <param name="newCategoryCode"></param>
        /// <param name="originalBasicUnitPrice"></param>
        private void MoveBasicUnitPriceCategory(string oldCategoryCode, string newCategoryCode, OriginalBasicUnitPriceDataViewModel originalBasicUnitPrice)
        {
            // Removes the item from the old list, appends it to the new list and re-sorts only the
            // new list. Both codes must be dictionary keys, or the indexer throws.
            BasicUnitPriceItemDic[oldCategoryCode].Remove(originalBasicUnitPrice);
            BasicUnitPriceItemDic[newCategoryCode].Add(originalBasicUnitPrice);
            BasicUnitPriceItemDic[newCategoryCode].Sort(new OriginalBasicUnitPriceDataViewModelCompare());
            // Runs after both lists have changed. ChangeAggregateCategoryCode later reads
            // CurrentAggregateCategoryCode from the item as the old code.
            originalBasicUnitPrice.UpdateCurrentAggregateCategory();
        }

        /// <summary>
        /// 一式単価の更新
        /// </summary>
        /// <param name="originalBasicUnitPrice">建設物一式単価のデータビューモデル</param>
        public void ChangeBasicUnitPriceValue(OriginalBasicUnitPriceDataViewModel originalBasicUnitPrice)
        {
            // Called for every field edit on the target. The list is re-filtered only when the
            // item's status changed and a status filter is on; for example, fixing an item's last
            // error while error-only is on removes it from view.
            if (originalBasicUnitPrice == null) throw new ArgumentNullException();

            if (UpdateBasicUnitPriceStatus(originalBasicUnitPrice))
            {
                if (RpIsFilterOnlyEdited.Value || RpIsFilterOnlyError.Value)
                {
                    ApplyBasicUnitPriceFilter();
                }
            }
            UpdateEnableEditTabControl(originalBasicUnitPrice);
        }

        /// <summary>
        /// 一式単価の更新
        /// </summary>
        /// <param name="originalBasicUnitPrice">建設物一式単価のデータビューモデル</param>
        public void ChangeAggregateCategoryCode(OriginalBasicUnitPriceDataViewModel originalBasicUnitPrice)
        {
            // The old code is the one the item last recorded, and the new code comes from its
            // selected category.
            if (originalBasicUnitPrice == null) throw new ArgumentNullException();

            string oldCategoryCode = originalBasicUnitPrice.CurrentAggregateCategoryCode;
            string newCategoryCode = originalBasicUnitPrice.RpAggregateCategoryCode.Value.CategoryCode;
            MoveBasicUnitPriceCategory(oldCategoryCode, newCategoryCode, originalBasicUnitPrice);

            // The old category's error status is refreshed here. The new one is refreshed by the
            // forced update below, which reads the item's current category code.
            UpdateCategoryStatus(oldCategoryCode);
            UpdateBasicUnitPriceStatus(originalBasicUnitPrice, true);
            UpdateEnableEditTabControl(originalBasicUnitPrice);

            // A full re-search is needed because the item has left, or entered, the list of the
            // displayed category.
            ApplySearchAndFilter();
        }
        #endregion 入力項目

        #region ステータス更新
        /// <summary>
        /// 単価リスト内のアイテムの状態と、紐づくカテゴリの状態を更新し、
        /// カテゴリに編集アイテムが残る時はOKボタンを無効化、エラーの時はOKボタン・Filterをクリアして有効化する
        /// <see cref="OriginalBasicUnitPriceDataViewModel.UpdateCurrentStatus"/>
        /// <see cref="UpdateCategoryStatus"/>
        /// </summary>
        /// <param name="originalBasicUnitPrice"></param>
        /// <param name="isForceCategoryUpdate"></param>
        /// <returns></returns>
        private bool UpdateBasicUnitPriceStatus(OriginalBasicUnitPriceDataViewModel originalBasicUnitPrice, bool isForceCategoryUpdate = false)
        {
            // Returns whether the item's own status changed. The category and OK refresh run on a
            // change, or when forced by delete toggles and category moves, where the category can
            // change while the item's status stays the same.
            if (originalBasicUnitPrice == null) throw new ArgumentNullException();

            var tempStatus = originalBasicUnitPrice.RpStatusType.Value;
            originalBasicUnitPrice.UpdateCurrentStatus();
            var isChangeStatus = (tempStatus != originalBasicUnitPrice.RpStatusType.Value);
            if (isChangeStatus || isForceCategoryUpdate)
            {
                UpdateCategoryStatus(originalBasicUnitPrice.RpAggregateCategoryCode.Value.CategoryCode);
                UpdateEnableOKButton();
            }

            return isChangeStatus;
        }

        /// <summary>
        /// 現在編集しているカテゴリのステータスを更新
        /// <see cref="ChangeBasicUnitPriceValue(OriginalBasicUnitPriceDataViewModel)"/>
        /// <see cref="ChangeAggregateCategoryCode(OriginalBasicUnitPriceDataViewModel)"/>
        /// <see cref="MoveBasicUnitPriceCategory"/>
        /// </summary>
        /// <param name="categoryCode"></param>
        private void UpdateCategoryStatus(string categoryCode)
        {
            // A null or empty code, which the trash has, throws. Callers pass only codes taken
            // from an item or from UpdateCategoryStatus's own dictionary.
            if (!BasicUnitPriceItemDic.ContainsKey(categoryCode ?? string.Empty))
            {
                // ゴミ箱データが仮想データなため、ステータス更新の対象にしていない
                throw new ArgumentException();
            }

            // カテゴリ内にエラー状態のアイテムがあるかどうか
            var isStatusError = BasicUnitPriceItemDic[categoryCode].Any(x => x.RpStatusType.Value == OriginalBasicUnitPriceEditStatusType.Error && !x.IsDeleteTarget);
            // Every dictionary key was added to RpCategories in the same LoadHierarchies loop, so
            // FirstOrDefault finds a category here.
            RpCategories.Value.FirstOrDefault(x => x.CategoryCode == categoryCode)
                .RpStatusType.Value = isStatusError ? OriginalBasicUnitPriceEditStatusType.Error : OriginalBasicUnitPriceEditStatusType.Normal;
        }
        #endregion ステータス更新

        #region テンプレート設置
        /// <summary>
        /// テンプレートの保存
        /// </summary>
        private async void SaveTemplate(Window owner)
        {
            // A null or empty name means the dialog was cancelled, and nothing happens.
            var fileName = ShowSaveTemplateDialog();
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    // RpIsBusy makes UpdateEnableEditTabControl refuse editing. Delete and OK are
                    // switched off directly for the duration of the write.
                    RpIsBusy.Value = true;
                    RpIsEnableDeleteData.Value = false;
                    RpIsEnableOK.Value = false;

                    // ディレクトリがない場合は作成
                    var templateDir = Path.GetDirectoryName(fileName);
                    // The folder is created first so that the writer can create the file in it.
                    if (!Directory.Exists(templateDir))
                    {
                        Directory.CreateDirectory(templateDir);
                    }

                    // テンプレートファイルをリソース埋め込みで持ち、コピーする。
                    var asm = Assembly.GetExecutingAssembly();
                    // The stream is the template workbook embedded in this assembly. The capture
                    // manager writes from it to fileName, adding the category list.
                    using (var inStream = asm.GetManifestResourceStream("Privizo.Resources.ExcelTemplate.OriginalBasicUnitPriceTemplate.xlsx"))
                    {
                        // 編集画面ではテンプレートに対して一式単価カテゴリ出力を行う。
                        var captureManager = new OriginalDataCaptureManager();
                        await captureManager.WriteOriginalBasicUnitPriceExcelCategory(fileName, inStream);
                        if (MessageBox.Show(owner, "オリジナル基礎単価テンプレートを保存しました。" + Environment.NewLine + "保存したテンプレートを開きますか？",
                            "通知", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                        {
                            // With the shell default of .NET Framework, starting a file path opens
                            // it in the application associated with .xlsx.
                            Process.Start(fileName);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The path and the full exception go to the console, and the user sees only a
                    // short message.
                    Console.WriteLine(string.Format("オリジナル基礎単価テンプレート設置失敗。Path={0}{1}{2}",
                        fileName, Environment.NewLine, e));
                    MessageBox.Show(owner, "オリジナル基礎単価テンプレートの設置に失敗しました。",
                        "通知", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // Busy is cleared before the states are recomputed, so editing can be
                    // re-enabled. OK is recalculated from the statuses rather than restored.
                    RpIsBusy.Value = false;
                    UpdateEnableEditTabControl(RpSelectedBasicUnitPrice.Value);
                    UpdateEnableOKButton();
                }
            }
        }
        /// <summary>
        /// テンプレート設置のファイル保存ダイアログ表示
        /// </summary>
        /// <returns>保存を指定したファイルのパス</returns>
        private static string ShowSaveTemplateDialog()
        {
            // The dialog starts in the last folder saved to, which is kept in a per-user
            // environment variable. It falls back to the desktop when that folder is unset or
            // gone.
            var templateDir = Environment.GetEnvironmentVariable("PRIVIZO_CURRENT_TEMPLATE_PATH",
                EnvironmentVariableTarget.User);
            if (string.IsNullOrEmpty(templateDir) || !Directory.Exists(templateDir))
            {
                templateDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            var dialog = new SaveFileDialog
            {
                Title = "ファイル保存",
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx",
                InitialDirectory = templateDir,
                FileName = "オリジナル基礎単価テンプレート.xlsx"
            };

            var index = 1;
            // Proposes the first free name: the base name, then (1), (2) and so on. For example,
            // if the base name and (1) exist, (2) is suggested.
            while (File.Exists(Path.Combine(templateDir, dialog.FileName)))
            {
                dialog.FileName = $"オリジナル基礎単価テンプレート({index++}).xlsx";
            }

            var dialogResult = dialog.ShowDialog();
            if (dialogResult == true)
            {
                // The chosen folder is remembered only when the user confirms the dialog.
                Environment.SetEnvironmentVariable("PRIVIZO_CURRENT_TEMPLATE_PATH",
                    Path.GetDirectoryName(dialog.FileName), EnvironmentVariableTarget.User);
                return dialog.FileName;
            }

            // Null signals a cancelled dialog to SaveTemplate.
            return null;
        }
        #endregion テンプレート設置

        #region 外部ファイルデータ取込
        /// <summary>
        /// 外部ファイルデータ取込
        /// </summary>
        private async void FileDataCapture(Window owner)
        {
            // An empty path means the file dialog was cancelled.
            var filePath = App.ShowOpenFileDialogExcelCSV();
            if (string.IsNullOrEmpty(filePath)) return;

            await LoadOriginalBasicUnitPriceFile(filePath, owner);
        }

        /// <summary>
        /// Excel・CSVファイルから建設物一式単価を読込する。
        /// </summary>
        /// <param name="filePath">指定したExcel・CSVファイルのパス</param>
        private async Task LoadOriginalBasicUnitPriceFile(string filePath, Window owner)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    RpIsBusy.Value = true;
                    RpIsEnableDeleteData.Value = false;
                    RpIsEnableOK.Value = false;

                    // 表示順は読込んだ項目を末尾に追加するように
                    var displayOrder = OriginalBasicUnitPriceDBManager.GetNewDisplayOrder() + GetNewLoadItemCount();

                    // The starting display order is the next database order plus the count of
                    // imported items not yet saved, so repeated imports keep appending. For
                    // example, 50 with 3 pending items gives 53.
                    var captureManager = new OriginalDataCaptureManager();
                    var (categoryGroup, errorItem) = await captureManager.LoadOriginalBasicUnitPriceFile(
                        filePath, displayOrder);
                    // Errors are shown as a list built from each error pair, and no rows are
                    // added.
                    if (errorItem.Count() > 0)
                    {
                        RpImportErrorList.Value = errorItem.Select(x =>
                            new FileImportErrorItemViewModel(x.Item1, x.Item2)).ToArray();
                        MessageBox.Show(owner, "指定したファイルにエラーがあるためデータ取込に失敗しました。",
                            "通知", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {

                        // 単位の新規データがどうか
                        var unitNameList = RpFilterSetting.Value.UnitItems.Value.Select(x => x.Name).ToList();
                        // Each row adds its unit to the filter choices when the unit is new and
                        // not blank, and becomes an item in its category.
                        foreach (var unit in categoryGroup)
                        {
                            if (!unitNameList.Contains(unit.Unit) && !string.IsNullOrWhiteSpace(unit.Unit))
                            {
                                unitNameList.Add(unit.Unit);
                            }

                            // A row with a null or unknown category code goes to the default
                            // category from master data, which must itself be a loaded code.
                            var loadCategoryCode = AggregateCategoryItemDic.ContainsKey(unit.BasicUnitPriceAggregateCategoryCode ?? string.Empty)
                                ? unit.BasicUnitPriceAggregateCategoryCode
                                : Privizo.Core.CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.DefaultOriginalBasicUnitPriceAggregateCategoryCode;
                            var category = AggregateCategoryItemDic[loadCategoryCode];
                            var viewModel = new OriginalBasicUnitPriceDataViewModel(unit, category, true);
                            // The new item is appended unsorted to its category's list and keeps
                            // the true flag until it is saved.
                            BasicUnitPriceItemDic[category.CategoryCode].Add(viewModel);
                        }
                        // The merged unit list is sorted again so that the filter shows new units
                        // in order.
                        unitNameList.Sort();
                        RpFilterSetting.Value.SetUnitNameList(unitNameList.ToArray());

                        // 表示の更新
                        ApplySearchAndFilter();
                        // A successful import clears any error list left from an earlier failed
                        // one.
                        RpImportErrorList.Value = null;

                        // Reports the number of rows added and reminds the user that OK or Apply
                        // in the owner window saves them.
                        MessageBox.Show(owner, $"{categoryGroup.Count()}件のデータを編集対象に追加しました。" + Environment.NewLine
                            + $"{owner.Title}の「ＯＫ」「適用」で登録します。","通知", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                catch (IOException e)
                {
                    // An IOException, such as a file held open by another process, gets its own
                    // message ahead of the general handler.
                    Console.WriteLine($"編集中のファイルは読み込めません。Path={filePath}" + Environment.NewLine + e);
                    MessageBox.Show(owner, "編集中のファイルは読み込めません。",
                        "通知", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception e)
                {
                    Console.WriteLine(string.Format("取込ファイルの読み込みに失敗しました。Path={0}{1}{2}",
                        filePath, Environment.NewLine, e));
                    MessageBox.Show(owner, "ファイルを読み込むことができませんでした。",
                        "通知", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // Busy is cleared before the states are recomputed, so imported edited items
                    // can enable OK.
                    RpIsBusy.Value = false;
                    UpdateEnableEditTabControl(RpSelectedBasicUnitPrice.Value);
                    UpdateEnableOKButton();
                }
            }
            else
            {
                // A missing file is reported with the resource message formatted with the path.
                MessageBox.Show(owner, string.Format(ErrorMessageResource.D01001, filePath),
                    "通知", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion 外部ファイルデータ取込

        #region OKボタン・取消ボタン
        /// <summary>
        /// OK needs at least one edited or trashed item and no category in error. For example, two
        /// edits plus one trashed item, with one category still in error, keep OK off.
        /// </summary>
        private void UpdateEnableOKButton()
        {
            var updateItemCount = GetStatusItemCount(OriginalBasicUnitPriceEditStatusType.Edited);
            RpIsEnableOK.Value = updateItemCount > 0 && !RpCategories.Value.Any(x => x.RpStatusType.Value == OriginalBasicUnitPriceEditStatusType.Error);
        }

        /// <summary>
        /// 建設物一式単価を更新する。
        /// </summary>
        public bool Apply(Window owner)
        {
            // The count includes trashed items, so deletions alone are enough to trigger a save.
            var updateItemCount = GetStatusItemCount(OriginalBasicUnitPriceEditStatusType.Edited);
            if (updateItemCount > 0)
            {
                // Returns true only after a save that succeeded, and false when nothing changed or
                // the database update failed.
                if (TryDatabaseBulkUpdate())
                {
                    MessageBox.Show(owner, $"データを{updateItemCount}件更新しました。", 
                        "通知", MessageBoxButton.OK, MessageBoxImage.Information);
                    return true;
                }
                else
                {
                    MessageBox.Show(owner, "データベースの更新に失敗しました。", "通知", 
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// 取消確認ダイアログの表示
        /// </summary>
        /// <returns>取消できるか</returns>
        public bool IsConfirmCancel(Window owner)
        {
            // Counts edited and error items plus trashed ones.
            var updateItemCount = GetAllStatusChangeItemCount();
            // Returns true when cancelling should be stopped: there are changes and the user does
            // not answer Yes. With no changes it returns false without asking.
            if (updateItemCount > 0
                && MessageBox.Show(owner,
                    $"変更を加えたデータが{updateItemCount}件あります。" + Environment.NewLine + "破棄しますか？",
                    "通知", MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// メモリ上のデータを削除
        /// </summary>
        public void ClearData()
        {
            // Empties every category list but keeps the keys, the trash list and the categories.
            foreach (var key in BasicUnitPriceItemDic.Keys)
            {
                BasicUnitPriceItemDic[key].Clear();
            }
        }

        /// <summary>
        /// メモリ上の建設物一式単価リストを初期値としてリセットする。
        /// </summary>
        public void ResetBasicUnitPriceListAsInitialValue()
        {
            // After a save, memory is made to match the database. Trashed items are dropped, and
            // the remaining items take their current values as their initial values.
            TrashBasicUnitPriceItemList.Clear();
            foreach (var key in BasicUnitPriceItemDic.Keys)
            {
                // Unmarked items are copied out with ToList before the source list is cleared, and
                // their initial values are reset.
                var updateItems = BasicUnitPriceItemDic[key].Where(x => !x.IsDeleteTarget).ToList();
                foreach (var item in updateItems)
                {
                    item.ResetPropertyAsInitialValue();
                }
                BasicUnitPriceItemDic[key].Clear();
                BasicUnitPriceItemDic[key].AddRange(updateItems);
            }
            // 「ゴミ箱」カテゴリの取得
            var trashCategory = RpCategories.Value.FirstOrDefault(x => x.IsSystemCategory && x.CategoryName == TrashCategoryName);
            // The trash category's badge goes to zero to match the emptied list.
            trashCategory.RpItemCount.Value = 0;

            UpdateEnableOKButton();
            UpdateEnableEditTabControl(RpSelectedBasicUnitPrice.Value);
            // Runs last so the list reflects the dropped items and the reset statuses.
            ApplySearchAndFilter();
        }

        /// <summary>
        /// 新規に読み込んだ項目の数を取得
        /// </summary>
        /// <returns>新規に読み込んだ項目の数</returns>
        private int GetNewLoadItemCount()
        {
            // Counts imported, unsaved items across all lists, including those marked for
            // deletion.
            int count = 0;
            foreach (var key in BasicUnitPriceItemDic.Keys)
            {
                count += BasicUnitPriceItemDic[key].Count(x => x.IsNewLoad);
            }
            return count;
        }

        /// <summary>
        /// 指定したステータスの件数取得
        /// </summary>
        /// <param name="type">ステータスのType</param>
        /// <returns>指定したステータスの件数</returns>
        private int GetStatusItemCount(OriginalBasicUnitPriceEditStatusType type)
        {
            // Counts unmarked items with the given status. For Edited it also adds the trash size;
            // for example, 3 edited items plus one item edited then deleted, with 2 in the trash,
            // give 3 + 2 = 5.
            int count = 0;
            foreach (var key in BasicUnitPriceItemDic.Keys)
            {
                count += BasicUnitPriceItemDic[key].Count(x => !x.IsDeleteTarget && x.RpStatusType.Value == type);
            }

            // 削除:削除解除を考えて、削除時のみ加算する
            if (type == OriginalBasicUnitPriceEditStatusType.Edited)
            {
                // A marked item is excluded above and counted here once, through the trash list.
                count += TrashBasicUnitPriceItemList.Count;
            }
            return count;
        }

        /// <summary>
        /// ステータスが編集済か削除済かの件数取得
        /// </summary>
        /// <returns>ステータスが編集済か削除済かの件数</returns>
        private int GetAllStatusChangeItemCount()
        {
            // Counts unmarked items whose status is not Normal, so both edited and error items
            // count.
            int count = 0;
            foreach (var key in BasicUnitPriceItemDic.Keys)
            {
                count += BasicUnitPriceItemDic[key].Count(x => !x.IsDeleteTarget && x.RpStatusType.Value != OriginalBasicUnitPriceEditStatusType.Normal);
            }

            // ステータスで変更済、削除済をチェック
            count += TrashBasicUnitPriceItemList.Count;
            return count;
        }

        /// <summary>
        /// 一式単価テーブル更新
        /// </summary>
        private bool TryDatabaseBulkUpdate()
        {
            // 新規追加
            var bulkInsert = new List<OriginalBasicUnitPriceDBEntity>();
            // 編集 true:カテゴリー変更あり
            var bulkUpdate = new List<(OriginalBasicUnitPriceDBEntity data, bool isCategoryUpdate)>();
            // 削除
            var deleteGroup = new List<string>();
            // The busy flags are set inside the try block, so the finally block always clears
            // them.
            try
            {
                RpIsBusy.Value = true;
                RpIsEnableDeleteData.Value = false;
                RpIsEnableOK.Value = false;

                // 削除データ追加
                deleteGroup.AddRange(TrashBasicUnitPriceItemList.Select(x => x.BasicUnitPriceCode));

                foreach (var key in BasicUnitPriceItemDic.Keys)
                {
                    // Only unmarked items with Edited status are written, and items in Normal
                    // status are skipped.
                    var categoryUpdateTargetList = BasicUnitPriceItemDic[key]
                        .Where(x => !x.IsDeleteTarget && x.RpStatusType.Value == OriginalBasicUnitPriceEditStatusType.Edited);

                    foreach (var data in categoryUpdateTargetList)
                    {
                        // エンティティ生成
                        var entity = new OriginalBasicUnitPriceDBEntity();
                        // Each row is stamped with today's date and a rounded unit price, and
                        // keeps the item's display order.
                        entity.SetOriginalBasicUnitPriceDBEntityProperties(
                            data.BasicUnitPriceCode,
                            data.RpBasicUnitPriceDisplayCode.Value,
                            data.RpBasicUnitPriceName.Value,
                            data.RpBasicUnitPriceStandardName.Value,
                            data.RpUnit.Value,
                            Privizo.Common.Utility.Utility.ConvertToRoundDecimal(data.RpUnitPrice.Value),
                            data.RpAggregateCategoryCode.Value.CategoryCode,
                            data.IsNotSiteClosingCorrectionTarget,
                            DateTime.Today,
                            data.RpRemarks.Value,
                            data.DisplayOrder
                        );
                        // 新規読込からの登録の場合は追加
                        if (data.IsNewLoad)
                        {
                            // An imported item is inserted, while an existing item is updated with
                            // the result of IsChangeAggregateCategory.
                            bulkInsert.Add(entity);
                        }
                        else
                        {
                            // 更新：カテゴリの変更判定が必要
                            bulkUpdate.Add((entity, data.IsChangeAggregateCategory()));
                        }
                    }
                }

                try
                {
                    // The inner catch shows the database error and throws again, so the outer
                    // catch logs the failure and returns false. After a successful write, the
                    // shared price data is rebuilt.
                    OriginalBasicUnitPriceDBManager.BulkUpdate(bulkInsert, bulkUpdate, deleteGroup);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(App.PrivizoMainWindow, ErrorMessageResource.DB0006);
                    throw new Exception(ex.Message, ex);
                }
                // 一式単価リストを更新
                Privizo.Core.CoreContext.Construction.BasicUnitPriceAccessor.RecreateOriginalBasicUnitPriceData();
            }
            catch (Exception e)
            {
                // The exception is logged to the console, and false is returned to Apply.
                Console.WriteLine(string.Format("データベースの更新に失敗しました。{0}{1}",
                    Environment.NewLine, e));
                return false;
            }
            finally
            {
                // Busy is cleared before the editing and OK states are recomputed from the
                // statuses.
                RpIsBusy.Value = false;
                UpdateEnableEditTabControl(RpSelectedBasicUnitPrice.Value);
                UpdateEnableOKButton();
            }
            // Reached only when the database write and the rebuild both finished.
            return true;
        }
        #endregion OKボタン・取消ボタン
    }
}
