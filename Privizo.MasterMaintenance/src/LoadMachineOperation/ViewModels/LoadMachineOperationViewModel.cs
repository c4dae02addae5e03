/*
 * Drives a screen that imports machine-operation data from Excel files for a selected
 * year/month/revision, orderer category and standard category. The selections cascade: picking a
 * year reloads the orderer categories, picking an orderer category reloads the standard
 * categories, and picking a standard category reloads the machine-operation list, with each
 * handler first clearing every level below it. Execute passes the three selections, the chosen
 * file paths, the Excel version and the current management user's code to
 * LoadMachineOperationModel, then refreshes the list. Copy stores one selection set in CopyData,
 * and Paste later asks the model to duplicate that source into the currently selected target.
 */
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace Privizo.MasterMaintenance.Pages.LoadMachineOperation.ViewModels
{
    internal class LoadMachineOperationViewModel : BaseDuplicateCheckableViewModel
    {
        /// <summary>
        /// Filled by Copy and read by Paste. Because this is a field of a struct type, the
        /// assignments in Copy change it in place; until Copy runs, every member holds its default
        /// of null.
        /// </summary>
        private CopyDatasStruct CopyData;

        // 機械稼動年度
        public ReactiveProperty<List<YearsListViewModel>> MachineOperationYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        // 機械稼動年度(選択)
        public ReactiveProperty<YearsListViewModel> SelectedMachineOperationYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        // 機械稼動発注先分類
        public ReactiveProperty<List<KeyValueListViewModel>> MachineOperationOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        // 機械稼動発注先分類(選択)
        public ReactiveProperty<KeyValueListViewModel> SelectedMachineOperationOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        // 機械稼動基準分類
        public ReactiveProperty<List<KeyValueListViewModel>> MachineOperationStandardCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        // 機械稼動基準分類(選択)
        public ReactiveProperty<KeyValueListViewModel> SelectedMachineOperationStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        // 機械稼動
        public ReactiveProperty<List<KeyValueListViewModel>> MachineOperations { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        // 対象ファイルフルパス
        public ReactiveProperty<List<PathListViewModel>> MachineOperationFilePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();
        // バージョン
        public ExcelVersionViewModel<MachineOperationExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<MachineOperationExcelVersion>();

        /// <summary>
        /// Buttons for adding and removing Excel files, returning to the main menu, and running the
        /// import.
        /// </summary>
        public ReactiveCommand ReferenceExcelFileMachineOperationCommand { get; private set; }
        public ReactiveCommand ExcludeExcelFileMachineOperationCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// Context-menu commands: opening the menu recomputes the two enable flags below, and the
        /// other two run Copy and Paste.
        /// </summary>
        public ReactiveCommand RcContextMenuOpeningCommand { get; private set; }
        public ReactiveCommand RcCopyCommand { get; private set; }
        public ReactiveCommand RcPasteCommand { get; private set; }

        public ReactivePropertySlim<bool> RpIsEnabledContextMenuCopy { get; private set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> RpIsEnabledContextMenuPaste { get; private set; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// Stays empty until Copy runs. SetContextMenuEnableStatus treats any non-empty text as
        /// proof that copied data exists, so this string doubles as the "something was copied"
        /// flag.
        /// </summary>
        public ReactivePropertySlim<string> RpCopyDataText { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

        public LoadMachineOperationViewModel(IRegionManager regionManager) : base(regionManager)
        {
            // Has no CanExecute source, so browsing for files is always possible.
            this.ReferenceExcelFileMachineOperationCommand = new ReactiveCommand();
            this.ReferenceExcelFileMachineOperationCommand.Subscribe(_ => this.ReferenceExcelFileMachineOperation());

            // Removal is allowed only while the path list is non-null and holds at least one
            // entry. initialValue is what CanExecute reports before the source produces its first
            // value.
            this.ExcludeExcelFileMachineOperationCommand = this.MachineOperationFilePaths
                .Select(x => x != null && x.Count > 0)
                .ToReactiveCommand(initialValue:true);
            this.ExcludeExcelFileMachineOperationCommand.Subscribe(_ => this.ExcludeExcelFileMachineOperation());

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());

            // CombineLatest emits only after every source has produced a value, then ANDs them.
            // For example, with a year and an orderer category chosen but no standard category, y
            // is false, so the whole result is false and Execute stays disabled until a standard
            // category, one or more files and a prepared Excel version are all present.
            this.ExecuteCommand = this.SelectedMachineOperationYears
                .Select(x => x != null)
                .CombineLatest(
                    this.SelectedMachineOperationOrdererCategory.Select(x => x != null),
                    this.SelectedMachineOperationStandardCategory.Select(x => x != null),
                    this.MachineOperationFilePaths.Select(x => x != null && x.Count > 0),
                    this.ExcelVersion.RpIsPrepared.Select(x=>x),
                    (w, x, y, z, e) => w & x & y & z & e)
                .ToReactiveCommand(initialValue:true);
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            // The handlers ignore the property name, so any change notification from these
            // selections resets and reloads the dependent levels.
            this.SelectedMachineOperationYears.PropertyChanged += this.SelectedMachineOperationYears_PropertyChanged;
            this.SelectedMachineOperationOrdererCategory.PropertyChanged += this.SelectedMachineOperationOrdererCategory_PropertyChanged;
            this.SelectedMachineOperationStandardCategory.PropertyChanged += this.SelectedMachineOperationStandardCategory_PropertyChanged;

            this.RcContextMenuOpeningCommand = new ReactiveCommand();
            this.RcContextMenuOpeningCommand.Subscribe(_ => this.SetContextMenuEnableStatus());
            this.RcCopyCommand = new ReactiveCommand();
            this.RcCopyCommand.Subscribe(_ => this.Copy());
            this.RcPasteCommand = new ReactiveCommand();
            this.RcPasteCommand.Subscribe(_ => this.Paste());

            // Fills only the top level. No year is selected yet, so nothing further loads until
            // the user picks one.
            this.GetMachineOperationYears();
        }

        /// <summary>
        /// Detaches the three selection handlers attached in the constructor.
        /// </summary>
        ~LoadMachineOperationViewModel()
        {
            this.SelectedMachineOperationYears.PropertyChanged -= this.SelectedMachineOperationYears_PropertyChanged;
            this.SelectedMachineOperationOrdererCategory.PropertyChanged -= this.SelectedMachineOperationOrdererCategory_PropertyChanged;
            this.SelectedMachineOperationStandardCategory.PropertyChanged -= this.SelectedMachineOperationStandardCategory_PropertyChanged;
        }

        /// <summary>
        /// Runs when the year changes. Setting SelectedMachineOperationOrdererCategory to null here
        /// can raise that property's own handler, which clears the lower levels again and finds no
        /// orderer category, so it loads nothing. That makes the extra clears harmless.
        /// </summary>
        private void SelectedMachineOperationYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.MachineOperationOrdererCategories.Value = null;
            this.SelectedMachineOperationOrdererCategory.Value = null;
            this.MachineOperationStandardCategories.Value = null;
            this.SelectedMachineOperationStandardCategory.Value = null;
            this.MachineOperations.Value = null;
            // Returns without loading if the year was just cleared, which leaves the list null.
            this.GetMachineOperationOrdererCategories();
        }

        /// <summary>
        /// Same pattern one level down: it clears the standard-category level and the operation
        /// list, then reloads the standard categories for the new orderer category.
        /// </summary>
        private void SelectedMachineOperationOrdererCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.MachineOperationStandardCategories.Value = null;
            this.SelectedMachineOperationStandardCategory.Value = null;
            this.MachineOperations.Value = null;
            this.GetMachineOperationStandardCategories();
        }

        /// <summary>
        /// Reloads the machine-operation list, which SetContextMenuEnableStatus uses to decide
        /// whether pasting is allowed.
        /// </summary>
        private void SelectedMachineOperationStandardCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.MachineOperations.Value = null;
            this.GetMachineOperations();
        }

        /// <summary>
        /// Maps each stored year/month/revision row into a YearsListViewModel. Those three values
        /// are later passed as separate keys to every query and load.
        /// </summary>
        private void GetMachineOperationYears()
        {
            var models = new MachineOperationModel();
            this.MachineOperationYears.Value = models.GetMachineOperationYears()
                .Select(x => new YearsListViewModel(x.MachineOperationYear,
                    x.MachineOperationMonth,
                    x.MachineOperationRevision))
                .ToList();
        }

        private void GetMachineOperationOrdererCategories()
        {
            // Queries need a full year key, so a cleared year leaves the orderer list null.
            if (this.SelectedMachineOperationYears.Value == null) return;

            var models = new MachineOperationModel();
            this.MachineOperationOrdererCategories.Value =
                models.GetMachineOperationOrdererCategories(this.SelectedMachineOperationYears.Value.Year,
                    this.SelectedMachineOperationYears.Value.Month,
                    this.SelectedMachineOperationYears.Value.Revision)
                .Select(x => new KeyValueListViewModel(
                    key: x.MachineOperationOrdererCategoryCode,
                    value: x.MachineOperationOrdererCategoryName)).ToList();
        }

        /// <summary>
        /// Requires both upper selections, because the query is keyed by year, month, revision and
        /// orderer category code.
        /// </summary>
        private void GetMachineOperationStandardCategories()
        {
            if (this.SelectedMachineOperationYears.Value == null) return;
            if (this.SelectedMachineOperationOrdererCategory.Value == null) return;

            var models = new MachineOperationModel();
            this.MachineOperationStandardCategories.Value =
                models.GetMachineOperationStandardCategories(this.SelectedMachineOperationYears.Value.Year,
                    this.SelectedMachineOperationYears.Value.Month,
                    this.SelectedMachineOperationYears.Value.Revision,
                    this.SelectedMachineOperationOrdererCategory.Value.Key)
                .Select(x => new KeyValueListViewModel(
                    key: x.MachineOperationStandardCategoryCode,
                    value: x.MachineOperationStandardCategoryName)).ToList();
        }

        /// <summary>
        /// Requires all three selections. The result becomes the list of operations already
        /// registered under that combination.
        /// </summary>
        private void GetMachineOperations()
        {
            if (this.SelectedMachineOperationYears.Value == null) return;
            if (this.SelectedMachineOperationOrdererCategory.Value == null) return;
            if (this.SelectedMachineOperationStandardCategory.Value == null) return;

            var models = new MachineOperationModel();
            this.MachineOperations.Value =
                models.GetMachineOperations(this.SelectedMachineOperationYears.Value.Year,
                    this.SelectedMachineOperationYears.Value.Month,
                    this.SelectedMachineOperationYears.Value.Revision,
                    this.SelectedMachineOperationOrdererCategory.Value.Key,
                    this.SelectedMachineOperationStandardCategory.Value.Key)
                .Select(x => new KeyValueListViewModel(
                    key: x.MachineOperationCode,
                    value: x.MachineOperationName)).ToList();
        }

        /// <summary>
        /// 機械稼動Excelファイルの参照
        /// </summary>
        private void ReferenceExcelFileMachineOperation()
        {
            var ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Title = "ファイル選択";
            // The starting folder comes from the ExcelConfiguration singleton.
            ofd.InitialDirectory = Configurations.ExcelConfiguration.GetInstance().InitialDirectory;
            // FilterIndex is 1-based, so the .xlsx filter is preselected rather than All Files.
            ofd.FilterIndex = 1;
            ofd.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            ofd.Multiselect = true;

            // ShowDialog returns a nullable bool. Comparing it to true treats Cancel (false) and
            // null the same way, so the list stays unchanged.
            if (ofd.ShowDialog() == true)
            {
                // A new list is built instead of adding to the existing one, so the property gets
                // a new reference and raises a change. That change re-evaluates the Exclude and
                // Execute enable state. Existing entries are rebuilt from their Path only.
                var currentPathViewModels = new List<PathListViewModel>();
                if (this.MachineOperationFilePaths.Value != null)
                {
                    foreach (var path in this.MachineOperationFilePaths.Value)
                        currentPathViewModels.Add(new PathListViewModel(path.Path));
                }

                // Names are appended without checking for duplicates, so choosing a file that is
                // already listed adds it a second time.
                foreach (var filename in ofd.FileNames)
                    currentPathViewModels.Add(new PathListViewModel(filename));

                this.MachineOperationFilePaths.Value = currentPathViewModels;
            }
        }

        /// <summary>
        /// 機械稼動Excelファイルの除外
        /// </summary>
        private void ExcludeExcelFileMachineOperation()
        {
            // Keeps only the entries that are not ticked. For example, three files with two
            // selected leave one. Selecting all of them leaves an empty list, which disables
            // Exclude and Execute.
            var newMachineOperationFilePaths = new List<PathListViewModel>();
            foreach (var item in this.MachineOperationFilePaths.Value)
            {
                if (!item.IsSelected)
                {
                    newMachineOperationFilePaths.Add(item);
                }
            }
            this.MachineOperationFilePaths.Value = newMachineOperationFilePaths;
        }

        /// <summary>
        /// 戻る
        /// </summary>
        private void Return()
        {
            // Clears KeepAlive before asking Prism to show MainMenuView in MainRegion.
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// 取込み
        /// </summary>
        private void Execute()
        {
            try
            {
                // The .Value dereferences depend on ExecuteCommand being enabled only when all
                // three selections are non-null and the path list is non-empty.
                var model = new LoadMachineOperationModel(
                    this.SelectedMachineOperationYears.Value.Year,
                    this.SelectedMachineOperationYears.Value.Month,
                    this.SelectedMachineOperationYears.Value.Revision,
                    this.SelectedMachineOperationOrdererCategory.Value.Key,
                    this.SelectedMachineOperationStandardCategory.Value.Key,
                    this.MachineOperationFilePaths.Value.Select(x => x.Path).ToList(),
                    this.ExcelVersion.GetVersion(),
                    DataStore.Models.DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

                // The load goes through the base class's static duplicate-checking routine rather
                // than being run directly on the model.
                BaseDuplicateCheckableViewModel.LoadWithDuplicateCheck(model);

                // Refreshes the registered-operation list so it and the paste enable rule reflect
                // the rows just loaded.
                this.GetMachineOperations();

                var mboxView = new MessageBoxView("Privizo", "正常に終了しました");
                mboxView.ShowDialog();
            }
            catch (System.Exception e)
            {
                var mboxView = new MessageBoxView("Privizo", e.Message);
                mboxView.ShowDialog();
            }
        }

        /// <summary>
        /// コンテキストメニューの使用可能状態を設定する
        /// </summary>
        private void SetContextMenuEnableStatus()
        {
            // 「コピー」は基準分類が選択されていれば使用可能
            if (this.SelectedMachineOperationStandardCategory.Value != null)
            {
                // The cascade only allows a standard category once the year and orderer category
                // are set, so this one check also covers the other two values Copy reads.
                this.RpIsEnabledContextMenuCopy.Value = true;
            }
            else
            {
                this.RpIsEnabledContextMenuCopy.Value = false;
            }
            // 「貼り付け」はコピーデータがあり、基準分類が選択され、かつ機械稼動が未登録の場合のみ使用可能
            if (this.RpCopyDataText.Value != string.Empty
                && this.SelectedMachineOperationStandardCategory.Value != null
                && !this.MachineOperations.Value.Any()
                )
            {
                // Pasting is offered only into a target that has no machine operations yet. This
                // runs each time the context menu opens, so it reflects the selections at that
                // moment.
                this.RpIsEnabledContextMenuPaste.Value = true;
            }
            else
            {
                this.RpIsEnabledContextMenuPaste.Value = false;
            }
        }

        /// <summary>
        /// コピー
        /// </summary>
        private void Copy()
        {
            // Copies the selected year view model itself plus the two category codes. The standard
            // category's display text is kept for Paste's confirmation message.
            this.CopyData.Years = this.SelectedMachineOperationYears.Value;
            this.CopyData.MachineOperationOrdererCategoryCode = this.SelectedMachineOperationOrdererCategory.Value.Key;
            this.CopyData.MachineOperationStandardCategoryCode = this.SelectedMachineOperationStandardCategory.Value.Key;
            this.CopyData.MachineOperationStandardCategoryDisplayKeyValue = this.SelectedMachineOperationStandardCategory.Value.DisplayKeyValue;

            // This text is shown to the user and also marks CopyData as filled.
            this.RpCopyDataText.Value = "コピー中データ  "
                + this.SelectedMachineOperationYears.Value.DisplayYears
                + "  /  "
                + this.SelectedMachineOperationOrdererCategory.Value.DisplayKeyValue
                + "  /  "
                + this.SelectedMachineOperationStandardCategory.Value.DisplayKeyValue
                ;
        }

        /// <summary>
        /// 貼り付け
        /// </summary>
        private void Paste()
        {
            // A mismatched standard category code is allowed only after confirmation. Matching
            // codes skip the prompt.
            if (this.SelectedMachineOperationStandardCategory.Value.Key != this.CopyData.MachineOperationStandardCategoryCode)
            {
                // 基準分類コードが異なる場合は確認メッセージを表示
                string msg = "コピー元と貼り付け先で基準分類コードが異なります。本当に実行しますか？\n\n"
                    + "コピー元       " + this.CopyData.MachineOperationStandardCategoryDisplayKeyValue + "\n"
                    + "貼り付け先  " + this.SelectedMachineOperationStandardCategory.Value.DisplayKeyValue
                    ;
                var yesNoMboxView = new YesNoMessageBoxView("Privizo", msg);
                yesNoMboxView.ShowDialog();
                // Closing the dialog or answering anything other than Yes cancels the paste
                // without changes.
                if (yesNoMboxView.MessageBoxResult != MessageBoxResult.Yes) return;
            }

            try
            {
                // This constructor takes the five source keys from CopyData, then the five target
                // keys from the current selections, then the user code.
                var model = new LoadMachineOperationModel(
                    this.CopyData.Years.Year,
                    this.CopyData.Years.Month,
                    this.CopyData.Years.Revision,
                    this.CopyData.MachineOperationOrdererCategoryCode,
                    this.CopyData.MachineOperationStandardCategoryCode,
                    this.SelectedMachineOperationYears.Value.Year,
                    this.SelectedMachineOperationYears.Value.Month,
                    this.SelectedMachineOperationYears.Value.Revision,
                    this.SelectedMachineOperationOrdererCategory.Value.Key,
                    this.SelectedMachineOperationStandardCategory.Value.Key,
                    DataStore.Models.DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode
                    );

                // Duplicate copies the source combination's data into the target. The list is then
                // reloaded so the pasted rows appear and pasting into that target is disabled from
                // then on.
                model.Duplicate();

                this.GetMachineOperations();

                var mboxView = new MessageBoxView("Privizo", "正常に終了しました");
                mboxView.ShowDialog();
            }
            catch (System.Exception e)
            {
                var mboxView = new MessageBoxView("Privizo", e.Message);
                mboxView.ShowDialog();
            }
        }

        /// <summary>
        /// Holds the source side of a copy: the full year view model, which supplies year, month
        /// and revision, plus the two category codes and the standard category's display text for
        /// the mismatch prompt.
        /// </summary>
        public struct CopyDatasStruct
        {
            public YearsListViewModel Years;
            public string MachineOperationOrdererCategoryCode;
            public string MachineOperationStandardCategoryCode;
            public string MachineOperationStandardCategoryDisplayKeyValue;
        }
    }
}
