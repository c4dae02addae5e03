/*
 * Drives the screen for picking the material behind one condition of a price table, and writes the
 * choice back into that condition's input value. When RpContent changes, the handler loads three
 * material lists (recommended, registered, user-added) into MaterialItemDic. ApplySearch then
 * publishes filtered copies of those lists to the per-tab properties, and InitEditArea restores
 * any earlier choice into the edit area. Loaded must run after that load, because the sub-code
 * suggestion reads the registered list. Selection, adding, deleting and the undo/redo
 * notifications all feed the same edit-area state, and RpIsEnableOkButton is recomputed from it.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Privizo.Common.Format;
using Privizo.Common.Utility;
using Privizo.Core;
using Privizo.Core.Entities.PDFSource;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Conditions;
using Privizo.Function.DaikaHyouSentaku.ViewModel.MaterialSelections;
using Privizo.Model.OriginalMaterial;
using Privizo.Types;
using Reactive.Bindings.ObjectExtensions;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources;
using Privizo.Function.DaikaHyouSentaku.View;
using Privizo.Model.Notifiers.Singletons;
using Privizo.SQLite.DBEntities;
using XMLParserLibrary.Interfaces;
using TabPageType = Privizo.Function.DaikaHyouSentaku.ViewModel.TabPageType;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel {
    /// <summary>
    /// Holds the tab state, the per-tab material lists, the single-item edit area and the commands
    /// bound by the view, and releases its handlers and reactive properties on Dispose.
    /// </summary>
    public class DaikaKisoTankaViewModel : BindableBase, IDisposable {
        /// <summary>
        /// The tab whose list is being shown; ApplySearch updates RpIsListEmpty only when it is
        /// filtering this tab.
        /// </summary>
        public ReactivePropertySlim<TabPageType> RpTabPageType { get; set; } = new ReactivePropertySlim<TabPageType>(TabPageType.Recommendation);

        /// <summary>
        /// Tab index bound to the view; RpTabPageIndex_SelectChanged casts it straight to
        /// TabPageType, so the enum values must match the tab order.
        /// </summary>
        public ReactivePropertySlim<int> RpTabPageIndex { get; set; } = new ReactivePropertySlim<int>((int)TabPageType.Recommendation);

        public ReactiveProperty<ScreenLayerManager> RpContent { get; } = new ReactiveProperty<ScreenLayerManager>();

        public ReactivePropertySlim<PriceTableConditionListItemViewModel> RpCurrentCondition { get; }
            = new ReactivePropertySlim<PriceTableConditionListItemViewModel>();

        public ReactivePropertySlim<ConditionManager> RpConditionManager { get; } = new ReactivePropertySlim<ConditionManager>();

        /// <summary>
        /// Unfiltered source lists keyed by tab; the Rp*Materials properties only ever hold
        /// filtered arrays taken from these lists.
        /// </summary>
        public Dictionary<TabPageType, List<PriceTableConditionMaterialSelectionListItemViewModel>> MaterialItemDic { get; }
            = new Dictionary<TabPageType, List<PriceTableConditionMaterialSelectionListItemViewModel>>();

        public ReactivePropertySlim<IEnumerable<PriceTableConditionMaterialSelectionListItemViewModel>> RpMaterials { get; }
            = new ReactivePropertySlim<IEnumerable<PriceTableConditionMaterialSelectionListItemViewModel>>();

        public ReactivePropertySlim<IEnumerable<PriceTableConditionMaterialSelectionListItemViewModel>> RpRegistrationMaterials { get; }
            = new ReactivePropertySlim<IEnumerable<PriceTableConditionMaterialSelectionListItemViewModel>>();

        public ReactivePropertySlim<IEnumerable<PriceTableConditionMaterialSelectionListItemViewModel>> RpOriginalMaterials { get; }
            = new ReactivePropertySlim<IEnumerable<PriceTableConditionMaterialSelectionListItemViewModel>>();

        public ReactivePropertySlim<PriceTableConditionMaterialSelectionListItemViewModel> RpSelectedMaterial { get; }
            = new ReactivePropertySlim<PriceTableConditionMaterialSelectionListItemViewModel>();

        public ReactivePropertySlim<PriceTableConditionMaterialSelectionListItemViewModel> RpSelectedRegistrationMaterial { get; }
            = new ReactivePropertySlim<PriceTableConditionMaterialSelectionListItemViewModel>();

        public ReactivePropertySlim<PriceTableConditionMaterialSelectionListItemViewModel> RpSelectedOriginalMaterial { get; }
            = new ReactivePropertySlim<PriceTableConditionMaterialSelectionListItemViewModel>();

        /// <summary>
        /// Holds the count of registered unit prices with an empty second item; it is rebuilt on
        /// each undo/redo refresh so that SetIsUnusedRegistrationBasicUnitPriceParam re-runs when
        /// that count changes.
        /// </summary>
        public ReactiveProperty<int> RpRegistrationBasicUnitPriceStackedIdListObserver { get; set; }

        public ReactivePropertySlim<string> RpKijyunNendo { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// Always set to a one-element array, either a copy of the chosen item or a placeholder, so
        /// code that calls First() on it does not throw once the screen has loaded.
        /// </summary>
        public ReactivePropertySlim<IEnumerable<PriceTableConditionMaterialSelectionListItemViewModel>> RpEditMaterials { get; }
            = new ReactivePropertySlim<IEnumerable<PriceTableConditionMaterialSelectionListItemViewModel>>();
 
        public ReactivePropertySlim<string> RpEditMaterialName { get; } = new ReactivePropertySlim<string>();

        public ReactivePropertySlim<string> RpEditMaterialStandardName { get; } = new ReactivePropertySlim<string>();

        public ReactivePropertySlim<string> RpEditMaterialQuantity { get; } = new ReactivePropertySlim<string>();

        public ReactivePropertySlim<string> RpEditMaterialUnit { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// A full ReactiveProperty rather than the slim kind, and disposed explicitly in Dispose
        /// together with its PropertyChanged handler.
        /// </summary>
        [Required(ErrorMessage = "単価を入力してください")]
        public ReactiveProperty<string> RpEditMaterialUnitPrice { get; }
            = new ReactiveProperty<string>();

        public ReactivePropertySlim<bool> RpIsEditMaterialsVisibility { get; }
            = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<bool> RpIsSelectedMaterial { get; set; }
            = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// True only while a suggested material fills the edit area; SetEditAreaItem clears it, so
        /// any later manual selection removes the suggestion.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSuggestion { get; set; } = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<string> RpIsSuggestionReason { get; set; } = new ReactivePropertySlim<string>();

        public ReactivePropertySlim<bool> RpIsEnableOkButton { get; }
            = new ReactivePropertySlim<bool>();

        public ReactivePropertySlim<bool> RpIsListEmpty { get; }
            = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<string> RpSearchWord { get; } = new ReactivePropertySlim<string>(string.Empty);

        public ReactivePropertySlim<bool> RpIsSelectedEstimatedBasicUnitPrice { get; }
            = new ReactivePropertySlim<bool>(false);
        
        public ReactiveCommand RcSearch { get; } = new ReactiveCommand();

        public ReactiveCommand RcClearSearchWord { get; } = new ReactiveCommand();

        public ReactiveCommand RcAddOriginalMaterial { get; } = new ReactiveCommand();

        public ReactiveCommand RcOpenKisotankaSentaku { get; } = new ReactiveCommand();

        public ReactiveCommand RcDeleteOriginalMaterial { get; } = new ReactiveCommand();

        public ReactiveCommand RcGoBack { get; } = new ReactiveCommand();

        public ReactiveCommand<StackIdElement> RcBreadCrumbs { get; } = new ReactiveCommand<StackIdElement>();

        public ReactiveCommand RcSelectMaterial { get; } = new ReactiveCommand();

        public ReactiveCommand RcNextView { get; } = new ReactiveCommand();

        /// <summary>
        /// Binds the commands and the tab and edit-field handlers; outside the designer it also
        /// attaches the RpContent handler, the undo/redo notifications and the observer over the
        /// construction's registered basic unit prices that Dispose releases.
        /// </summary>
        public DaikaKisoTankaViewModel() {
            RpTabPageIndex.Subscribe(RpTabPageIndex_SelectChanged);
            RcSearch.Subscribe(_ => ApplySearch());
            RcClearSearchWord.Subscribe(_ => ClearSearchWord());
            RcAddOriginalMaterial.Subscribe(_ => On_AddOriginalMaterial());
            RcOpenKisotankaSentaku.Subscribe(_ => On_OpenKisotankaSentaku());
            RcDeleteOriginalMaterial.Subscribe(_ => On_RcDeleteMaterial());
            RcGoBack.Subscribe(_ => On_RcGoBack());
            RcBreadCrumbs.Subscribe(x => On_GoTo(x));
            RcSelectMaterial.Subscribe(_ => On_RcSelectMaterial());
            RcNextView.Subscribe(_ => On_RcNextView());
            RpEditMaterialUnitPrice.PropertyChanged += RpEditMaterialUnitPrice_PropertyChanged;
            RpEditMaterialQuantity.PropertyChanged += RpEditMaterialQuantity_PropertyChanged;
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject())) return;

            RpContent.PropertyChanged += RpContent_PropertyChanged;
            RpRegistrationBasicUnitPriceStackedIdListObserver = App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices
                .ObserveEveryValueChanged(_ => App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices
                                                   .Select(x => x.Item2).Where(x => !x.Any()).Count())
                .ToReactiveProperty();
            RpRegistrationBasicUnitPriceStackedIdListObserver.PropertyChanged += RpRegistrationBasicUnitPriceStackedIdListObserver_PropertyChanged;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;
        }

        /// <summary>
        /// Empties the search word and refilters only the current tab; the other tabs are
        /// refiltered when the user switches to them.
        /// </summary>
        void ClearSearchWord() {
            RpSearchWord.Value = string.Empty;
            ApplySearch(RpTabPageType.Value);
        }

        /// <summary>
        /// Filters one tab's source list by the search word and publishes the result to that tab's
        /// property; a tab not yet in MaterialItemDic is skipped.
        /// </summary>
        public void ApplySearch(TabPageType tabPageType) {
            if (!MaterialItemDic.ContainsKey(tabPageType)) {
                return;
            }

            var materials = Enumerable.Empty<PriceTableConditionMaterialSelectionListItemViewModel>();
            // A null or blank word is treated as empty, so an empty search publishes a copy of the
            // whole source list.
            string targetString = RpSearchWord.Value?.Trim() ?? string.Empty;

            if (!string.IsNullOrEmpty(targetString)) {
                // Splits on both the ASCII space and the full-width space; each word becomes a
                // triple of the raw text, its Privizo-format form, and that form with katakana
                // replaced and full-width minus turned into the long-vowel mark.
                var searchWords = targetString.Split(' ', '　')
                    .Select(x => (x, x.ReplacePrivizoFormatString()))
                    .Select(x => (x.Item1, x.Item2, x.Item2.VBReplaceKatakana()
                    .Replace("－", "ー")));

                // Every word must match some field of an item (AND across words, OR across
                // fields); for example "鉄筋 D10" keeps only items where both words are found, even
                // in different fields.
                materials = MaterialItemDic[tabPageType].Where(x => searchWords.All(search => IsSearchTarget(x, search.Item1, search.Item2, search.Item3))).ToArray();
            }
            else {
                materials = MaterialItemDic[tabPageType].ToArray();
            }

            switch (tabPageType) {
                case TabPageType.Recommendation: RpMaterials.Value = materials; break;
                case TabPageType.Registration: RpRegistrationMaterials.Value = materials; break;
                case TabPageType.Original: RpOriginalMaterials.Value = materials; break;
            }

            // The empty-list flag describes what is on screen, so filtering a hidden tab leaves it
            // unchanged.
            if (RpTabPageType.Value == tabPageType) {
                RpIsListEmpty.Value = materials == null || !materials.Any();
            }

            // Each field is checked with the form of the word that suits it: the kana name with
            // the kana form, remarks and unit with the raw word, and the codes, name, alias and
            // standard name with the Privizo-format form.
            bool IsSearchTarget(PriceTableConditionMaterialSelectionListItemViewModel vm, string searchWord, string privizoFormatWord, string searchKanaWord) {
                return vm.Value.BasicUnitPriceDisplayCode.IsContainsIgnoreCaseWidthKana(privizoFormatWord)
                    || vm.Value.BasicUnitPriceDisplaySubCode.IsContainsIgnoreCaseWidthKana(privizoFormatWord)
                    || vm.Value.BasicUnitPriceName.LineReplaceByCase().IsContainsIgnoreCaseWidthKana(privizoFormatWord)
                    || vm.Value.BasicUnitPriceNameKana.IsContainsIgnoreCaseWidthKana(searchKanaWord)
                    || vm.Value.BasicUnitPriceNameAlias.IsContainsIgnoreCaseWidthKana(privizoFormatWord)
                    || vm.Value.BasicUnitPriceStandardName.IsContainsIgnoreCaseWidthKana(privizoFormatWord)
                    || vm.Value.Remarks.IsContainsIgnoreCaseWidthKana(searchWord)
                    || vm.Value.Unit.IsContainsIgnoreCaseWidthKana(searchWord);
            }
        }

        /// <summary>
        /// Runs the sub-code suggestion; RpRegistrationMaterials must already be filled by the
        /// RpContent handler.
        /// </summary>
        public void Loaded() {
            SuggestionSubCodeMatchingRegistrationBasicUnitPrice();
        }

        /// <summary>
        /// Switches the current tab and refilters it with the current search word, so the word
        /// keeps applying as the user moves between tabs.
        /// </summary>
        void RpTabPageIndex_SelectChanged(int newPageIndex) {
            RpTabPageType.Value = (TabPageType)newPageIndex;

            ApplySearch(RpTabPageType.Value);
        }

        void RpContent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // The current screen source must be a MaterialSelectionScreenSourceEntity and must
            // carry a condition manager and a condition item; otherwise this throws rather than
            // showing a partly loaded screen.
            var materialSelectionManager = RpContent.Value?.CurrentScreen.ScreenSource as MaterialSelectionScreenSourceEntity ?? throw new InvalidCastException();

            RpConditionManager.Value = materialSelectionManager.ConditionManager ?? throw new Exception();
            RpCurrentCondition.Value = materialSelectionManager.ConditionListItem ?? throw new Exception();

            RpKijyunNendo.Value = RpContent.Value.PriceTableSelectionManager.PriceTableStandard.JapaneseCalendarYear;

            // A single query gives both the recommended and the registered lists, split by
            // StackIconType; the user-added list comes from a separate query.
            var materialSelections = RpConditionManager.Value.GetConditionMaterialSelections(RpCurrentCondition.Value.Value);

            // Dictionary.Add throws on a duplicate key, so this load can run only once per
            // instance unless MaterialItemDic has been cleared first.
            MaterialItemDic.Add(TabPageType.Recommendation, materialSelections
                .Where(x => x.StackIconType == StackIconType.BasicUnitPrice)
                .Select(x => new PriceTableConditionMaterialSelectionListItemViewModel(x)).ToList());

            MaterialItemDic.Add(TabPageType.Registration, materialSelections
                .Where(x => x.StackIconType == StackIconType.RegistrationBasicUnitPrice)
                .Select(x => new PriceTableConditionMaterialSelectionListItemViewModel(x)).ToList());

            MaterialItemDic.Add(TabPageType.Original, RpConditionManager.Value.GetConditionOriginalMaterialSelections(RpCurrentCondition.Value.Value)
                .Select(x => new PriceTableConditionMaterialSelectionListItemViewModel(x)).ToList());

            // All three tabs are filtered here so that every Rp*Materials value is non-null before
            // InitEditArea and the unused-flag update enumerate them.
            ApplySearch(TabPageType.Recommendation);
            ApplySearch(TabPageType.Registration);
            ApplySearch(TabPageType.Original);

            // Defaults the recommended selection to its first item; InitEditArea may override it
            // with the earlier choice.
            RpSelectedMaterial.Value = RpMaterials.Value.FirstOrDefault();

            InitEditArea();

            SetIsUnusedRegistrationBasicUnitPriceParam();
        }

        void On_RcGoBack() {
            RpContent.Value.BackToPrevious();
        }

        /// <summary>
        /// Ignores any parameter that is not a StackIdElement, so a breadcrumb binding with a wrong
        /// parameter does nothing.
        /// </summary>
        public void On_GoTo(object param) {
            if (!(param is StackIdElement stackedId)) {
                return;
            }

            RpContent.Value.GoTo(stackedId);
        }

        /// <summary>
        /// Copies the selected registered material into the user-added list of this price table,
        /// condition and condition item, then reloads that list from the condition manager.
        /// </summary>
        public void On_AddOriginalMaterial() {
            if (RpConditionManager.Value == null) {
                return;
            }

            var condition = RpCurrentCondition.Value?.Value;

            if (condition != null) {
                var regist = RpSelectedRegistrationMaterial.Value;
                if (regist != null) {
                    // The registered entity is looked up by basic unit price code in the
                    // construction, because the database call needs the stack entity rather than
                    // the list item.
                    var stackEntity = RpConditionManager.Value.PriceTable.PriceTableSelectionManager.Construction.RegistrationBasicUnitPrices.Select(x => x.Item1)
                        .FirstOrDefault(x => x.BasicUnitPriceCode.Value == regist.Value.BasicUnitPriceCode);

                    if (stackEntity != null) {

                        OriginalMaterialDBManager.Regist(condition.PriceTableCode.Value, condition.ConditionCode.Value, condition.ConditionItemCode.Value, stackEntity);

                        // Clear plus AddRange refills the same list instance held in
                        // MaterialItemDic instead of replacing it, and ApplySearch then
                        // republishes it through the current search word.
                        MaterialItemDic[TabPageType.Original].Clear();
                        MaterialItemDic[TabPageType.Original].AddRange(
                            RpConditionManager.Value.GetConditionOriginalMaterialSelections(RpCurrentCondition.Value.Value)
                            .Select(x => new PriceTableConditionMaterialSelectionListItemViewModel(x)).ToArray());
                        ApplySearch(TabPageType.Original);

                    }
                }

            }
        }

        /// <summary>
        /// Opens the basic unit price picker as a modal dialog owned by the main window, for the
        /// current price table, condition and condition item.
        /// </summary>
        public void On_OpenKisotankaSentaku() {
            if (RpConditionManager.Value == null) {
                return;
            }

            var condition = RpCurrentCondition.Value?.Value;

            if (condition != null) {
                using (var kisotankaSentakuView = new DaikaKisotankaSentakuView(condition.PriceTableCode.Value, condition.ConditionCode.Value,
                    condition.ConditionItemCode.Value) {
                    ShowInTaskbar = false,
                    Owner = App.PrivizoMainWindow
                }) {
                    kisotankaSentakuView.ShowDialog();

                    // The user-added list is reloaded only when the dialog returns true; a
                    // cancelled or closed dialog leaves the list untouched.
                    if (kisotankaSentakuView.DialogResult == true) {
                        MaterialItemDic[TabPageType.Original].Clear();
                        MaterialItemDic[TabPageType.Original].AddRange(
                            RpConditionManager.Value.GetConditionOriginalMaterialSelections(RpCurrentCondition.Value.Value)
                            .Select(x => new PriceTableConditionMaterialSelectionListItemViewModel(x)).ToArray());
                        ApplySearch(TabPageType.Original);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the selected user-added material by its basic unit price code, reloads the
        /// user-added list and refilters it.
        /// </summary>
        public void On_RcDeleteMaterial() {
            if (RpConditionManager.Value == null) {
                return;
            }

            var condition = RpCurrentCondition.Value?.Value;

            if (condition != null) {
                var material = RpSelectedOriginalMaterial.Value;
                if (material != null) {
                    var deleteRecordBasicUnitPriceCode = material.Value.BasicUnitPriceCode;

                    OriginalMaterialDBManager.DeleteRecord(condition.PriceTableCode.Value, condition.ConditionCode.Value,
                        condition.ConditionItemCode.Value, new[] { deleteRecordBasicUnitPriceCode });

                    MaterialItemDic[TabPageType.Original].Clear();
                    MaterialItemDic[TabPageType.Original].AddRange(
                        RpConditionManager.Value.GetConditionOriginalMaterialSelections(RpCurrentCondition.Value.Value)
                        .Select(x => new PriceTableConditionMaterialSelectionListItemViewModel(x)).ToArray());
                    ApplySearch(TabPageType.Original);

                    // If the edit area was showing the deleted material, it falls back to the
                    // placeholder and the selected flag is cleared, so OK cannot submit a material
                    // that no longer exists.
                    var currentEditItem = RpEditMaterials.Value.FirstOrDefault();
                    if (currentEditItem is not null &&
                        currentEditItem.Value.BasicUnitPriceCode == deleteRecordBasicUnitPriceCode) {
                        SetEditAreaItemDefault();
                        RpIsSelectedMaterial.Value = false;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the selection of the current tab into the edit area; with nothing selected it only
        /// clears RpIsSelectedMaterial.
        /// </summary>
        public void On_RcSelectMaterial() {
            RpIsSelectedMaterial.Value = RpTabPageType.Value switch {
                TabPageType.Recommendation => RpSelectedMaterial.Value != null,
                TabPageType.Registration => RpSelectedRegistrationMaterial.Value != null,
                TabPageType.Original => RpSelectedOriginalMaterial.Value != null,
                _ => throw new NotSupportedException()
            };

            if (!RpIsSelectedMaterial.Value) {
                return;
            }

            switch (RpTabPageType.Value) {
                case TabPageType.Recommendation:
                    // Passing null as the saved material means an estimated item starts from the
                    // list item's own name, standard name and unit, with an empty price and
                    // quantity.
                    SetEditAreaItem(RpSelectedMaterial.Value, null);
                    break;
                case TabPageType.Registration:
                    SetEditAreaItem(RpSelectedRegistrationMaterial.Value, null);
                    break;
                case TabPageType.Original:
                    SetEditAreaItem(RpSelectedOriginalMaterial.Value, null);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Builds the result from the single edit item and writes it into the condition's input
        /// value, then returns to the previous screen.
        /// </summary>
        public void On_RcNextView() {
            var entity = RpEditMaterials.Value.First().Value;

            // A standard unit price is taken as it stands, while an estimated one takes the
            // user-edited name, standard name, quantity, unit and price together with the item's
            // codes.
            SelectedMaterialEntity editEntity = entity.UnitPriceType switch {
                UnitPriceType.StandardUnitPrice => new SelectedMaterialEntity(entity),
                UnitPriceType.EstimatedUnitPrice => new SelectedMaterialEntity(entity.BasicUnitPriceCode,
                    entity.BasicUnitPriceDisplayCode, entity.BasicUnitPriceDisplaySubCode,
                    RpEditMaterialName.Value,
                    RpEditMaterialStandardName.Value,
                    RpEditMaterialQuantity.Value,
                    RpEditMaterialUnit.Value, RpEditMaterialUnitPrice.Value, true, false),
                _ => throw new NotSupportedException()
            };

            RpCurrentCondition.Value.RpInputValue.Value = editEntity;
            RpContent.Value.BackToPrevious();
        }

        /// <summary>
        /// Both edit-field handlers recompute the OK button state with IsInputComplete whenever the
        /// price or the quantity changes.
        /// </summary>
        void RpEditMaterialUnitPrice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            RpIsEnableOkButton.Value = IsInputComplete();
        }

        void RpEditMaterialQuantity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            RpIsEnableOkButton.Value = IsInputComplete();
        }

        private void RpRegistrationBasicUnitPriceStackedIdListObserver_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            SetIsUnusedRegistrationBasicUnitPriceParam();
        }

        #region Private Method

        /// <summary>
        /// Restores the condition's earlier choice by matching its basic unit price code against
        /// the recommended, registered and user-added lists in that order; the first match wins.
        /// </summary>
        void InitEditArea() {
            var selectedMaterial = RpCurrentCondition.Value.RpInputValue.Value;

            var editMaterialItems = new List<IEnumerable<PriceTableConditionMaterialSelectionListItemViewModel>> {
                RpMaterials.Value, RpRegistrationMaterials.Value, RpOriginalMaterials.Value
            };

            foreach (var editMaterialItem in editMaterialItems) {
                var targetMaterialListItem =
                    editMaterialItem.FirstOrDefault(x => x.Value.BasicUnitPriceCode == selectedMaterial?.BasicUnitPriceCode);

                if (targetMaterialListItem != null) {
                    // The saved material is passed along so that an estimated item gets back the
                    // name, price and quantity entered earlier rather than the list defaults.
                    SetEditAreaItem(targetMaterialListItem, selectedMaterial);

                    RpIsSelectedMaterial.Value = true;

                    // Selects the matched item in the tab it came from, so the list highlight
                    // matches the edit area.
                    if (RpMaterials.Value.Contains(targetMaterialListItem)) {
                        RpSelectedMaterial.Value = targetMaterialListItem;
                    }
                    else if (RpRegistrationMaterials.Value.Contains(targetMaterialListItem)) {
                        RpSelectedRegistrationMaterial.Value = targetMaterialListItem;
                    }
                    else {
                        RpSelectedOriginalMaterial.Value = targetMaterialListItem;
                    }

                    return;
                }
            }

            // Reached when no list holds the earlier choice, and so the edit area shows the hidden
            // placeholder.
            SetEditAreaItemDefault();
        }

        /// <summary>
        /// Wraps a copy of the list item as the single edit item, fills the edit fields according
        /// to its unit price type and shows the edit area.
        /// </summary>
        void SetEditAreaItem(PriceTableConditionMaterialSelectionListItemViewModel listItem, SelectedMaterialEntity selectedMaterial) {
            var newItem = new PriceTableConditionMaterialSelectionListItemViewModel(listItem);

            RpEditMaterials.Value = new[] { newItem };

            if (newItem.IsEstimateUnitPrice) {
                RpEditMaterialName.Value = selectedMaterial?.BasicUnitPriceName ?? newItem.Value.BasicUnitPriceName;
                RpEditMaterialStandardName.Value = selectedMaterial?.BasicUnitPriceStandardName ?? newItem.Value.BasicUnitPriceStandardName;
                RpEditMaterialUnit.Value = selectedMaterial?.Unit ?? newItem.Value.Unit;
                // For an estimated item the price and quantity come only from the saved material,
                // so a fresh selection starts with both empty and OK stays disabled until a price
                // is entered.
                RpEditMaterialUnitPrice.Value = selectedMaterial?.UnitPrice ?? string.Empty;
                RpEditMaterialQuantity.Value = selectedMaterial?.Quantity ?? string.Empty;
                RpIsSelectedEstimatedBasicUnitPrice.Value = true;
            }
            else {
                RpEditMaterialName.Value = string.Empty;
                RpEditMaterialStandardName.Value = string.Empty;
                RpEditMaterialUnit.Value = newItem.Value.Unit;
                // For a standard item the price is the list item's own price, and the name fields
                // are blanked.
                RpEditMaterialUnitPrice.Value = newItem.Value.UnitPrice;
                RpEditMaterialQuantity.Value = string.Empty;
                RpIsSelectedEstimatedBasicUnitPrice.Value = false;
            }

            // Visibility must be set before IsInputComplete runs, because that check returns false
            // while the edit area is hidden.
            RpIsEditMaterialsVisibility.Value = true;

            RpIsEnableOkButton.Value = IsInputComplete();

            if (RpIsSuggestion.Value) {
                RpIsSuggestion.Value = false;
            }
        }

        /// <summary>
        /// Hides the edit area and puts in a placeholder item with no basic unit price code, so
        /// that IsInputComplete returns false and First() still finds an element.
        /// </summary>
        void SetEditAreaItemDefault() {
            RpIsEditMaterialsVisibility.Value = false;
            var newItem = new PriceTableConditionMaterialSelectionListItemViewModel(
                new PriceTableConditionMaterialSelectionExtensionEntity(
                    new YardstickConditionMaterialSelectionExtensionDBEntity {
                        BasicUnitPriceType = BasicUnitPriceType.BasicUnitPrice,
                        UnitPriceType = "0"
                    }, StackType.BasicUnitPrice
                )
            );

            RpEditMaterials.Value = new[] { newItem };
        }

        bool IsInputComplete() {
            // 編集欄が表示されていなければ、OKボタンは非活性状態にする
            if (!RpIsEditMaterialsVisibility.Value) {
                return false;
            }

            // 編集状態でなければ、OKボタンは非活性状態にする
            if (RpEditMaterials.Value == null) {
                return false;
            }

            // 基本単価コードが空なら、OKボタンは非活性状態にする
            if (string.IsNullOrEmpty(RpEditMaterials.Value.First().Value.BasicUnitPriceCode)) {
                return false;
            }

            // 見積参考経費であり、単価が空なら、OKボタンは非活性状態にする
            if ((RpEditMaterials.Value.First().Value.UnitPriceType == UnitPriceType.EstimatedUnitPrice)
                && string.IsNullOrWhiteSpace(RpEditMaterialUnitPrice.Value)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Suggests a registered material whose display sub-code matches either the price table's
        /// display sub-code or a name-space serial number in the table's PDF grid contents.
        /// </summary>
        void SuggestionSubCodeMatchingRegistrationBasicUnitPrice() {
            if (RpConditionManager.Value == null) {
                return;
            }

            // An empty sub-code never matches on the first test, which keeps blank sub-codes from
            // matching a blank table sub-code.
            var subCodeMatchingbasicUnitPrice = RpRegistrationMaterials.Value.Where(x =>
                (!string.IsNullOrEmpty(x.Value.BasicUnitPriceDisplaySubCode)
                 && x.Value.BasicUnitPriceDisplaySubCode == RpConditionManager.Value.PriceTable.DisplaySubCode.Value)
                || (RpConditionManager.Value.PriceTable.PDFSource is PriceTablePDFSourceEntity entity &&
                    (entity.DaikahyouEntity?.GridContentsEntity?.GridContentsCoreEntities?.Any(a =>
                            !string.IsNullOrEmpty(a.NameSpaceSerialNumber) &&
                            a.NameSpaceSerialNumber == x.Value.BasicUnitPriceDisplaySubCode) == true))
            )
                .ToArray();

            if (!subCodeMatchingbasicUnitPrice.Any()) {
                return;
            }

            // With exactly one candidate, the method switches to the Registration tab, selects the
            // candidate, fills the edit area, and only then marks the suggestion, because
            // SetEditAreaItem clears the flag.
            if (subCodeMatchingbasicUnitPrice.Count() == 1) {
                RpIsSuggestionReason.Value = "枝番の一致で材料を提案中";

                RpTabPageIndex.Value = (int)TabPageType.Registration;
                RpSelectedRegistrationMaterial.Value = subCodeMatchingbasicUnitPrice.First();

                // On_RcSelectMaterial reads RpTabPageType, so the tab type must already be
                // Registration when this runs.
                On_RcSelectMaterial();

                RpIsSuggestion.Value = true;
            }
            else if (subCodeMatchingbasicUnitPrice.Count() > 1) {
                if (RpCurrentCondition.Value == null) {
                    return;
                }

                // Narrows several candidates by the name of the level-0 condition with the same
                // condition code; First throws if there is no such condition.
                var currentConditition =
                    RpConditionManager.Value.GetLevel0Conditions().First(x => x.ConditionCode.Value == RpCurrentCondition.Value.Value.ConditionCode.Value);

                string conditionTitle = currentConditition.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma();
                string conditionAlias = currentConditition.ConditionTitleAlias.ReplacePrivizoFormatStringExRemoveComma();

                // Keeps the candidates whose name and the condition title or alias contain each
                // other in either direction; for example, title "型枠" and name "型枠 普通" match
                // because the name contains the title.
                var subCodeAndConditionMatchingBasicUnitPrice =
                    subCodeMatchingbasicUnitPrice.Where(x => IsContains(conditionTitle, conditionAlias, x.Value.BasicUnitPriceName)).ToArray();

                // A suggestion is made only when exactly one candidate remains; with none or
                // several, nothing is preselected.
                if (subCodeAndConditionMatchingBasicUnitPrice.Any() && subCodeAndConditionMatchingBasicUnitPrice.Count() == 1) {
                    RpIsSuggestionReason.Value = "枝番と名称の一致で材料を提案中";

                    RpTabPageIndex.Value = (int)TabPageType.Registration;
                    RpSelectedRegistrationMaterial.Value = subCodeAndConditionMatchingBasicUnitPrice.First();

                    On_RcSelectMaterial();

                    RpIsSuggestion.Value = true;
                }
            }
        }

        /// <summary>
        /// Flags each registered material as unused when the construction's matching registration
        /// has an empty second item, and as used otherwise; an empty list is left untouched.
        /// </summary>
        public void SetIsUnusedRegistrationBasicUnitPriceParam() {
            if (RpRegistrationMaterials.Value.Any()) {
                // Reads the registrations from App.RpConstructionManager; the list is lazy, so it
                // is re-evaluated for each material.
                var stackEntityList =
                    App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices.Where(x => !x.Item2.Any()).Select(x => x.Item1);

                foreach (var registrationBasicUnitPrice in RpRegistrationMaterials.Value) {
                    if (stackEntityList.Any(x => x.BasicUnitPriceCode.Value == registrationBasicUnitPrice.Value.BasicUnitPriceCode)) {
                        registrationBasicUnitPrice.Value.RpIsUnusedRegistrationBasicUnitPrice.Value = true;
                    }
                    else {
                        registrationBasicUnitPrice.Value.RpIsUnusedRegistrationBasicUnitPrice.Value = false;
                    }
                }
            }
        }

        /// <summary>
        /// Refilters the tab that is currently shown.
        /// </summary>
        void ApplySearch() {
            ApplySearch(RpTabPageType.Value);
        }

        /// <summary>
        /// True when either string contains the other, compared against both the title and the
        /// alias.
        /// </summary>
        internal static bool IsContains(string conditionTitle, string conditionAlias, string basicUnitPriceName) {
            return IsContainsStr(conditionTitle, basicUnitPriceName)
                   || IsContainsStr(conditionAlias, basicUnitPriceName)
                   || IsContainsStr(basicUnitPriceName, conditionTitle)
                   || IsContainsStr(basicUnitPriceName, conditionAlias);
        }

        internal static bool IsContainsStr(string target, string value) {
            // Without this guard an empty alias would match every name, since string.Contains
            // returns true for an empty value.
            if (string.IsNullOrEmpty(target) || string.IsNullOrEmpty(value)) {
                return false;
            }

            return target.Contains(value);
        }

        #endregion Private Method

        /// <summary>
        /// Unhooks the observer's handler when undo/redo removes references, so that a stale
        /// observer no longer updates the unused flags.
        /// </summary>
        protected virtual void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e) {
            // ReactorPropertyとして登録した解除
            RpRegistrationBasicUnitPriceStackedIdListObserver.PropertyChanged -= RpRegistrationBasicUnitPriceStackedIdListObserver_PropertyChanged;
        }

        /// <summary>
        /// Rebuilds the observer over the number of registrations with an empty second item, hooks
        /// its change handler, and recomputes the unused flags at once rather than waiting for the
        /// first change.
        /// </summary>
        protected virtual void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e) {
            // ReactorPropertyとして登録する
            RpRegistrationBasicUnitPriceStackedIdListObserver?.Dispose();
            RpRegistrationBasicUnitPriceStackedIdListObserver = App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices
                .ObserveEveryValueChanged(_ => App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices
                                                   .Select(x => x.Item2).Where(x => !x.Any()).Count())
                .ToReactiveProperty();

            // PropertyChangedのイベント登録
            RpRegistrationBasicUnitPriceStackedIdListObserver.PropertyChanged += RpRegistrationBasicUnitPriceStackedIdListObserver_PropertyChanged;

            SetIsUnusedRegistrationBasicUnitPriceParam();
        }

        #region IDisposable Support

        private bool disposedValue = false; // 重複する呼び出しを検出するには

        /// <summary>
        /// Unhooks every handler and disposes the reactive properties it owns; disposedValue makes
        /// further calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!this.disposedValue) {
                if (disposing) {
                    // Clearing the source lists drops the list-item view models, so ApplySearch
                    // publishes empty results if it is called after disposal.
                    MaterialItemDic.Clear();

                    RpContent.PropertyChanged -= RpContent_PropertyChanged;

                    RpEditMaterialUnitPrice.PropertyChanged -= RpEditMaterialUnitPrice_PropertyChanged;
                    RpEditMaterialUnitPrice.Dispose();

                    RpEditMaterialQuantity.PropertyChanged -= RpEditMaterialQuantity_PropertyChanged;

                    // プロパティ変更時の処理を解除
                    RpRegistrationBasicUnitPriceStackedIdListObserver.PropertyChanged -= RpRegistrationBasicUnitPriceStackedIdListObserver_PropertyChanged;

                    // RP解除
                    RpRegistrationBasicUnitPriceStackedIdListObserver.Dispose();

                    // Undo Redoの参照削除通知を解除
                    UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= UndoRedo_RemoveReferenceRaised;

                    // UndoRedoの参照リスト更新通知を解除
                    UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
                }

                disposedValue = true;
            }
        }

        // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
        public void Dispose() {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);
        }

        #endregion IDisposable Support
    }
}
