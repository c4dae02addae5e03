/*
 * Holds the state of a unit-price search and switches between a browse view and a results view.
 * GoSearch records the word, category and category path, then picks the view from the trimmed
 * word; ExitSearch clears the word, stores the chosen entry and returns to browsing.
 * GetFilteredBasicUnitPrices applies the unit and date filters held in FilterSetting.
 * ShowFilterSelectView edits a copy of FilterSetting in a modal dialog, filling its unit list on
 * first use from the current project and the local database through GetBasicUnitUnitArray.
 */
using ActiproSoftware.Windows.Controls.Docking;
using NLog.Targets;
using Prism.Mvvm;
using Reactive.Bindings.Extensions;
using Privizo.Core.StackData;
using Privizo.Function.Common.ViewModel;
using Privizo.Function.Common.View;
using Privizo.Function.KisoTankaSentaku.View;
using Privizo.Function.KisoTankaSentaku.ViewModel;
using Privizo.SQLite.DBLibraries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.KisoTankaSentaku.Model
{
    public class SearchManager : BindableBase
    {
        public Common.ViewModel.FilterSelectViewModel FilterSetting { get; } = new Privizo.Function.Common.ViewModel.FilterSelectViewModel();
        public Reactive.Bindings.ReactiveProperty<string> RpSearchWord { get; } = new Reactive.Bindings.ReactiveProperty<string>();
        public Reactive.Bindings.ReactiveProperty<BasicUnitPriceCategoryListItemViewModel> RpSelectBasicUnitPriceCategory { get; } = new Reactive.Bindings.ReactiveProperty<BasicUnitPriceCategoryListItemViewModel>();
        public long ParentNode { get; set; }
        public HierarchyCategoryItem[] SelectedItemArray { get; private set; }
        public long SelectItemNodeId { get; set; }
        public BasicUnitPriceDataModel ExitSelectBasicUnitPrice { get; set; }
        public enum TypeView
        {
            KISOTANKA_SENTAKU
            ,KISOTANKA_KENSAKUKEKKA
        }
        public Reactive.Bindings.ReactiveProperty<TypeView> RpViewType { get; } = new Reactive.Bindings.ReactiveProperty<TypeView>();

        public void GoSearch(string searchWord, BasicUnitPriceCategoryListItemViewModel basicUnitPriceCategory, HierarchyCategoryItem[] selectedItems)
        {
            // searchWord must not be null, or Trim throws; a word of only spaces trims to empty
            // and so leads to the browse view.
            RpSearchWord.Value = searchWord.Trim();
            RpSelectBasicUnitPriceCategory.Value = basicUnitPriceCategory;
            // The parent is the last, deepest item of the path: for items with Node 3 then 7 it is
            // 7. An empty array gives 0; a null array throws.
            ParentNode = selectedItems.Count() > 0 ? selectedItems.Last().Node : 0;
            SelectedItemArray = selectedItems;
            // The view type is set last, so anything watching RpViewType already sees the new
            // word, category and path.
            if (string.IsNullOrEmpty(RpSearchWord.Value))
            {
                RpViewType.Value = TypeView.KISOTANKA_SENTAKU;
                return;
            }
            RpViewType.Value = TypeView.KISOTANKA_KENSAKUKEKKA;
        }

        public void ExitSearch(BasicUnitPriceDataModel exitSelect)
        {
            // A null argument means the search ended without a selection; the word is cleared
            // before the view switches back.
            ExitSelectBasicUnitPrice = exitSelect;
            RpSearchWord.Value = string.Empty;
            RpViewType.Value = TypeView.KISOTANKA_SENTAKU;
        }

        public void ExitSearch()
        {
            ExitSearch(null);
        }

        public IEnumerable<BasicUnitPriceHeaderEntity> GetFilteredBasicUnitPrices(IEnumerable<BasicUnitPriceHeaderEntity> basicUnitPrices)
        {
            // Each filter is added only when its flag is on, and both run lazily. ToArray runs
            // them once per entry with the settings in force at this call.
            IEnumerable<BasicUnitPriceHeaderEntity> tmp = basicUnitPrices;
            if (FilterSetting.IsFliterUnit.Value)
            {
                tmp = tmp.Where(x => { return FilterSetting.IsCheckShowUnit(x.Unit); });
            }

            if (FilterSetting.IsFliterDate.Value)
            {
                tmp = tmp.Where(x =>
                {
                    return FilterSetting.IsCheckShowDate(x.UpdateDate);
                });
            }
            return tmp.ToArray();

        }
        /// <summary>
        /// Units from the project's unit-price kinds are added as they are, without a duplicate or
        /// blank check. Registered units and database units are added only when new and not blank.
        /// For example, "m" from the project, "m" and "" from registrations and "kg" from the
        /// database give ["kg", "m"] after sorting.
        /// </summary>
        public string[] GetBasicUnitUnitArray()
        {
            var unitList = new List<string>();
            var unitPriceKindManager = App.RpConstructionManager.Value.UnitPriceKindManager;

            unitList.AddRange(unitPriceKindManager.Construction.BasicUnitPriceUnits);
            var kisoTankaListItem = App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices.Select(x => x.Item1.Unit.Value);
            foreach (var item in kisoTankaListItem)
            {
                if (unitList.Contains(item) == false && !string.IsNullOrWhiteSpace(item))
                {
                    unitList.Add(item);
                }
            }

            // The database library is disposed when the method returns from inside the using
            // block.
            using (var db = new OriginalBasicUnitPriceListDBLibrary())
            {
                var collection = db.SelectUnitList();
                foreach (var item in collection)
                {
                    if (unitList.Contains(item) == false && !string.IsNullOrWhiteSpace(item))
                    {
                        unitList.Add(item);
                    }
                }
                unitList.Sort();
                return unitList.ToArray();
            }



        }

        public bool? ShowFilterSelectView()
        {
            var view = new FilterSelectView
            {
                ShowInTaskbar = false,
                Owner = App.PrivizoMainWindow
            };

            // The dialog works on a copy, so cancelling leaves FilterSetting as it was.
            view.ViewModelObj.SetCopySetting(this.FilterSetting);

            // The unit names load only when the dialog's list is empty. They are copied into
            // FilterSetting before the dialog opens, so this copy happens whether or not the user
            // confirms.
            if (view.ViewModelObj.UnitItems.Value.Count() == 0)
            {
                view.ViewModelObj.SetUnitNameList(GetBasicUnitUnitArray());
                this.FilterSetting.SetCopySetting(view.ViewModelObj);
            }

            var dlgResult = view.ShowDialog();
            if (dlgResult == true)
            {
                this.FilterSetting.SetCopySetting(view.ViewModelObj);
            }
            // Returns true on confirm and false or null otherwise, taken from the closed window.
            return view.DialogResult;
        }
    }
}
