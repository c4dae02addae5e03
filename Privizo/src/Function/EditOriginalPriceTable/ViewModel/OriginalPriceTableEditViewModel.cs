/*
 * Drives the screen that edits price items, held per element category in an in-memory dictionary
 * plus one shared trash list. LoadDBData fills the dictionary from the database, and
 * LoadFilterUnits then derives the unit choices from it. Every view refresh runs in two stages:
 * the search result goes into SearchedDisplayPriceTables, then the filter result goes into
 * RpDisplayPriceTables. Edits to the selected row raise property-changed events that recompute the
 * row's status, its category's error flag and whether OK is enabled. Deleting only flags a row and
 * moves it to the trash list; Apply writes edited rows and deletes trashed rows in one bulk call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using Reactive.Bindings;

using Prism.Commands;
using Prism.Mvvm;
using Privizo.Function.EditOriginalPriceTable.Model;

using Privizo.Common.Format;
using Privizo.Function.Common.ViewModel;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.Types;
using Privizo.Core;
using Privizo.Model.OriginalPriceTables;
using Privizo.Properties;

namespace Privizo.Function.EditOriginalPriceTable.ViewModel
{
    /// <summary>
    /// LoadDBData creates no dictionary entry for system element types, so the trash category is
    /// served from TrashPriceTableItemList rather than from PriceTableItemDic.
    /// </summary>
    class OriginalPriceTableEditViewModel : BindableBase
    {
        // 削除ボタン名
        private const string DeleteButtonName = "削除";
        // 削除解除ボタン名
        private const string UndeleteButtonName = "削除解除";
        // ゴミ箱カテゴリー名
        private const string TrashCategoryName = "ゴミ箱";


        // IsFilterMode
        public ReactivePropertySlim<bool> RpIsFilterMode { get; }

        // 絞込設定クラス
        public ReactivePropertySlim<FilterSelectViewModel> RpFilterSetting { get; }
 
        // IsFilterOnlyEdited チェックありのものを表示するかどうか
        public ReactivePropertySlim<bool> RpIsFilterOnlyEdited { get; }

        // IsFilterOnlyError チェックありのものを表示するかどうか
        public ReactivePropertySlim<bool> RpIsFilterOnlyError { get; }

        // 選択された要素のitemが０件だった場合はtrue
        public ReactivePropertySlim<bool> RpIsListEmpty { get; }


        // 検索実行
        public ReactiveCommand RcSearch { get; }
        // 検索ワードクリア
        public ReactiveCommand RcClearSearchWord { get; }
        // 検索ワード
        public ReactivePropertySlim<string> RpSearchWord { get; }


        // 金額表コンボボックスの選択肢
        public ReactivePropertySlim<IEnumerable<PriceTableTypeViewModel>> RpPriceTableTypeComboBoxItems { get; }


        // 要素種別
        public ReactivePropertySlim<IEnumerable<OriginalPriceTableElementTypeViewModel>> RpElementTypes { get; }

        // 選択された要素種別
        public ReactivePropertySlim<OriginalPriceTableElementTypeViewModel> RpSelectedElementType { get; }


        // 要素データ : key => 元請データ要素ID, value => 要素ごとのデータ
        public Dictionary<PriceTableElementType, List<OriginalPriceTableDataViewModel>> PriceTableItemDic { get; }

        // ゴミ箱のアイテムリスト
        public List<OriginalPriceTableDataViewModel> TrashPriceTableItemList { get; }


        // 要素が選択されて検索もおこなわれた後のリスト
        public IEnumerable<OriginalPriceTableDataViewModel> SearchedDisplayPriceTables { get; set; }

        // 資材要素で複合項目も含めた表示項目データ（フィルター考慮前のもの）
        public ReactivePropertySlim<IEnumerable<OriginalPriceTableDataViewModel>> RpDisplayPriceTables { get; set; }

        // 選択中の元請データ要素
        public ReactivePropertySlim<OriginalPriceTableDataViewModel> RpSelectedPriceTable { get; set; }

        // 編集中のViewModel
        private OriginalPriceTableDataViewModel EditTargetPriceTable { get; set; }


        // 表示数
        public ReactivePropertySlim<int> RpPriceTableCount { get; set; }


        // 削除解除ボタン名
        public ReactivePropertySlim<string> RpDeleteButtonName { get; } = new ReactivePropertySlim<string>(DeleteButtonName);

        // 編集設定ができるかどうか
        public ReactivePropertySlim<bool> RpIsEnableEdit { get; } = new ReactivePropertySlim<bool>(false);

        //データ行削除/削除解除の切り替え
        public ReactivePropertySlim<bool> RpIsEnableDeleteData { get; } = new ReactivePropertySlim<bool>(false);

        // 行削除/削除解除
        public ReactiveCommand RcDeleteData { get; }

        //データ行元に戻すができるかどうか(選択中の行に対して編集を加えていたら、元に戻せる）
        public ReactivePropertySlim<bool> RpIsEnableUndoData { get; } = new ReactivePropertySlim<bool>(false);

        // 元に戻す
        public ReactiveCommand RcUndoData { get; }

        // フィルターボタン押したときの動作
        public ReactiveCommand RcFilterButtonCommand { get; }

        // フィルター初期化
        public ReactiveCommand RcFilterInitCommand { get; }

        // インデックス画面に戻るボタン
        public ReactiveCommand RcBackToIndexCommand { get; }

        //情報登録ができるかどうか(真なら「OK」ボタンが押せる）
        public ReactivePropertySlim<bool> RpIsEnableOK { get; } = new ReactivePropertySlim<bool>(false);

        //trueの場合、DBへのデータ更新を行っている     
        public ReactivePropertySlim<bool> RpIsBusy { get; } = new ReactivePropertySlim<bool>(false);



        /// <summary>
        /// DBからデータの読み込みを行う。
        /// </summary>
        /// <summary>
        /// Wires the commands and the selections; the data is read by LoadDBData.
        /// </summary>
        public OriginalPriceTableEditViewModel()
        {
            this.RpIsFilterMode = new ReactivePropertySlim<bool>(false);
            this.RpFilterSetting = new ReactivePropertySlim<FilterSelectViewModel>(new FilterSelectViewModel());
            this.RpIsFilterOnlyEdited = new ReactivePropertySlim<bool>(false);
            this.RpIsFilterOnlyError = new ReactivePropertySlim<bool>(false);
            this.RpIsListEmpty = new ReactivePropertySlim<bool>(true);
            this.RpSearchWord = new ReactivePropertySlim<string>(string.Empty);
            this.RpPriceTableTypeComboBoxItems = new ReactivePropertySlim<IEnumerable<PriceTableTypeViewModel>>();
            this.RpElementTypes = new ReactivePropertySlim<IEnumerable<OriginalPriceTableElementTypeViewModel>>();
            this.RpSelectedElementType = new ReactivePropertySlim<OriginalPriceTableElementTypeViewModel>();
            this.PriceTableItemDic = new Dictionary<PriceTableElementType, List<OriginalPriceTableDataViewModel>>();
            this.TrashPriceTableItemList = new List<OriginalPriceTableDataViewModel>();
            this.SearchedDisplayPriceTables = new OriginalPriceTableDataViewModel[0];
            this.RpDisplayPriceTables = new ReactivePropertySlim<IEnumerable<OriginalPriceTableDataViewModel>>(new OriginalPriceTableDataViewModel[0]);
            this.RpSelectedPriceTable = new ReactivePropertySlim<OriginalPriceTableDataViewModel>();
            this.RpPriceTableCount = new ReactivePropertySlim<int>(0);

            this.RcSearch = new ReactiveCommand().WithSubscribe(this.ApplySearchAndFilter);
            this.RcClearSearchWord = new ReactiveCommand().WithSubscribe(this.ClearSearchWord);
            this.RcDeleteData = new ReactiveCommand().WithSubscribe(this.DeleteData);
            this.RcUndoData = new ReactiveCommand().WithSubscribe(this.UndoData);
            this.RcFilterButtonCommand = new ReactiveCommand().WithSubscribe(() =>
            {
                if (this.RpIsFilterMode.Value)
                {
                    this.CloseFilter();
                }
                else
                {
                    this.OpenFilter();
                }
            });
            this.RcFilterInitCommand = new ReactiveCommand().WithSubscribe(this.InitFilterSetting);
            this.RcBackToIndexCommand = new ReactiveCommand();

            this.RpSelectedElementType.PropertyChanged += (sender, e) => this.ChangeSelectedElementType(this.RpSelectedElementType.Value);
            this.RpSelectedPriceTable.PropertyChanged += (sender, e) =>
            {
                this.ChangeSelectedPriceTable(this.RpSelectedPriceTable.Value);
                this.UpdateEnableEditTabControl(this.RpSelectedPriceTable.Value);
            };
        }

        internal void LoadDBData()
        {
            using (OriginalPriceTableDbContext db = new OriginalPriceTableDbContext())
            {
                // Reads every row in one query and splits the rows per category in memory, rather
                // than querying once per category.
                OriginalPriceTableDBEntity[] allUnitPriceList = db.OriginalPriceTables.ToArray();

                var typeList = this.RpPriceTableTypeComboBoxItems.Value;

                // System categories such as the trash get no entry here, which is why
                // ApplySearchAndFilter handles them in a separate branch.
                foreach (var elementType in this.RpElementTypes.Value.Where(x => !x.IsSystemElementType))
                {
                    // Each row is wrapped with the combo-box price table type whose numeric value
                    // matches its stored type; a row whose type matches none of them gets a null
                    // type.
                    var elementUnitPriceList = allUnitPriceList.Where(x => x.ElementType == (int)elementType.ElementType)
                                                                .Select(x => new OriginalPriceTableDataViewModel(x, typeList.FirstOrDefault(y => x.PriceTableType == (int)y.PriceTableType)))
                                                                .ToList();

                    // Dictionary.Add throws if the category key already exists, so the load must
                    // run only once; ClearData empties the lists but keeps the keys.
                    this.PriceTableItemDic.Add(elementType.ElementType, elementUnitPriceList);
                }

                // Builds the first view from the current category selection and search word.
                this.ApplySearchAndFilter();
            }
        }


        /// <summary>
        /// 単位をDBから読み込む。
        /// </summary>
        internal void LoadFilterUnits()
        {
            List<string> unitStringArray = new List<string>();
            List<OriginalPriceTableDataViewModel> allUnitPriceList = new List<OriginalPriceTableDataViewModel>();

            // Rows flagged for deletion stay in their category lists, so their units are offered
            // as well.
            foreach(var item in this.PriceTableItemDic.Keys)
            {
                allUnitPriceList.AddRange(this.PriceTableItemDic[item]);
            }

            foreach (string unitString in allUnitPriceList.Select(x => x.RpUnit.Value).Distinct())
            {
                // Distinct has already removed repeats, so this test mainly drops blank units; for
                // units "m", "", "m", "kg" the sorted result is "kg", "m".
                if (!unitStringArray.Contains(unitString)
                    && !string.IsNullOrWhiteSpace(unitString))
                {
                    unitStringArray.Add(unitString);
                }
            }
            unitStringArray.Sort();
            // Depends on LoadDBData having run first; with an empty dictionary the unit list is
            // empty.
            this.RpFilterSetting.Value.SetUnitNameList(unitStringArray.ToArray());
        }

        /// <summary>
        /// フィルターモード切り替え
        /// </summary>
        private void SwitchFilterMode()
        {
            // Opening and closing both toggle the mode, and the filter is applied only when the
            // panel closes, so settings changed while it is open take effect at that point.
            this.RpIsFilterMode.Value = !this.RpIsFilterMode.Value;

            if (this.RpIsFilterMode.Value) return;

            this.ApplyPriceTableFilter();
        }

        /// <summary>
        /// フィルター情報に一致する金額表のアイテムを返す。
        /// </summary>
        /// <param name="basicUnitPrices">対象の金額表アイテム</param>
        /// <returns></returns>
        private IEnumerable<OriginalPriceTableDataViewModel> GetFilterPriceTable(IEnumerable<OriginalPriceTableDataViewModel> basicUnitPrices)
        {
            // Empty input is returned untouched; every other path returns a materialized array, so
            // the filter lambdas run once rather than on each enumeration of RpDisplayPriceTables.
            if (!basicUnitPrices.Any()) return basicUnitPrices;

            var elementType = this.RpSelectedElementType.Value;
            // With a system category (the trash) selected, only rows flagged for deletion are
            // kept; with any other category or none, only unflagged rows are kept.
            bool isShowDeleteItem = elementType?.IsSystemElementType ?? false;


            IEnumerable<OriginalPriceTableDataViewModel> result = basicUnitPrices.Where(x => x.IsDeleteTarget == isShowDeleteItem);


            if (this.RpIsFilterOnlyEdited.Value || this.RpIsFilterOnlyError.Value)
            {
                // When both checkboxes are set, the edited filter wins and rows in Error are
                // hidden.
                var targetType = this.RpIsFilterOnlyEdited.Value ? OriginalPriceTableEditStatusType.Edited : OriginalPriceTableEditStatusType.Error;

                result = result.Where(x => x.RpStatusType.Value == targetType);
            }

            if (this.RpFilterSetting.Value.IsFliterUnit.Value)
            {
                // The unit check is delegated to the filter view model, using the unit list built
                // by LoadFilterUnits.
                result = result.Where(x => this.RpFilterSetting.Value.IsCheckShowUnit(x.RpUnit.Value));
            }

            if (this.RpFilterSetting.Value.IsFliterDate.Value)
            {
                // The date check is made against each row's update date.
                result = result.Where(x => this.RpFilterSetting.Value.IsCheckShowDate(x.RpUpdateDate.Value));
            }

            return result.ToArray();
        }

        /// <summary>
        /// 検索ワードをクリアして、検索を実行する
        /// </summary>
        private void ClearSearchWord()
        {
            this.RpSearchWord.Value = string.Empty;
            // Re-runs the search so that the list shows all rows of the category again, still
            // filtered.
            this.ApplySearchAndFilter();
        }

        /// <summary>
        /// 検索、絞込みを行う
        /// </summary>
        public void ApplySearchAndFilter()
        {
            // A null selection is looked up under None.
            var elementType = this.RpSelectedElementType.Value?.ElementType ?? PriceTableElementType.None;

            if (this.PriceTableItemDic.ContainsKey(elementType))
            {
                // A null word is treated as empty, and surrounding spaces are removed so that " "
                // alone counts as no search.
                string searchWord = RpSearchWord.Value?.Trim() ?? string.Empty;

                if (!string.IsNullOrEmpty(searchWord))
                {
                    // Splits on both ASCII and full-width spaces and pairs each word with its
                    // Privizo-formatted form. For "ab cd", a row must match both "ab" and "cd", so
                    // the words combine with AND.
                    var searchWords = searchWord.Split(' ', '　').Select(x => (x, PrivizoFormating.ReplacePrivizoFormatString(x)));

                    // The result is materialized so later filtering sees a fixed snapshot of the
                    // category list.
                    this.SearchedDisplayPriceTables = this.PriceTableItemDic[elementType].Where(x => searchWords.All(search => this.IsSearchTarget(x, search.Item1, search.Item2))).ToArray();
                }
                else
                {
                    this.SearchedDisplayPriceTables = this.PriceTableItemDic[elementType].ToArray();
                }
            }
            else if (this.RpSelectedElementType.Value?.IsSystemElementType ?? false)
            {
                // Only the trash category is served here; any other system category leaves the
                // previous search result in place.
                if (this.RpSelectedElementType.Value.ElementTypeName == TrashCategoryName)
                {
                    this.SearchedDisplayPriceTables = this.TrashPriceTableItemList.ToArray();
                }
            }
            else
            {
                // A category with no rows loaded yields an empty list, so the filter and count
                // still run normally.
                this.SearchedDisplayPriceTables = Enumerable.Empty<OriginalPriceTableDataViewModel>();
            }

            // Filtering always follows the search, so both stages stay consistent.
            this.ApplyPriceTableFilter();
        }


        /// <summary>
        /// 指定したViewModelが検索ワードに一致するかどうかを判定する。
        /// </summary>
        /// <param name="vm">判定を行うViewModel</param>
        /// <param name="searchWord">検索ワード</param>
        /// <param name="privizoFormatWord">sculd書式の検索ワード</param>
        /// <returns>一致したらtrue、一致しなかったらfalseを返す。</returns>
        private bool IsSearchTarget(OriginalPriceTableDataViewModel vm, string searchWord, string privizoFormatWord)
        {
            // Code, name and standard name are compared with the formatted word, the name after
            // LineReplaceByCase; remarks and unit are compared with the raw word. A match in any
            // one field is enough.
            return Privizo.Common.Utility.Utility.IsContainsIgnoreCaseWidthKana(vm.RpPriceTableDisplayCode.Value, privizoFormatWord)
                   || Privizo.Common.Utility.Utility.IsContainsIgnoreCaseWidthKana(PrivizoFormating.LineReplaceByCase(vm.RpPriceTableName.Value), privizoFormatWord)
                   || Privizo.Common.Utility.Utility.IsContainsIgnoreCaseWidthKana(vm.RpPriceTableStandardName.Value, privizoFormatWord)
                   || Privizo.Common.Utility.Utility.IsContainsIgnoreCaseWidthKana(vm.RpRemarks.Value, searchWord)
                   || Privizo.Common.Utility.Utility.IsContainsIgnoreCaseWidthKana(vm.RpUnit.Value, searchWord);
        }

        /// <summary>
        /// 絞込みを行う。
        /// </summary>
        public void ApplyPriceTableFilter()
        {
            this.RpDisplayPriceTables.Value = this.GetFilterPriceTable(this.SearchedDisplayPriceTables);  //金額表選択＋資材要素名で複合項目も含めた表示項目データ（フィルター考慮後）

            // The count reflects rows after both search and filter.
            this.RpPriceTableCount.Value = RpDisplayPriceTables.Value.Count();

            // The flag stays false while no category is selected, so it is raised only for a
            // selected category that shows no rows.
            this.RpIsListEmpty.Value = this.RpPriceTableCount.Value == 0 && this.RpSelectedElementType.Value != null;
        }



        /// <summary>
        /// 選択中の資材種別を切り替える。
        /// </summary>
        /// <param name="newElementType"></param>
        private void ChangeSelectedElementType(OriginalPriceTableElementTypeViewModel newElementType)
        {
            // The trash view shows only flagged rows, so the same button there reads as undelete.
            this.RpDeleteButtonName.Value = newElementType?.IsSystemElementType == true ? UndeleteButtonName : DeleteButtonName;

            this.ApplySearchAndFilter();
        }

        /// <summary>
        /// 選択中の金額表アイテムViewModel更新処理
        /// </summary>
        /// <param name="newdata"></param>
        private void ChangeSelectedPriceTable(OriginalPriceTableDataViewModel newdata)
        {
            // Handlers are moved only when the selection changes to a different row; reselecting
            // the same row keeps the existing subscriptions and never subscribes twice.
            if (this.EditTargetPriceTable != null && this.EditTargetPriceTable != newdata)
            {
                this.EditTargetPriceTable.RpPriceTableDisplayCode.PropertyChanged -= SelectedPriceTableValue_PropertyChanged;
                this.EditTargetPriceTable.RpPriceTableName.PropertyChanged -= SelectedPriceTableValue_PropertyChanged;
                this.EditTargetPriceTable.RpPriceTableStandardName.PropertyChanged -= SelectedPriceTableValue_PropertyChanged;
                this.EditTargetPriceTable.RpUnit.PropertyChanged -= SelectedPriceTableValue_PropertyChanged;
                this.EditTargetPriceTable.RpQuantitySurvey.PropertyChanged -= SelectedPriceTableValue_PropertyChanged;
                this.EditTargetPriceTable.RpPriceTableType.PropertyChanged -= SelectedPriceTableValue_PropertyChanged;
                this.EditTargetPriceTable.RpRemarks.PropertyChanged -= SelectedPriceTableValue_PropertyChanged;

                this.EditTargetPriceTable = null;
            }


            // Runs after the old row was released, or when nothing was tracked. The same seven
            // properties must be listed here and above so that each subscribe has a matching
            // unsubscribe.
            if (this.EditTargetPriceTable == null
                && newdata != null)
            {
                this.EditTargetPriceTable = newdata;

                newdata.RpPriceTableDisplayCode.PropertyChanged += SelectedPriceTableValue_PropertyChanged;
                newdata.RpPriceTableName.PropertyChanged += SelectedPriceTableValue_PropertyChanged;
                newdata.RpPriceTableStandardName.PropertyChanged += SelectedPriceTableValue_PropertyChanged;
                newdata.RpUnit.PropertyChanged += SelectedPriceTableValue_PropertyChanged;
                newdata.RpQuantitySurvey.PropertyChanged += SelectedPriceTableValue_PropertyChanged;
                newdata.RpPriceTableType.PropertyChanged += SelectedPriceTableValue_PropertyChanged;
                newdata.RpRemarks.PropertyChanged += SelectedPriceTableValue_PropertyChanged;
            }
        }

        /// <summary>
        /// 対象金額表アイテムViewModelのプロパティ値が変更した際のイベントハンドラー
        /// </summary>
        private void SelectedPriceTableValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Whichever property raised the event, the row being tracked is re-evaluated as a
            // whole.
            this.ChangePriceTableValue(this.EditTargetPriceTable);
        }


        /// <summary>
        /// 編集中の資材データ種別が変更した際の、編集に関わるボタンの状態を更新する。
        /// </summary>
        /// <param name="newSelect"></param>
        private void UpdateEnableEditTabControl(OriginalPriceTableDataViewModel newSelect)
        {
            // While a save is running, every editing button is disabled.
            bool isEnable = !this.RpIsBusy.Value && newSelect != null;

            var elementType = this.RpSelectedElementType.Value;

            // Editing is allowed only in a non-system category; a null category also gives false,
            // because null == false is false.
            this.RpIsEnableEdit.Value = isEnable && elementType?.IsSystemElementType == false;
            // Delete stays allowed in the trash, where the same command restores the row.
            this.RpIsEnableDeleteData.Value = isEnable;
            // Undo needs editing to be allowed and the row to report that it was edited.
            this.RpIsEnableUndoData.Value = this.RpIsEnableEdit.Value && newSelect.IsCheckEdited();
        }


        /// <summary>
        /// 削除/削除解消
        /// </summary>
        private void DeleteData()
        {
            OriginalPriceTableDataViewModel deleteData = this.RpSelectedPriceTable.Value;

            // Membership is checked so the trash list mirrors the flag without duplicates.
            bool containsInTrashList = this.TrashPriceTableItemList.Contains(deleteData);

            if (deleteData.IsDeleteTarget == false && !containsInTrashList)
            {
                this.TrashPriceTableItemList.Add(deleteData);
            }
            else if (deleteData.IsDeleteTarget == true && containsInTrashList)
            {
                this.TrashPriceTableItemList.Remove(deleteData);
            }

            // The trash category's count badge follows the trash list size.
            this.RpElementTypes.Value.FirstOrDefault(x => x.IsSystemElementType) .RpItemCount.Value = this.TrashPriceTableItemList.Count;

            // The flag is flipped only after the list update above, because that update reads the
            // flag's old value.
            deleteData.IsDeleteTarget = !deleteData.IsDeleteTarget;

            // Forces the category update because deleted rows are ignored by the category error
            // check. Deleting a row in Error can clear its category's error even when the row's
            // own status does not change.
            this.UpdatePriceTablStatus(deleteData, true);

            this.UpdateEnableEditTabControl(deleteData);

            // Re-filtering moves the row out of the current view, since a view shows only rows
            // whose deleted flag matches the category kind.
            this.ApplyPriceTableFilter();
        }

        /// <summary>
        /// 行の編集を戻す
        /// </summary>
        private void UndoData()
        {
            OriginalPriceTableDataViewModel selectedData = this.RpSelectedPriceTable.Value;

            if (selectedData != null)
            {
                var beforeStatus = selectedData.RpStatusType.Value;
                // The status is read before the reset so that the code below can tell whether the
                // reset changed it.
                selectedData.ResetToInitialValue();

                // The category error flag and the OK button are recomputed after every undo,
                // whether or not the status changed.
                this.UpdateElementTypeStatus(selectedData.ElementType);

                this.UpdateEnableOKButton();

                this.UpdateEnableEditTabControl(selectedData);

                // Re-filtering is needed only when the status changed while an edited or error
                // filter is active, since only then can the row move in or out of view.
                if (beforeStatus != selectedData.RpStatusType.Value)
                {
                    if (this.RpIsFilterOnlyEdited.Value || this.RpIsFilterOnlyError.Value)
                    {
                        this.ApplyPriceTableFilter();
                    }
                }
            }
        }

        /// <summary>
        /// 指定した金額表アイテムの編集状態を更新する。
        /// </summary>
        /// <param name="originalPriceTable">金額表アイテム</param>
        public void ChangePriceTableValue(OriginalPriceTableDataViewModel originalPriceTable)
        {
            if (originalPriceTable == null) throw new ArgumentNullException();

            // Re-filters only when the row's status changed and a status checkbox is set;
            // otherwise the row could stay in a view it no longer belongs to.
            if (this.UpdatePriceTablStatus(originalPriceTable))
            {
                if (this.RpIsFilterOnlyEdited.Value || this.RpIsFilterOnlyError.Value)
                {
                    this.ApplyPriceTableFilter();
                }
            }

            // The buttons are refreshed even without a status change, so undo availability follows
            // every edit.
            this.UpdateEnableEditTabControl(originalPriceTable);
        }

        /// <summary>
        /// 指定した金額表アイテムの編集状態を更新する。
        /// </summary>
        /// <param name="originalPriceTable">金額表アイテム</param>
        /// <param name="isForceCategoryUpdate">要素カテゴリーの編集状態を強制的に更新するならばtrue、不要ならばflase。省略時はfalse。</param>
        /// <returns>編集状態に変更があったらtrue、なければfalse。</returns>
        private bool UpdatePriceTablStatus(OriginalPriceTableDataViewModel originalPriceTable, bool isForceCategoryUpdate = false)
        {
            if (originalPriceTable == null) throw new ArgumentNullException();

            var beforeStatus = originalPriceTable.RpStatusType.Value;
            // UpdateCurrentStatus recomputes RpStatusType; comparing it with the earlier value
            // tells whether anything shown per status must change.
            originalPriceTable.UpdateCurrentStatus();
            bool isChangeStatusType = !(beforeStatus == originalPriceTable.RpStatusType.Value);
            
            // Recomputing the category and OK state is skipped unless the status changed or the
            // caller forces it, as DeleteData does.
            if(isChangeStatusType || isForceCategoryUpdate )
            {
                this.UpdateElementTypeStatus(originalPriceTable.ElementType);

                this.UpdateEnableOKButton();
            }

            // Reports only the row's own status change, not whether its category changed.
            return isChangeStatusType;
        }

        /// <summary>
        /// 指定した金額表アイテムが所属する要素カテゴリーの編集状態を更新する。
        /// </summary>
        /// <param name="elementType">要素カテゴリー</param>
        private void UpdateElementTypeStatus(PriceTableElementType elementType)
        {
            // Throws for a category with no dictionary entry, such as a system category.
            if (!this.PriceTableItemDic.ContainsKey(elementType)) throw new ArgumentException();

            // A category is in Error when any non-deleted row is in Error. For example, if the
            // only Error row is flagged for deletion, the category becomes None.
            bool hasError = this.PriceTableItemDic[elementType].Any(x => x.RpStatusType.Value == OriginalPriceTableEditStatusType.Error && !x.IsDeleteTarget);

            this.RpElementTypes.Value.FirstOrDefault(x => x.ElementType == elementType).RpStatusType.Value = hasError ? OriginalPriceTableEditStatusType.Error : OriginalPriceTableEditStatusType.None;
        }

        /// <summary>
        /// 「OK」ボタンの状態を更新する。
        /// </summary>
        private void UpdateEnableOKButton()
        {
            // The Edited count includes trashed rows, so deleting rows alone is enough to enable
            // OK.
            int cnt = this.GetStatusItemCount(OriginalPriceTableEditStatusType.Edited);

            // For example, two edited rows and one trashed row with no category in Error enable
            // OK; any category in Error disables it.
            this.RpIsEnableOK.Value = cnt > 0 && !this.RpElementTypes.Value.Any(x => x.RpStatusType.Value == OriginalPriceTableEditStatusType.Error);
        }

        /// <summary>
        /// DBへの適用処理を行う。
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <returns>DBへのデータ更新に成功したら「true」、失敗したら「false」</returns>
        public bool Apply(Window owner)
        {
            // The count is taken before the update, so the message reports the rows written plus
            // the rows deleted.
            int updateCount = this.GetStatusItemCount(OriginalPriceTableEditStatusType.Edited);

            if (updateCount > 0)
            {
                if (this.TryDatabaseBulkUpdate())
                {
                    MessageBox.Show(owner, $"データを{updateCount}件更新しました。", "通知", MessageBoxButton.OK, MessageBoxImage.Information);

                    return true;
                }
                else
                {
                    MessageBox.Show(owner, "データベースの更新に失敗しました。", "通知", MessageBoxButton.OK, MessageBoxImage.Error);

                    return false;
                }
            }

            // With nothing edited or trashed, false is returned without any message.
            return false;
        }

        /// <summary>
        /// ウィンドウを閉じる前に最終確認を行う。
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <returns>破棄しない場合はtrue、それ以外はfalse</returns>
        public bool IsConfirmCancel(Window owner)
        {
            // Counts rows in Error as well as trashed rows, so unsaved invalid edits also trigger
            // the prompt.
            int updateCount = this.GetAllStatusChangeItemCount();

            if (updateCount > 0)
            {
                // Returns true (keep the window open) unless the user answers Yes; with no
                // changes, false is returned without asking.
                if (MessageBox.Show(owner, $"変更を加えたデータが{updateCount}件あります。{Environment.NewLine}破棄しますか？", "通知", MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// データを完全に削除する。
        /// </summary>
        public void ClearData()
        {
            foreach (var key in this.PriceTableItemDic.Keys)
            {
                // Only the row lists are emptied; the category keys and the trash list are kept.
                this.PriceTableItemDic[key].Clear();
            }
        }

        /// <summary>
        /// 要素データ全ての編集状態を初期値に戻す。
        /// </summary>
        public void ResetPriceTableListAsInitialValue()
        {
            // After the trash list is emptied, the trash count is zero.
            this.TrashPriceTableItemList.Clear();

            foreach (var key in this.PriceTableItemDic.Keys)
            {
                // Rows flagged for deletion are dropped from their categories; for example, a
                // category with 5 rows of which 2 are flagged keeps 3.
                var list = this.PriceTableItemDic[key].Where(x => !x.IsDeleteTarget).ToList();
                foreach (var priceTable in list)
                {
                    priceTable.ResetPropertyAsInitialValue();
                }

                // The list is cleared and refilled in place, so the dictionary keeps the same list
                // instances.
                this.PriceTableItemDic[key].Clear();
                this.PriceTableItemDic[key].AddRange(list);
            }

            this.RpElementTypes.Value.FirstOrDefault(x => x.IsSystemElementType).RpItemCount.Value = this.TrashPriceTableItemList.Count;

            this.UpdateEnableOKButton();

            // The buttons are recomputed for the current selection, whose edited state may have
            // just been reset.
            this.UpdateEnableEditTabControl(this.RpSelectedPriceTable.Value);

            // Rebuilds the view, so dropped rows disappear from it.
            this.ApplySearchAndFilter();
        }

        /// <summary>
        /// 指定した編集状態のアイテムの数を取得する。
        /// </summary>
        /// <param name="type">編集状態</param>
        /// <returns>アイテムの数</returns>
        private int GetStatusItemCount(OriginalPriceTableEditStatusType type)
        {
            int cnt = 0;

            foreach (var key in this.PriceTableItemDic.Keys)
            {
                // Rows flagged for deletion are skipped here and counted through the trash list
                // below instead.
                cnt += this.PriceTableItemDic[key].Count(x => !x.IsDeleteTarget && x.RpStatusType.Value == type);
            }

            if (type == OriginalPriceTableEditStatusType.Edited)
            {
                // Trashed rows count as Edited; for example, 3 edited live rows plus 2 trashed
                // rows give 5.
                cnt += this.TrashPriceTableItemList.Count;
            }

            return cnt;
        }

        /// <summary>
        /// 変更が加えられているアイテムの数を取得する。
        /// </summary>
        /// <returns>アイテムの数</returns>
        private int GetAllStatusChangeItemCount()
        {
            int cnt = 0;

            foreach (var key in this.PriceTableItemDic.Keys)
            {
                // Any status other than None counts, so both Edited and Error rows are included.
                cnt += this.PriceTableItemDic[key].Count(x => !x.IsDeleteTarget && x.RpStatusType.Value != OriginalPriceTableEditStatusType.None);
            }

            cnt += this.TrashPriceTableItemList.Count;

            return cnt;
        }

        /// <summary>
        /// データベースの一括更新処理を行う
        /// </summary>
        /// <returns>成功したらtrue、失敗したらfalse。</returns>
        private bool TryDatabaseBulkUpdate()
        {
            List<OriginalPriceTableDBEntity> updateList = new List<OriginalPriceTableDBEntity>();
            List<string> trashList = new List<string>();

            try
            {
                // The busy flag is set first, so any UpdateEnableEditTabControl call during the
                // save disables editing.
                this.RpIsBusy.Value = true;

                this.RpIsEnableDeleteData.Value = false;

                this.RpIsEnableOK.Value = false;

                // Trashed rows are deleted by their price table code.
                trashList.AddRange(this.TrashPriceTableItemList.Select(x => x.PriceTableCode));

                foreach (var elementType in this.PriceTableItemDic.Keys)
                {
                    // Only non-deleted rows in Edited status are written.
                    foreach (var item in this.PriceTableItemDic[elementType].Where(x => !x.IsDeleteTarget && x.RpStatusType.Value == OriginalPriceTableEditStatusType.Edited))
                    {
                        // Builds new entities from the current values. UpdateDate becomes today
                        // for each written row, and the quantity is formatted with up to 14
                        // decimals and no trailing zeros, so 1.50 becomes "1.5" and 2 becomes "2".
                        var updateItem = new OriginalPriceTableDBEntity()
                        {
                            PriceTableCode = item.PriceTableCode,
                            PriceTableDisplayCode = item.RpPriceTableDisplayCode.Value,
                            PriceTableName = item.RpPriceTableName.Value,
                            PriceTableStandardName = item.RpPriceTableStandardName.Value,
                            PriceTableType = (short)item.RpPriceTableType.Value.PriceTableType,
                            ElementType = (short)item.ElementType,
                            Unit = item.RpUnit.Value,
                            QuantitySurveyFormula = item.RpQuantitySurvey.Value.ToString("0." + new string('#', 14)),
                            UpdateDate = System.DateTime.Today,
                            Remarks = item.RpRemarks.Value,
                            DisplayOrder = item.DisplayOrder
                        };

                        updateList.Add(updateItem);
                    }
                }

                try
                {
                    // Updates and deletions are handed over together in a single call.
                    OriginalPriceTableDBManager.UpdateAndDelete(updateList, trashList);
                }
                catch (Exception ex)
                {

                    // On a database failure this message is shown, and the new exception passes
                    // control to the outer catch, which returns false; Apply then shows its own
                    // failure message as well.
                    MessageBox.Show(App.PrivizoMainWindow, ErrorMessageResource.DB0006);
                    throw new Exception(ex.Message, ex);
                }
                // Reached only after a successful write.
                CoreContext.Construction.PriceTableAccessor.Recreate();
            }
            catch (Exception exc)
            {
                // The failure is written to the console only; the caller decides what to show.
                Console.WriteLine($"データベースの更新に失敗しました。{Environment.NewLine}{exc}");

                return false;
            }
            finally
            {
                // The finally block restores the busy flag and recomputes the buttons whether the
                // save succeeded or failed.
                this.RpIsBusy.Value = false;

                this.UpdateEnableEditTabControl(this.RpSelectedPriceTable.Value);

                this.UpdateEnableOKButton();
            }


            // Reached only when both the database call and Recreate finished without throwing.
            return true;
        }

        private void InitFilterSetting()
        {
            // Restores the default settings but does not re-apply the filter itself.
            this.RpFilterSetting.Value.SetDefultSetting();
        }

        private void OpenFilter()
        {
            // Opening only toggles the mode, so it relies on the mode being off beforehand.
            this.SwitchFilterMode();
        }

        private void CloseFilter()
        {
            // Closing uses the same toggle, which applies the filter when the mode turns off.
            this.SwitchFilterMode();
        }


    }
}
