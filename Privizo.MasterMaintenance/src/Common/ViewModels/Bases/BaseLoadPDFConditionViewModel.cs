/*
 * Base page logic for loading PDF-condition workbooks, parameterised by the Excel version type.
 * Selections cascade: a year/month/revision choice refreshes orderer categories, an orderer choice
 * refreshes standard categories, and a standard-category choice refreshes the price-table list
 * with each table's PDF-condition status. Derived classes supply the data through the abstract Set
 * methods, with the Get helpers doing the mapping, and Execute(Action) runs a load, refreshes the
 * list and shows the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases
{
    /// <summary>
    /// PDF条件（歩掛・機械運転・施工パッケージ）読み込みページの基底ViewModelです。
    /// 年月 → 発注元分類 → 基準分類を選ぶと代価表とPDF条件の有無を表示し、Excel（複数）を読み込みます。
    /// </summary>
    public abstract class BaseLoadPDFConditionViewModel<TExcelVersion> : BaseViewModel
        where TExcelVersion : BaseExcelVersion, new()
    {
        /// <summary>
        /// コピー元（貼り付けで使う）
        /// </summary>
        public struct CopyDataStruct
        {
            /// <summary>
            /// The selected years object is stored by reference; the category fields hold only
            /// keys, plus the standard category's display text.
            /// </summary>
            public YearsListViewModel Years;
            public string OrdererCategoryCode;
            public string StandardCategoryCode;
            public string StandardCategoryDisplayKeyValue;
        }

        protected BaseLoadPDFConditionViewModel(IRegionManager regionManager) : base(regionManager)
        {
            ReferenceExcelFilePDFConditionCommand = new ReactiveCommand().WithSubscribe(ReferenceExcelFilePDFCondition);
            // Exclude clears the whole file list by setting it to null, which disables both this
            // command and Execute; it is enabled only while the list has entries.
            ExcludeExcelFilePDFConditionCommand = PDFConditionFilePaths.Select(x => x != null && x.Count > 0).ToReactiveCommand().WithSubscribe(() => PDFConditionFilePaths.Value = null);
            ReturnCommand = new ReactiveCommand().WithSubscribe(Return);
            // Execute is enabled only when a standard category is selected, at least one file is
            // listed and ExcelVersion.RpIsPrepared is true; CombineLatest re-evaluates this on any
            // change.
            ExecuteCommand = SelectedStandardCategory.Select(x => x != null)
                .CombineLatest(PDFConditionFilePaths.Select(x => x != null && x.Count > 0), ExcelVersion.RpIsPrepared, (a, b, c) => a && b && c)
                .ToReactiveCommand().WithSubscribe(Execute);
            // Copy is enabled only while a standard category is selected, which Copy relies on
            // when it dereferences that selection.
            RcCopyCommand = SelectedStandardCategory.Select(x => x != null).ToReactiveCommand().WithSubscribe(Copy);

            SelectedYears.Subscribe(_ => SetOrdererCategories());
            SelectedOrdererCategory.Subscribe(_ => SetStandardCategories());
            SelectedStandardCategory.Subscribe(_ => SetPriceTables());

            // SetYears runs after the subscriptions, so the selection chain is wired before the
            // first year list is set.
            SetYears();
        }

        public ReactiveProperty<List<YearsListViewModel>> Years { get; } = new ReactiveProperty<List<YearsListViewModel>>();

        public ReactiveProperty<YearsListViewModel> SelectedYears { get; } = new ReactiveProperty<YearsListViewModel>();

        public ReactiveProperty<List<KeyValueListViewModel>> OrdererCategories { get; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactiveProperty<KeyValueListViewModel> SelectedOrdererCategory { get; } = new ReactiveProperty<KeyValueListViewModel>();

        public ReactiveProperty<List<KeyValueListViewModel>> StandardCategories { get; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactiveProperty<KeyValueListViewModel> SelectedStandardCategory { get; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// 代価表とPDF条件の有無
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> PriceTables { get; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// Null and an empty list both count as no files for the commands.
        /// </summary>
        public ReactiveProperty<List<PathListViewModel>> PDFConditionFilePaths { get; } = new ReactiveProperty<List<PathListViewModel>>();

        public ExcelVersionViewModel<TExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<TExcelVersion>();

        public ReactiveCommand ReferenceExcelFilePDFConditionCommand { get; }

        public ReactiveCommand ExcludeExcelFilePDFConditionCommand { get; }

        public ReactiveCommand ReturnCommand { get; }

        public ReactiveCommand ExecuteCommand { get; }

        /// <summary>
        /// コピー（右クリックメニュー）
        /// </summary>
        public ReactiveCommand RcCopyCommand { get; }

        /// <summary>
        /// Stays default, with all fields null, until the copy command runs; derived classes read
        /// it.
        /// </summary>
        protected CopyDataStruct CopyData { get; private set; }

        protected abstract void SetYears();

        protected abstract void SetOrdererCategories();

        protected abstract void SetStandardCategories();

        protected abstract void SetPriceTables();

        protected abstract void Execute();

        protected List<YearsListViewModel> GetYears<T>(Func<IEnumerable<T>> getYears, Func<T, string> year, Func<T, string> month, Func<T, short> revision)
        {
            return getYears().Select(x => new YearsListViewModel(year(x), month(x), revision(x))).ToList();
        }

        protected List<KeyValueListViewModel> GetOrdererCategories<T>(Func<string, string, short, IEnumerable<T>> getCategories, Func<T, string> code, Func<T, string> name)
        {
            var years = SelectedYears.Value;
            // Returns null when no year is selected, which clears the bound list instead of
            // querying.
            return years == null ? null
                : getCategories(years.Year, years.Month, years.Revision).Select(x => new KeyValueListViewModel(code(x), name(x))).ToList();
        }

        protected List<KeyValueListViewModel> GetStandardCategories<T>(Func<string, string, short, string, IEnumerable<T>> getCategories, Func<T, string> code, Func<T, string> name)
        {
            var years = SelectedYears.Value;
            var orderer = SelectedOrdererCategory.Value;
            // Needs both a year and an orderer; if either is missing, the result is null.
            return years == null || orderer == null ? null
                : getCategories(years.Year, years.Month, years.Revision, orderer.Key).Select(x => new KeyValueListViewModel(code(x), name(x))).ToList();
        }

        /// <summary>
        /// 代価表ごとに、PDF条件が登録されているかを表示用に返します。
        /// </summary>
        protected List<KeyValueListViewModel> GetPriceTables<T1, T2>(
            Func<string, string, short, string, string, IEnumerable<T1>> getPriceTables,
            Func<string, string, short, string, string, IEnumerable<T2>> getPDFConditions,
            Func<T1, string> code1, Func<T1, string> name1, Func<T2, string> code2, string kindName)
        {
            var years = SelectedYears.Value;
            var orderer = SelectedOrdererCategory.Value;
            var standard = SelectedStandardCategory.Value;
            if (years == null || orderer == null || standard == null)
            {
                return null;
            }

            // Registered condition codes go into a set, so duplicates collapse and each lookup is
            // constant-time; matching is exact and case-sensitive.
            var registered = new HashSet<string>(getPDFConditions(years.Year, years.Month, years.Revision, orderer.Key, standard.Key).Select(code2));
            // Each label appends the status; for example, table A whose code is registered, with
            // kindName 歩掛, becomes A（歩掛PDF条件：あり）.
            return getPriceTables(years.Year, years.Month, years.Revision, orderer.Key, standard.Key)
                .Select(x => new KeyValueListViewModel(code1(x), $"{name1(x)}（{kindName}PDF条件：{(registered.Contains(code1(x)) ? "あり" : "なし")}）"))
                .ToList();
        }

        /// <summary>
        /// 読み込みを実行して結果を表示します。
        /// </summary>
        protected void Execute(Action action)
        {
            try
            {
                // The list is refreshed after the load so the あり/なし marks reflect the new data; a
                // failure in either step skips the success message and shows the exception message
                // instead.
                action();
                SetPriceTables();
                new MessageBoxView("Privizo", "正常に終了しました").ShowDialog();
            }
            catch (Exception ex)
            {
                new MessageBoxView("Privizo", ex.Message).ShowDialog();
            }
        }

        private void Copy()
        {
            // SelectedStandardCategory is dereferenced without a null check because RcCopyCommand
            // is enabled only when it is set; the orderer uses ?. and may be null.
            CopyData = new CopyDataStruct
            {
                Years = SelectedYears.Value,
                OrdererCategoryCode = SelectedOrdererCategory.Value?.Key,
                StandardCategoryCode = SelectedStandardCategory.Value.Key,
                StandardCategoryDisplayKeyValue = SelectedStandardCategory.Value.DisplayKeyValue,
            };
        }

        private void ReferenceExcelFilePDFCondition()
        {
            var ofd = new OpenFileDialog
            {
                Title = "ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = true,
            };
            if (ofd.ShowDialog() == true)
            {
                // New picks are appended to any existing list and a fresh list is assigned, so the
                // property raises a change and the command states update; cancelling leaves the
                // list untouched, and picking the same file again adds it twice.
                PDFConditionFilePaths.Value = (PDFConditionFilePaths.Value ?? new List<PathListViewModel>())
                    .Concat(ofd.FileNames.Select(x => new PathListViewModel(x))).ToList();
            }
        }

        private void Return()
        {
            // KeepAlive is cleared before navigating to MainMenuView, so the flag is already false
            // when the region processes the navigation.
            KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }
    }
}
