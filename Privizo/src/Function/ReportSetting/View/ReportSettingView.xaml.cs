/*
 * Builds the report-settings view model for the requested type and binds it as the window's data
 * context. The view model closes the dialog through a callback that carries the result. Window
 * placement is saved to user settings when closing succeeds and restored once the window source
 * exists.
 */
using System.Windows;

namespace Privizo.Function.ReportSetting.View {

	public partial class ReportSettingView : Window {
		public ViewModel.ReportSettingViewModel ViewModelObj { get; }

		public ReportSettingView( Privizo.Types.ReportSettingViewType type = Privizo.Types.ReportSettingViewType.Construction ) {
			this.InitializeComponent();
			this.ViewModelObj = new ViewModel.ReportSettingViewModel( type );
			this.ViewModelObj.CloseAction = this.WindowClose;
			this.DataContext = this.ViewModelObj;
		}

		private void WindowClose( bool dialogResult ) {
			// Setting DialogResult only works when the window was opened with ShowDialog.
			this.DialogResult = dialogResult;
			this.Close();
		}

		protected override void OnClosing( System.ComponentModel.CancelEventArgs e ) {
			base.OnClosing( e );
			// Placement is saved only if no Closing handler cancelled; base.OnClosing runs first
			// so those handlers have already run.
			if ( !e.Cancel ) {
				var settings = new Privizo.Common.Windows.WindowSettings();
				settings.Save( this );
				Properties.Settings.Default.ReportSettingViewSetting = settings;
				Properties.Settings.Default.Save();
			}
		}

		/// <summary>
		/// ソースが初期化された際に、ウィンドウの状態を復元する
		/// </summary>
		protected override void OnSourceInitialized( System.EventArgs e ) {
			base.OnSourceInitialized( e );
			// The saved setting is null until a first close has saved one, so the window keeps its
			// default placement.
			Properties.Settings.Default.ReportSettingViewSetting?.Load( this );
		}
	}
}
