/*
 * A page view model where the user picks a year/month/revision entry and a district, chooses one
 * category text file and one or more Excel files, and passes them to LoadModel.Load. The
 * constructor wires each command to a private handler. It builds ExecuteCommand so that it is
 * enabled only while all five input conditions hold. Changing the selected year reloads the
 * district list through the PropertyChanged handler. Every master-table read and write creates a
 * new ERAMachineLossModel, then reloads the affected lists and sets a selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.CreateDistrict.Views;
using Privizo.MasterMaintenance.Windows.CreateYears.Views;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.LoadERAMachineLoss.ViewModels {
	/// <summary>
	/// ERA機器くずし育成載荷 ViewModel
	/// </summary>
	class LoadERAMachineLossViewModel : IRegionMemberLifetime {
		public IRegionManager RegionManager { get; set; }
		/// <summary>
		/// Stays true so the region keeps this view and its selections between navigations; Return
		/// clears it so the view is dropped on leaving.
		/// </summary>
		public bool KeepAlive { get; set; } = true;
		public ReactiveCommand EntryERAMachineLossYearsCommand { get; } = new ReactiveCommand();
		public ReactiveCommand DeleteERAMachineLossYearsCommand { get; } = new ReactiveCommand();
		public ReactiveCommand EntryERAMachineLossDistrictCommand { get; } = new ReactiveCommand();
		public ReactiveCommand DeleteERAMachineLossDistrictCommand { get; } = new ReactiveCommand();
		public ReactiveCommand ReferenceCSVFileERAMachineLossCategoryCommand { get; } = new ReactiveCommand();
		public ReactiveCommand ReferenceCSVFileERAMachineLossCommand { get; } = new ReactiveCommand();
		public ReactiveCommand RemoveCSVFileERAMachineLossCommand { get; } = new ReactiveCommand();
		public ReactiveCommand ReturnCommand { get; } = new ReactiveCommand();
		/// <summary>
		/// Has no initializer because its can-execute state comes from the other properties, so it
		/// can only be built in the constructor.
		/// </summary>
		public ReactiveCommand ExecuteCommand { get; }
		/// <summary>
		/// Set by Unity property injection after the constructor runs, so it must not be used
		/// during construction; only Execute reads it.
		/// </summary>
		[Dependency]
		public LoadERAMachineLossModel LoadModel { get; set; }
		public ReactiveProperty<List<YearsListViewModel>> ERAMachineLossYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
		public ReactiveProperty<YearsListViewModel> SelectedERAMachineLossYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
		public ReactiveProperty<List<KeyValueListViewModel>> ERAMachineLossDistricts { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
		public ReactiveProperty<KeyValueListViewModel> SelectedERAMachineLossDistrict { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
		public ReactiveProperty<PathListViewModel> ERAMachineLossCategoryPath { get; private set; } = new ReactiveProperty<PathListViewModel>();
		public ReactiveProperty<List<PathListViewModel>> ERAMachineLossPaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();
		public ExcelVersionViewModel<ExcelVersions.ERAMachineLossExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ExcelVersions.ERAMachineLossExcelVersion>();

		public LoadERAMachineLossViewModel(IRegionManager regionManager) {
			RegionManager = regionManager;

			EntryERAMachineLossYearsCommand.Subscribe(EntryERAMachineLossYears);
			DeleteERAMachineLossYearsCommand.Subscribe(DeleteERAMachineLossYears);
			EntryERAMachineLossDistrictCommand.Subscribe(EntryERAMachineLossDistrict);
			DeleteERAMachineLossDistrictCommand.Subscribe(DeleteERAMachineLossDistrict);
			ReferenceCSVFileERAMachineLossCategoryCommand.Subscribe(ReferenceCSVFileERAMachineLossCategory);
			ReferenceCSVFileERAMachineLossCommand.Subscribe(ReferenceCSVFileERAMachineLoss);
			RemoveCSVFileERAMachineLossCommand.Subscribe(RemoveCSVFileERAMachineLoss);
			ReturnCommand.Subscribe(Return);
			// CombineLatest emits true only when the latest value of every stream is true. For
			// example, with a year, district and category file chosen but an empty Excel list,
			// Count is 0 and the command stays disabled. A category path that is an empty string
			// also counts as missing.
			ExecuteCommand = new[] {
				SelectedERAMachineLossYears.Select(x => x != null),
				SelectedERAMachineLossDistrict.Select(x => x != null),
				ERAMachineLossCategoryPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
				ERAMachineLossPaths.Select(x => x != null && x.Count > 0),
				ExcelVersion.RpIsPrepared.Select(x => x)
			}
			.CombineLatest(w => w.All(x => x))
			.ToReactiveCommand();
			ExecuteCommand.Subscribe(Execute);

			// Hooked before the first load so that any later change to the selected year refreshes
			// the districts.
			SelectedERAMachineLossYears.PropertyChanged += SelectedERAMachineLossYears_PropertyChanged;
			// Fills only the year list and sets no selection, so no districts are loaded until the
			// user picks a year.
			GetERAMachineLossYears();
		}

		/// <summary>
		/// 選択年度 プロパティ変更通知
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SelectedERAMachineLossYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			GetERAMachineLossDistricts();
		}

		/// <summary>
		/// ERA機器くずし育成年度登録
		/// </summary>
		private void EntryERAMachineLossYears() {
			var view = new CreateYearsView();
			// Runs only when the dialog returns true. After the insert, the list is reloaded and
			// the new row is found by year, month and revision. Setting it as the selection fires
			// the handler that loads its districts. If Find matches nothing, the selection becomes
			// null.
			if (view.ShowDialog() == true) {
				var model = new ERAMachineLossModel();
				// Year and month are stored as the strings of the combo boxes' selected values.
				var year = view.cbYears.SelectedValue.ToString();
				var month = view.cbMonths.SelectedValue.ToString();

				// 登録対象データを生成
				var entity = new ERAMachineLossYearsDBEntity();
				entity.ERAMachineLossYear = year;
				entity.ERAMachineLossMonth = month;
				// The revision comes from the model for this year and month. It is the third key
				// used to find the row again after the reload.
				entity.ERAMachineLossRevision = model.GetERAMachineLossYearsMaxRevision(year, month);		// リビジョンを取得して設定
				entity.Enabled = true;		// 有効
				entity.UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode;
				entity.UpdateTimestamp = DateTime.Now;

				// ERA機器くずし育成年度の登録
				model.EntryERAMachineLossYears(entity);

				// 再取得
				GetERAMachineLossYears();

				// 登録データを選択
				SelectedERAMachineLossYears.Value = ERAMachineLossYears.Value.Find(x =>
					x.Year == entity.ERAMachineLossYear &&
					x.Month == entity.ERAMachineLossMonth &&
					x.Revision == entity.ERAMachineLossRevision);
			}
		}

		/// <summary>
		/// ERA機器くずし育成年度削除
		/// </summary>
		private void DeleteERAMachineLossYears() {
			// Nothing to delete without a selection. Afterwards the first remaining row is
			// selected, or null when the list is empty; with null, the district reload returns
			// early and leaves the district list as it was.
			if (SelectedERAMachineLossYears.Value == null) {
				return;
			}
			// ERA機器くずし育成年度の削除
			new ERAMachineLossModel().DeleteERAMachineLossYears(
				SelectedERAMachineLossYears.Value.Year,
				SelectedERAMachineLossYears.Value.Month,
				SelectedERAMachineLossYears.Value.Revision
			);

			// 再取得
			GetERAMachineLossYears();

			// 最初のデータを選択
			SelectedERAMachineLossYears.Value = ERAMachineLossYears.Value.FirstOrDefault();
		}

		/// <summary>
		/// ERA機器くずし育成地方区分登録
		/// </summary>
		private void EntryERAMachineLossDistrict() {
			// A district is keyed by the selected year's year, month and revision, so a year must
			// be selected first.
			if (SelectedERAMachineLossYears.Value == null) {
				return;
			}
			var view = new CreateDistrictView();
			if (view.ShowDialog() == true) {
				var model = new ERAMachineLossModel();
				// Code and name are taken as raw text from the dialog's text boxes.
				var districtCode = view.txtDistrictCode.Text;
				var districtName = view.txtDistrictName.Text;

				// 登録対象データを生成
				var entity = new ERAMachineLossDistrictDBEntity();
				entity.ERAMachineLossYear = SelectedERAMachineLossYears.Value.Year;
				entity.ERAMachineLossMonth = SelectedERAMachineLossYears.Value.Month;
				entity.ERAMachineLossRevision = SelectedERAMachineLossYears.Value.Revision;
				entity.ERAMachineLossDistrictCode = districtCode;
				entity.ERAMachineLossDistrictName = districtName;
				entity.Enabled = true;        // 有効
				entity.UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode;
				entity.UpdateTimestamp = DateTime.Now;

				// ERA機器くずし育成地方区分の登録
				model.EntryERAMachineLossDistrict(entity);

				// 再取得
				GetERAMachineLossDistricts();

				// 登録データを選択
				SelectedERAMachineLossDistrict.Value = ERAMachineLossDistricts.Value.Find(x =>
					x.Key == entity.ERAMachineLossDistrictCode);
			}
		}

		/// <summary>
		/// ERA機器くずし育成地方区分削除
		/// </summary>
		private void DeleteERAMachineLossDistrict() {
			// Deletion needs both parts of the key: the selected year triple and the district
			// code.
			if (SelectedERAMachineLossYears.Value == null || SelectedERAMachineLossDistrict.Value == null) {
				return;
			}
			// ERA機器くずし育成地方区分の削除
			new ERAMachineLossModel().DeleteERAMachineLossDistrict(
				SelectedERAMachineLossYears.Value.Year,
				SelectedERAMachineLossYears.Value.Month,
				SelectedERAMachineLossYears.Value.Revision,
				SelectedERAMachineLossDistrict.Value.Key
			);

			// 再取得
			GetERAMachineLossYears();
			// The selected year object is kept after the year list is reloaded, so districts are
			// fetched again with its year, month and revision values.
			GetERAMachineLossDistricts();

			// 最初のデータを選択
			SelectedERAMachineLossDistrict.Value = ERAMachineLossDistricts.Value.FirstOrDefault();
		}

		/// <summary>
		/// ERA機器くずし育成区分指定ファイル参照イベント
		/// </summary>
		private void ReferenceCSVFileERAMachineLossCategory() {
			var dialog = new OpenFileDialog();
			dialog.Title = "ファイル選択";
			// The initial directory comes from CSVConfiguration. FilterIndex is 1-based, so the
			// .txt filter is preselected.
			dialog.InitialDirectory = CSVConfiguration.GetInstance().InitialDirectory;
			dialog.FilterIndex = 1;
			dialog.Filter = "CSVファイル(.txt)|*.txt|All Files (*.*)|*.*";
			dialog.Multiselect = false;
			if (dialog.ShowDialog() == true) {
				// Only one category file is held; a new choice replaces the previous one.
				ERAMachineLossCategoryPath.Value = new PathListViewModel(dialog.FileName);
			}
		}

		/// <summary>
		/// ERA機器くずし育成ファイル参照イベント
		/// </summary>
		private void ReferenceCSVFileERAMachineLoss() {
			var dialog = new OpenFileDialog();
			dialog.Title = "ファイル選択";
			dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
			dialog.FilterIndex = 1;
			dialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
			// Multiple files may be chosen, and they are appended to the existing list rather than
			// replacing it.
			dialog.Multiselect = true;
			if (dialog.ShowDialog() == true) {
				var list = new List<PathListViewModel>();
				// A new list is always assigned instead of adding to the old one, so the property
				// raises a change and Execute's condition is checked again. For example, 2
				// existing files plus 3 chosen gives 5 paths. A file chosen twice appears twice.
				if (ERAMachineLossPaths.Value != null) {
					foreach (var item in ERAMachineLossPaths.Value) {
						list.Add(new PathListViewModel(item.Path));
					}
				}
				foreach (var filename in dialog.FileNames) {
					list.Add(new PathListViewModel(filename));
				}
				ERAMachineLossPaths.Value = list;
			}
		}

		/// <summary>
		/// ERA機器くずし育成ファイル削除イベント
		/// </summary>
		private void RemoveCSVFileERAMachineLoss() {
			// Null here means no Excel file was ever added.
			if (ERAMachineLossPaths.Value == null) {
				return;     // ファイルの指定がない場合は処理を終了する
			}
			// Keeps only rows the user has not marked. For example, 5 rows with 2 selected leaves
			// 3. Removing every row leaves an empty list, which disables Execute.
			var list = new List<PathListViewModel>();
			foreach (var item in ERAMachineLossPaths.Value) {
				if (!item.IsSelected) {
					list.Add(item);
				}
			}
			ERAMachineLossPaths.Value = list;
		}

		/// <summary>
		/// 戻るイベント
		/// </summary>
		private void Return() {
			// Must be cleared before navigating so the region discards this view instead of
			// keeping it alive.
			KeepAlive = false;
			RegionManager.RequestNavigate("MainRegion", "MainMenuView");
		}

		/// <summary>
		/// ERA機器くずし育成実行イベント
		/// </summary>
		private void Execute() {
			try {
				// The can-execute conditions ensure the selections and paths are non-null here.
				// The success message appears only after Load returns; any exception skips it and
				// shows the exception message instead.
				LoadModel.Load(
					SelectedERAMachineLossYears.Value.Year,
					SelectedERAMachineLossYears.Value.Month,
					SelectedERAMachineLossYears.Value.Revision,
					SelectedERAMachineLossDistrict.Value.Key,
					ERAMachineLossCategoryPath.Value.Path,
					ERAMachineLossPaths.Value.Select(x => x.Path).ToList(),
					ExcelVersion.GetVersion(),
					DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);
				var win = new MessageBoxView("Privizo", "正常に終了しました");
				win.ShowDialog();
			} catch (Exception ex) {
				// Writes the full exception to the console, while the user sees only its message.
				Console.WriteLine(ex);
				var win = new MessageBoxView("Privizo", ex.Message);
				win.ShowDialog();
			}
		}

		/// <summary>
		/// ERA機器くずし育成年度取得
		/// </summary>
		private void GetERAMachineLossYears() {
			// Replaces the year list with items built from each entity's year, month and revision.
			// The current selection is left untouched.
			var model = new ERAMachineLossModel();
			ERAMachineLossYears.Value = model.GetERAMachineLossYears()
				.Select(x => new YearsListViewModel(x.ERAMachineLossYear, x.ERAMachineLossMonth, x.ERAMachineLossRevision)).ToList();
		}

		/// <summary>
		/// ERA機器くずし育成地方区分取得
		/// </summary>
		private void GetERAMachineLossDistricts() {
			// Without a selected year there is no key to query, so the district list is left
			// unchanged.
			if (SelectedERAMachineLossYears.Value == null) {
				return;
			}
			var model = new ERAMachineLossModel();
			ERAMachineLossDistricts.Value = model.GetERAMachineLossDistricts(
				SelectedERAMachineLossYears.Value.Year,
				SelectedERAMachineLossYears.Value.Month,
				SelectedERAMachineLossYears.Value.Revision
				).Select(x => new KeyValueListViewModel(x.ERAMachineLossDistrictCode, x.ERAMachineLossDistrictName)).ToList();
		}
	}
}
