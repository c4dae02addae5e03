/*
 * Loads unit data from Excel files the user selects. The execute command becomes runnable once a
 * version is prepared and a file is chosen; running it passes the selected paths, version and
 * management user code to UnitModel.Load, then reports the outcome in a dialog.
 */
using Reactive.Bindings;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.Unit.ViewModels {
	public class LoadUnitViewModel : PageViewModelBase {
		public ExcelVersionViewModel<UnitExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<UnitExcelVersion>();
		public ExcelFileSelectorViewModel ExcelFileSelector { get; } = new ExcelFileSelectorViewModel();
		public LoadUnitViewModel() {
			// CombineLatest pairs the newest value of each flag, so the command can execute only
			// while both are true.
			this.ExecuteCommand =
				this.ExcelVersion.RpIsPrepared
				.CombineLatest(this.ExcelFileSelector.RpIsFileSelected, (v1, v2) => { return v1 & v2; })
				.ToReactiveCommand();
			this.ExecuteCommand.Subscribe(this.Execute);
		}

		public ReactiveCommand ExecuteCommand { get; }

		private void Execute() {
			try {
				new UnitModel().Load(this.ExcelFileSelector.Paths, this.ExcelVersion.GetVersion(), DataManagerModel.ManagementUserCode);
				MessageBoxView messageBox = new MessageBoxView("Privizo", "正常に終了しました");
				messageBox.ShowDialog();
			}
			catch (Exception ex) {
				MessageBoxView messageBox = new MessageBoxView("Privizo", ex.Message);
				messageBox.ShowDialog();
			}
		}
	}
}
