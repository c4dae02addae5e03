/*
 * Drives a screen that gathers Excel files and passes them, with a chosen report period and
 * category, to a duplicate-checked load. Selection works as a cascade: a period change clears and
 * reloads categories, a category change reloads reports, and a report change reloads its
 * constitution list, with each handler nulling the downstream lists first. The file list is built
 * through a multi-select dialog and trimmed by removing checked entries. After a load, the report
 * list is refreshed and the outcome or error message appears in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Win32;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.LoadReport.ViewModels
{
	internal class LoadReportViewModel : BaseDuplicateCheckableViewModel
	{
		public ReactiveCommand ReferenceExcelFileReportCommand { get; private set; }

		public ReactiveCommand ExcludeExcelFileReportCommand { get; private set; }

		public ReactiveCommand ReturnCommand { get; private set; }

		public ReactiveCommand ExecuteCommand { get; private set; }

		public ReactiveProperty<List<YearsListViewModel>> ReportYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

		public ReactiveProperty<YearsListViewModel> SelectedReportYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

		public ReactiveProperty<List<KeyValueListViewModel>> ReportCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

		public ReactiveProperty<KeyValueListViewModel> SelectedReportCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

		public ReactiveProperty<List<PathListViewModel>> ReportFilePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();

		public ReactiveProperty<List<KeyValueListViewModel>> Reports { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

		public ReactiveProperty<KeyValueListViewModel> SelectedReport { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

		public ReactiveProperty<List<KeyValueListViewModel>> ReportConstitutions { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

		public ExcelVersionViewModel<ReportExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ReportExcelVersion>();

		public LoadReportViewModel(IRegionManager regionManager) : base(regionManager)
		{
			ReferenceExcelFileReportCommand = new ReactiveCommand();
			ReferenceExcelFileReportCommand.Subscribe(_ => ReferenceExcelFileReport());

			// Enabled only while the file list is non-null and non-empty; this works because every
			// edit assigns a new list to Value rather than mutating the old one.
			ExcludeExcelFileReportCommand = ReportFilePaths.Select(x => x != null && x.Count > 0).ToReactiveCommand();
			ExcludeExcelFileReportCommand.Subscribe(_ => ExcludeExcelFileReport());

			ReturnCommand = new ReactiveCommand();
			ReturnCommand.Subscribe(_ => Return());

			// Enabled only when all four flags are true; for example, with a period and category
			// chosen and two files listed but RpIsPrepared false, the command stays disabled.
			ExecuteCommand = SelectedReportYears.Select(x => x != null)
				.CombineLatest(
					SelectedReportCategory.Select(x => x != null),
					ReportFilePaths.Select(x => x != null && x.Count > 0),
					ExcelVersion.RpIsPrepared.Select(x => x),
					(w, x, y, z) => w && x && y && z)
				.ToReactiveCommand();
			ExecuteCommand.Subscribe(_ => Execute());

			// These handlers form the period → category → report cascade that keeps the dependent
			// lists consistent with the current selections.
			SelectedReportYears.PropertyChanged += SelectedReportYears_PropertyChanged;
			SelectedReportCategory.PropertyChanged += SelectedReportCategory_PropertyChanged;
			SelectedReport.PropertyChanged += SelectedReport_PropertyChanged;

			GetReportYears();
		}

		/// <summary>
		/// Detaches the cascade handlers from the properties this instance owns.
		/// </summary>
		~LoadReportViewModel()
		{
			SelectedReportYears.PropertyChanged -= SelectedReportYears_PropertyChanged;
			SelectedReportCategory.PropertyChanged -= SelectedReportCategory_PropertyChanged;
			SelectedReport.PropertyChanged -= SelectedReport_PropertyChanged;
		}

		/// <summary>
		/// Setting SelectedReportCategory to null raises its own handler, which calls GetReports;
		/// with no category, GetReports leaves Reports null.
		/// </summary>
		private void SelectedReportYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ReportCategories.Value = null;
			SelectedReportCategory.Value = null;
			Reports.Value = null;
			ReportConstitutions.Value = null;

			GetReportCategories();
		}

		/// <summary>
		/// Clears reports and constitutions before reloading, so stale entries never show against a
		/// new category.
		/// </summary>
		private void SelectedReportCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Reports.Value = null;
			ReportConstitutions.Value = null;

			GetReports();
		}

		private void SelectedReport_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ReportConstitutions.Value = null;

			GetReportConstitutions();
		}

		private void ReferenceExcelFileReport()
		{
			// Multiselect lets several workbooks be added in one pass; the first filter restricts
			// the view to .xlsx files.
			var dialog = new OpenFileDialog
			{
				Title = "ファイル選択",
				InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
				FilterIndex = 1,
				Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
				Multiselect = true
			};

			if (dialog.ShowDialog() == true)
			{
				// New picks are appended to the current list, and existing entries are recreated
				// from their paths only. The same file picked twice appears twice.
				var paths = new List<PathListViewModel>();
				if (ReportFilePaths.Value != null)
				{
					foreach (var path in ReportFilePaths.Value)
					{
						paths.Add(new PathListViewModel(path.Path));
					}
				}
				foreach (var fileName in dialog.FileNames)
				{
					paths.Add(new PathListViewModel(fileName));
				}

				// Assigning a fresh list raises the change that re-evaluates the Exclude and
				// Execute commands.
				ReportFilePaths.Value = paths;
			}
		}

		private void ExcludeExcelFileReport()
		{
			// Keeps only unchecked entries; if every entry is checked, the list becomes empty and
			// both file-dependent commands disable.
			var paths = new List<PathListViewModel>();
			foreach (var path in ReportFilePaths.Value)
			{
				if (!path.IsSelected)
				{
					paths.Add(path);
				}
			}

			ReportFilePaths.Value = paths;
		}

		private void Return()
		{
			// KeepAlive is cleared before navigating to the main menu.
			KeepAlive = false;
			RegionManager.RequestNavigate("MainRegion", "MainMenuView");
		}

		private void Execute()
		{
			try
			{
				// Selections are dereferenced without null checks, relying on ExecuteCommand being
				// enabled only when they are set.
				LoadWithDuplicateCheck(new LoadReportModel(
					SelectedReportYears.Value.Year,
					SelectedReportYears.Value.Month,
					SelectedReportYears.Value.Revision,
					SelectedReportCategory.Value.Key,
					ReportFilePaths.Value.Select(x => x.Path).ToList(),
					ExcelVersion.GetVersion(),
					DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode
				));

				// Reloads the report list for the current period and category after the load.
				GetReports();

				var messageBox = new MessageBoxView("Privizo", "正常に終了しました");
				messageBox.ShowDialog();
			}
			catch (Exception exception)
			{
				var messageBox = new MessageBoxView("Privizo", exception.Message);
				messageBox.ShowDialog();
			}
		}

		/// <summary>
		/// Called once from the constructor; later period changes do not reload this list.
		/// </summary>
		private void GetReportYears()
		{
			var model = new ReportModel();
			ReportYears.Value = model
				.GetReportYears()
				.Select(x => new YearsListViewModel(x.ReportYear, x.ReportMonth, x.ReportRevision))
				.ToList();
		}

		private void GetReportCategories()
		{
			if (SelectedReportYears.Value == null)
			{
				return;
			}

			var model = new ReportModel();
			var dbEntities = model.GetReportCategories(SelectedReportYears.Value.Year, SelectedReportYears.Value.Month, SelectedReportYears.Value.Revision);
			// An empty result leaves the list null rather than empty.
			if (dbEntities.Count == 0)
			{
				ReportCategories.Value = null;

				return;
			}

			ReportCategories.Value = dbEntities
				.Select(x => new KeyValueListViewModel(x.ReportCategoryCode, x.ReportCategoryName))
				.ToList();
		}
		private void GetReports()
		{
			// Any missing upstream selection clears the list, so the cascade handlers can call
			// this method unconditionally.
			if (SelectedReportYears.Value == null || SelectedReportCategory.Value == null)
			{
				Reports.Value = null;

				return;
			}

			var model = new ReportModel();
			var dbEntities = model.GetReports(
				SelectedReportYears.Value.Year,
				SelectedReportYears.Value.Month,
				SelectedReportYears.Value.Revision,
				SelectedReportCategory.Value.Key);
			if (dbEntities.Count == 0)
			{
				Reports.Value = null;

				return;
			}

			Reports.Value = dbEntities
				.Select(x => new KeyValueListViewModel(x.ReportCode, x.ReportName))
				.ToList();
		}

		private void GetReportConstitutions()
		{
			// Requires all three selections, because constitutions are keyed by period, category
			// and report together.
			if (SelectedReportYears.Value == null || SelectedReportCategory.Value == null || SelectedReport.Value == null)
			{
				ReportConstitutions.Value = null;

				return;
			}

			var reportModel = new ReportModel();
			var reportConstitutions = reportModel.GetReportConstitutions(
				SelectedReportYears.Value.Year,
				SelectedReportYears.Value.Month,
				SelectedReportYears.Value.Revision,
				SelectedReportCategory.Value.Key,
				SelectedReport.Value.Key);
			if (reportConstitutions.Count == 0)
			{
				ReportConstitutions.Value = null;

				return;
			}

			var reportTemplateModel = new ReportTemplateModel();
			// Templates are loaded once and looked up per constitution instead of being queried
			// inside the loop.
			var reportTemplates = reportTemplateModel.SelectAllOtherThanTemplateData();

			var dataSource = new List<KeyValueListViewModel>();
			// Ordering by ConstitutionSequence fixes the display order regardless of the order in
			// which the store returns rows.
			foreach (var entity in reportConstitutions.OrderBy(x => x.ConstitutionSequence))
			{
				var reportTemplate = reportTemplates.FirstOrDefault(x => x.ReportTemplateCode == entity.ReportTemplateCode);
				// For example, a template named "Sales" of type 2 without data displays as
				// "Sales=Type(2) [NoData]". A constitution whose template code matches no template
				// shows a fixed error text.
				var reportTemplateName = reportTemplate != null
					? $"{reportTemplate.ReportTemplateName}=Type({reportTemplate.ReportTemplateType}){(reportTemplate.IsHasData ? "" : " [NoData]")}"
					: $"帳票テンプレートが正常に指定されてません";
				// The key stays the template code even when no template was found, so the entry
				// still identifies the constitution row.
				dataSource.Add(new KeyValueListViewModel(entity.ReportTemplateCode, reportTemplateName));
			}

			ReportConstitutions.Value = dataSource;
		}
	}
}
