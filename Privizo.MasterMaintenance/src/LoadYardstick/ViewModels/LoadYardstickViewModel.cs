/*
 * Drives a screen that loads yardstick data from Excel files into a chosen year/month/revision,
 * orderer category and standard category, or copies one such selection's data to another. The
 * three selections cascade: picking a year refills the orderer categories, picking an orderer
 * category refills the standard categories, and picking a standard category refills the yardstick
 * list, each step clearing everything below it first. The execute command builds a
 * LoadYardstickModel from the selections and file paths and passes it to the base class's
 * LoadWithDuplicateCheck. Copy stores the current selection in CopyData, and Paste later calls
 * Duplicate from that stored source to the current selection. Errors from either path are shown in
 * a message box and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.Models;

namespace Privizo.MasterMaintenance.Pages.LoadYardstick.ViewModels
{
	/// <summary>
	/// 旧システムからの基準・予定工数情報反映画面 ViewModel
	/// </summary>
	class LoadYardstickViewModel : BaseDuplicateCheckableViewModel
	{
		/// <summary>
		/// 「ファイルの参照」ボタンを押したときのコマンドプロパティ
		/// </summary>
		public ReactiveCommand ReferenceExcelFileYardstickCommand { get; private set; }

		/// <summary>
		/// 「ファイルの除外」ボタンを押したときのコマンドプロパティ
		/// </summary>
		public ReactiveCommand ExcludeExcelFileYardstickCommand { get; private set; }

		/// <summary>
		/// 「戻る」ボタンを押したときのコマンドプロパティ
		/// </summary>
		public ReactiveCommand ReturnCommand { get; private set; }

		/// <summary>
		/// 「反映」ボタンを押したときのコマンドプロパティ
		/// </summary>
		public ReactiveCommand ExecuteCommand { get; private set; }

		/// <summary>
		/// コンテキストメニューを開いたときのコマンドプロパティ
		/// </summary>
		public ReactiveCommand RcContextMenuOpeningCommand { get; private set; }

		/// <summary>
		/// コンテキストメニューの「コピー」を押した時のコマンドプロパティ
		/// </summary>
		public ReactiveCommand RcCopyCommand { get; private set; }

		/// <summary>
		/// コンテキストメニューの「貼り付け」を押した時のコマンドプロパティ
		/// </summary>
		public ReactiveCommand RcPasteCommand { get; private set; }

		/// <summary>
		/// 年月コンボボックスのリストのコレクション
		/// </summary>
		public ReactiveProperty<List<YearsListViewModel>> YardstickYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

		/// <summary>
		/// 年月コンボボックスで選択した値
		/// </summary>
		public ReactiveProperty<YearsListViewModel> SelectedYardstickYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

		/// <summary>
		/// 発注者分類コンボボックスのリストのコレクション
		/// </summary>
		public ReactiveProperty<List<KeyValueListViewModel>> YardstickOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

		/// <summary>
		/// 発注者分類コンボボックスで選択した値
		/// </summary>
		public ReactiveProperty<KeyValueListViewModel> SelectedYardstickOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

		/// <summary>
		/// 基準分類コンボボックスのリストのコレクション
		/// </summary>
		public ReactiveProperty<List<KeyValueListViewModel>> YardstickStandardCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

		/// <summary>
		/// 基準分類コンボボックスで選択した値
		/// </summary>
		public ReactiveProperty<KeyValueListViewModel> SelectedYardstickStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

		/// <summary>
		/// 基準・予定工数リストボックスのリストのコレクション
		/// </summary>
		public ReactiveProperty<List<KeyValueListViewModel>> Yardsticks { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

		/// <summary>
		/// 基準・予定工数Excelファイルパスリストボックスのリストのコレクション
		/// </summary>
		public ReactiveProperty<List<PathListViewModel>> YardstickFilePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();

		/// <summary>
		/// Excelバージョン
		/// </summary>
		public ExcelVersionViewModel<YardstickExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<YardstickExcelVersion>();

		/// <summary>
		/// コンテキストメニュー「コピー」有効状態プロパティ
		/// </summary>
		public ReactivePropertySlim<bool> RpIsEnabledContextMenuCopy { get; private set; } = new ReactivePropertySlim<bool>(false);

		/// <summary>
		/// コンテキストメニュー「貼り付け」有効状態プロパティ
		/// </summary>
		public ReactivePropertySlim<bool> RpIsEnabledContextMenuPaste { get; private set; } = new ReactivePropertySlim<bool>(false);

		/// <summary>
		/// コピーしたデータを貼り付けるボタンの文字列
		/// </summary>
		public ReactivePropertySlim<string> RpCopyDataText { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// コピーしたデータを貼り付けるためのデータを保持する構造体
		/// </summary>
		public struct CopyDatasStruct
		{
			/// <summary>
			/// Years keeps the whole selected item so Paste can read its year, month and revision;
			/// the two codes are the Key values of the selected categories.
			/// </summary>
			public YearsListViewModel Years;
			public string YardstickOrdererCategoryCode;
			public string YardstickStandardCategoryCode;
			/// <summary>
			/// Kept only so Paste can show the source category in its mismatch confirmation.
			/// </summary>
			public string YardstickStandardCategoryDisplayKeyValue;
		}
		/// <summary>
		/// Starts with every field null and is filled only by Copy; Paste relies on RpCopyDataText
		/// being non-empty (set only in Copy) to know this holds real data.
		/// </summary>
		private CopyDatasStruct CopyData;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="regionManager">リージョンのナビゲートに使用する</param>
		public LoadYardstickViewModel(IRegionManager regionManager) : base(regionManager)
		{
			// コマンドバインディング
			ReferenceExcelFileYardstickCommand = new ReactiveCommand();
			ReferenceExcelFileYardstickCommand.Subscribe(_ => ReferenceExcelFileYardstick());
			// Enabled only while the path list has at least one entry; the condition is
			// re-evaluated when Value is assigned, which is why the reference and exclude handlers
			// replace the list instead of changing it in place.
			ExcludeExcelFileYardstickCommand = YardstickFilePaths.Select(x => x != null && x.Count > 0).ToReactiveCommand();
			ExcludeExcelFileYardstickCommand.Subscribe(_ => ExcludeExcelFileYardstick());
			ReturnCommand = new ReactiveCommand();
			ReturnCommand.Subscribe(_ => Return());
			// Combines five conditions, so the command is enabled only when all three selections
			// are non-null, at least one file is listed and the Excel version reports ready.
			ExecuteCommand = SelectedYardstickYears.Select(x => x != null).CombineLatest(
				SelectedYardstickOrdererCategory.Select(x => x != null),
				SelectedYardstickStandardCategory.Select(x => x != null),
				YardstickFilePaths.Select(x => x != null && x.Count > 0),
				ExcelVersion.RpIsPrepared.Select(x => x),
				(w, x, y, z, e) => w && x && y && z && e).ToReactiveCommand();
			ExecuteCommand.Subscribe(_ => Execute());
			// These handlers drive the cascade; each fires when the property's Value changes.
			SelectedYardstickYears.PropertyChanged += SelectedYardstickYears_PropertyChanged;
			SelectedYardstickOrdererCategory.PropertyChanged += SelectedYardstickOrdererCategory_PropertyChanged;
			SelectedYardstickStandardCategory.PropertyChanged += SelectedYardstickStandardCategory_PropertyChanged;
            RcContextMenuOpeningCommand = new ReactiveCommand();
            RcContextMenuOpeningCommand.Subscribe(_ => SetContextMenuEnableStatus());
            RcCopyCommand = new ReactiveCommand();
            RcCopyCommand.Subscribe(_ => Copy());
            RcPasteCommand = new ReactiveCommand();
            RcPasteCommand.Subscribe(_ => Paste());

            // Only the year list is filled at start; the lower lists stay null until a selection
            // is made.
            GetYardstickYears();
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~LoadYardstickViewModel()
		{
			// Detaches the cascade handlers from this instance's own properties.
			SelectedYardstickYears.PropertyChanged -= SelectedYardstickYears_PropertyChanged;
			SelectedYardstickOrdererCategory.PropertyChanged -= SelectedYardstickOrdererCategory_PropertyChanged;
			SelectedYardstickStandardCategory.PropertyChanged -= SelectedYardstickStandardCategory_PropertyChanged;
		}

		/// <summary>
		/// 年月コンボボックスの値が変更された場合に、発注者分類コンボボックス以下を再設定する
		/// </summary>
		/// <param name="sender">イベントの発行元 年月コンボボックスのプロパティ</param>
		/// <param name="e">イベント発生情報</param>
		private void SelectedYardstickYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Lower lists are cleared before refetching so stale entries never sit under a new
			// year. Setting SelectedYardstickOrdererCategory to null (if it held a value) also
			// fires its handler, which clears again and calls GetYardstickStandardCategories,
			// which then returns early because the orderer selection is now null.
			YardstickOrdererCategories.Value = null;
			SelectedYardstickOrdererCategory.Value = null;
			YardstickStandardCategories.Value = null;
			SelectedYardstickStandardCategory.Value = null;
			Yardsticks.Value = null;
			// Returns without filling anything if the year selection was just cleared to null.
			GetYardstickOrdererCategories();
		}

		/// <summary>
		/// 発注者分類コンボボックスの値が変更された場合に、基準分類コンボボックス以下を再設定する
		/// </summary>
		/// <param name="sender">イベントの発行元 発注者分類コンボボックスのプロパティ</param>
		/// <param name="e">イベント発生情報</param>
		private void SelectedYardstickOrdererCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			YardstickStandardCategories.Value = null;
			SelectedYardstickStandardCategory.Value = null;
			Yardsticks.Value = null;
			GetYardstickStandardCategories();
		}

		/// <summary>
		/// 基準分類コンボボックスの値が変更された場合に、基準・予定工数リストボックスを再設定する
		/// </summary>
		/// <param name="sender">イベントの発行元 基準分類コンボボックスのプロパティ</param>
		/// <param name="e">イベント発生情報</param>
		private void SelectedYardstickStandardCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Yardsticks.Value = null;
			GetYardsticks();
		}

		/// <summary>
		/// 年月コンボボックスのリストを取得する
		/// </summary>
		private void GetYardstickYears()
		{
			YardstickModel model = new YardstickModel();
			// Each year row becomes one combo item carrying its year, month and revision.
			YardstickYears.Value = model.GetYardstickYears().Select(x => new YearsListViewModel(x.YardstickYear, x.YardstickMonth, x.YardstickRevision)).ToList();
		}

		/// <summary>
		/// 発注者分類コンボボックスのリストを取得する
		/// </summary>
		private void GetYardstickOrdererCategories()
		{
			// The year selection can be null when it is cleared, so the query is skipped and the
			// list stays null.
			if (SelectedYardstickYears.Value == null)
			{
				return;
			}

			YardstickModel model = new YardstickModel();
			YardstickOrdererCategories.Value = model.GetYardstickOrdererCategories(
				SelectedYardstickYears.Value.Year,
				SelectedYardstickYears.Value.Month,
				SelectedYardstickYears.Value.Revision).Select(x => new KeyValueListViewModel(
					x.YardstickOrdererCategoryCode,
					x.YardstickOrdererCategoryName)).ToList();
		}

		/// <summary>
		/// 基準分類コンボボックスのリストを取得する
		/// </summary>
		private void GetYardstickStandardCategories()
		{
			// Both upper selections must be present, because the query is keyed by year, month,
			// revision and orderer category.
			if (SelectedYardstickYears.Value == null)
			{
				return;
			}
			if (SelectedYardstickOrdererCategory.Value == null)
			{
				return;
			}

			YardstickModel model = new YardstickModel();
			YardstickStandardCategories.Value = model.GetYardstickStandardCategories(
				SelectedYardstickYears.Value.Year,
				SelectedYardstickYears.Value.Month,
				SelectedYardstickYears.Value.Revision,
				SelectedYardstickOrdererCategory.Value.Key).Select(x => new KeyValueListViewModel(
					x.YardstickStandardCategoryCode,
					x.YardstickStandardCategoryName)).ToList();
		}

		/// <summary>
		/// 基準・予定工数リストボックスのリストを取得する
		/// </summary>
		private void GetYardsticks()
		{
			// All three selections are required; the yardstick query uses all five keys.
			if (SelectedYardstickYears.Value == null)
			{
				return;
			}
			if (SelectedYardstickOrdererCategory.Value == null)
			{
				return;
			}
			if (SelectedYardstickStandardCategory.Value == null)
			{
				return;
			}

			YardstickModel model = new YardstickModel();
			Yardsticks.Value = model.GetYardsticks(
				SelectedYardstickYears.Value.Year,
				SelectedYardstickYears.Value.Month,
				SelectedYardstickYears.Value.Revision,
				SelectedYardstickOrdererCategory.Value.Key,
				SelectedYardstickStandardCategory.Value.Key).Select(x => new KeyValueListViewModel(
					x.YardstickCode,
					x.YardstickName)).ToList();
		}

		/// <summary>
		/// 「ファイルの参照」ボタンのイベント
		/// </summary>
		private void ReferenceExcelFileYardstick()
		{
			// Multiselect lets one pick add several files at once; the initial folder comes from
			// the shared Excel configuration.
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Title = "ファイル選択";
			dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
			dialog.FilterIndex = 1;
			dialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
			dialog.Multiselect = true;

			// Cancelling the dialog leaves the current list untouched.
			if (dialog.ShowDialog() == true)
			{
				// The result is the old paths followed by the newly picked ones. New items are
				// built from the paths alone, and picked files are not checked against the list,
				// so choosing the same file twice lists it twice.
				List<PathListViewModel> viewModels = new List<PathListViewModel>();

				if (YardstickFilePaths.Value != null)
				{
					foreach (PathListViewModel filePath in YardstickFilePaths.Value)
					{
						viewModels.Add(new PathListViewModel(filePath.Path));
					}
				}

				foreach (var fileName in dialog.FileNames)
				{
					viewModels.Add(new PathListViewModel(fileName));
				}

				// Assigning a new list re-evaluates the enabled state of the exclude and execute
				// commands.
				YardstickFilePaths.Value = viewModels;
			}
		}

		/// <summary>
		/// 「ファイルの除外」ボタンのイベント
		/// ファイル名のリストボックスで選択されているものが除外される
		/// </summary>
		private void ExcludeExcelFileYardstick()
		{
			List<PathListViewModel> viewModels = new List<PathListViewModel>();

			// Value is not null here because the command is enabled only when the list has
			// entries. Every item the user marked is dropped; if all are marked, the empty list
			// disables both commands.
			foreach (PathListViewModel x in YardstickFilePaths.Value)
			{
				if (x.IsSelected == false)
				{
					viewModels.Add(x);
				}
			}

			YardstickFilePaths.Value = viewModels;
		}

		/// <summary>
		/// 「戻る」ボタンのイベント
		/// </summary>
		private void Return()
		{
			KeepAlive = false;
			RegionManager.RequestNavigate("MainRegion", "MainMenuView");
		}

		/// <summary>
		/// 「反映」ボタンのイベント
		/// </summary>
		private void Execute()
		{
			try
			{
				// The selections and path list are non-null because ExecuteCommand is enabled only
				// when all of them are set. Paths are passed in list order.
				LoadYardstickModel model = new LoadYardstickModel(
					SelectedYardstickYears.Value.Year,
					SelectedYardstickYears.Value.Month,
					SelectedYardstickYears.Value.Revision,
					SelectedYardstickOrdererCategory.Value.Key,
					SelectedYardstickStandardCategory.Value.Key,
					YardstickFilePaths.Value.Select(x => x.Path).ToList(),
					ExcelVersion.GetVersion(),
					DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

				// Refetching afterwards makes the newly loaded yardsticks appear in the list; the
				// success message is reached only if nothing threw.
				LoadWithDuplicateCheck(model);
				GetYardsticks();
				MessageBoxView messageBox = new MessageBoxView("Privizo", "正常に終了しました");
				messageBox.ShowDialog();
			}
			catch (System.Exception ex)
			{
				// Any failure from building the model, loading or refreshing ends here, and only
				// its message is shown.
				MessageBoxView messageBox = new MessageBoxView("Privizo", ex.Message);
				messageBox.ShowDialog();
			}
		}

        /// <summary>
        /// 画面のコンテキストメニューの有効状態を設定する
        /// </summary>
        private void SetContextMenuEnableStatus()
        {
            // Copying needs a standard category selected; by the cascade, year and orderer
            // category are then also set.
            if (SelectedYardstickStandardCategory.Value != null)
            {
                RpIsEnabledContextMenuCopy.Value = true;
            }
            else
            {
                RpIsEnabledContextMenuCopy.Value = false;
            }

            // Paste is offered only after a Copy, with a target standard category selected and an
            // empty yardstick list for it, so it never writes into a category that already has
            // data. The && short-circuits, so Any() runs only once a standard category is
            // selected, after GetYardsticks has filled the list for it.
            if (RpCopyDataText.Value != string.Empty && SelectedYardstickStandardCategory.Value != null && Yardsticks.Value.Any() == false)
            {
                RpIsEnabledContextMenuPaste.Value = true;
            }
            else
            {
                RpIsEnabledContextMenuPaste.Value = false;
            }
        }

        /// <summary>
        /// 画面のコンテキストメニュー「コピー」ボタンイベント
        /// </summary>
        private void Copy()
        {
            // Reached only from the enabled menu item, so all three selections are non-null.
            CopyData.Years = SelectedYardstickYears.Value;
            CopyData.YardstickOrdererCategoryCode = SelectedYardstickOrdererCategory.Value.Key;
            CopyData.YardstickStandardCategoryCode = SelectedYardstickStandardCategory.Value.Key;
            CopyData.YardstickStandardCategoryDisplayKeyValue = SelectedYardstickStandardCategory.Value.DisplayKeyValue;
            // Builds the label from the year display text and the two category display texts, each
            // separated by "  /  ".
            RpCopyDataText.Value = "コピー中データ  " + SelectedYardstickYears.Value.DisplayYears + "  /  " + SelectedYardstickOrdererCategory.Value.DisplayKeyValue + "  /  " + SelectedYardstickStandardCategory.Value.DisplayKeyValue;
        }

        /// <summary>
        /// 画面のコンテキストメニュー「貼り付け」ボタンイベント
        /// </summary>
        private void Paste()
        {
            // Only a differing standard category code triggers confirmation; a differing year or
            // orderer category is pasted without asking.
            if (SelectedYardstickStandardCategory.Value.Key != CopyData.YardstickStandardCategoryCode)
            {
                YesNoMessageBoxView YesNoMessageBox = new YesNoMessageBoxView("Privizo", "コピー元と貼り付け先で基準分類コードが異なります。本当に実行しますか？"
                    + "\n\nコピー元       " + CopyData.YardstickStandardCategoryDisplayKeyValue
                    + "\n貼り付け先  " + SelectedYardstickStandardCategory.Value.DisplayKeyValue);
                YesNoMessageBox.ShowDialog();

                // Any answer other than Yes, including closing the box, cancels the paste.
                if (YesNoMessageBox.MessageBoxResult != System.Windows.MessageBoxResult.Yes)
                {
                    return;
                }
            }

            try
            {
                // The first five arguments identify the copied source and the next five the
                // current target, followed by the user code.
                LoadYardstickModel model = new LoadYardstickModel(
                    CopyData.Years.Year,
                    CopyData.Years.Month,
                    CopyData.Years.Revision,
                    CopyData.YardstickOrdererCategoryCode,
                    CopyData.YardstickStandardCategoryCode,
                    SelectedYardstickYears.Value.Year,
                    SelectedYardstickYears.Value.Month,
                    SelectedYardstickYears.Value.Revision,
                    SelectedYardstickOrdererCategory.Value.Key,
                    SelectedYardstickStandardCategory.Value.Key,
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

                // Duplicate copies the source data into the target, and the list is then refetched
                // so the pasted yardsticks are shown.
                model.Duplicate();
                GetYardsticks();
                MessageBoxView messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (System.Exception ex)
            {
                MessageBoxView messageBox = new MessageBoxView("Privizo", ex.Message);
                messageBox.ShowDialog();
            }
        }
    }
}
