/*
 * Shows the reports that the view model builds in the ActiveReports viewer. The view model gets
 * LoadDocument as its callback, and its Dispoing event tears the viewer down. While the view is
 * alive, an application-wide message filter maps Ctrl+P and Ctrl+F to main window commands. In
 * single-page mode, the mouse wheel turns pages.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Viewer.Wpf.Controls;
using GrapeCity.Viewer.Common.ViewModel;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Pages.ReportTemplate.Model;
using Privizo.Pages.ReportTemplate.ViewModel;

namespace Privizo.Pages.ReportTemplate.View
{
	/// <summary>
	/// Interaction logic for ReportTemplateView.xaml
	/// </summary>
	public partial class ReportTemplateView : System.Windows.Controls.UserControl
	{
		private IMessageFilter MessageFilter;
		private GrapeCity.ActiveReports.PageReport CurrentReport { get; set; }

		public ReportTemplateView()
		{
			MessageFilter = new DesignerMessageFilter();
			// The filter applies to the whole process. It is removed only in
			// ViewModelObj_Dispoing.
			System.Windows.Forms.Application.AddMessageFilter(MessageFilter);
			InitializeComponent();
			// ViewModelObj is created by the XAML DataContext, so it exists only after
			// InitializeComponent.
			ViewModelObj.Init(LoadDocument);
			ViewModelObj.Dispoing += ViewModelObj_Dispoing;
		}

		private void LoadDocument(GrapeCity.ActiveReports.PageReport report)
		{
			// The view owns every report it is given and disposes the old one before taking the
			// next. The view model only drops its own reference.
			this.CurrentReport?.Dispose();
			this.CurrentReport = report;
			if (report != null) {
				this.ReportViewer.LoadDocument(report.Document);
			}
		}

		private void ViewModelObj_Dispoing(object sender, System.EventArgs e)
		{
			this.ReportViewer?.Dispose();
			this.CurrentReport?.Dispose();
			System.Windows.Forms.Application.RemoveMessageFilter(MessageFilter);
			ViewModelObj.Dispoing -= ViewModelObj_Dispoing;
		}

		private void ReportViewerPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			var vm = this.ReportViewer.DataContext as ViewerViewModel;
			//Ctrlキーが押されていないとき（コンテキスト　＋ズーム微調整を行うため　Viewer本体は Ctrl+ MouseWwheelの動作をするため)
			//IsContinuous　ページモードが連続表示でなとき
			//選択したアイテムがテキストボックスでないとき
			if ((System.Windows.Forms.Control.ModifierKeys & Keys.Control) != Keys.Control
				&& vm.Toolbar.IsContinuous == false
				&& e.OriginalSource.GetType().Name.Equals("TextBoxView") == false)
			{
				// Example: on page 3 of 5, wheel up shows page 2 and wheel down shows page 4. On
				// page 1, wheel up is left unhandled, so the viewer scrolls as usual.
				if (e.Delta > 0)
				{   // Scroll up
					if (this.ReportViewer.CurrentPage > 1)
					{
						this.ReportViewer.CurrentPage -= 1;
						e.Handled = true;
					}
				}
				else if (this.ReportViewer.CurrentPage < vm.Model.Document.PageCount)
				{   // Scroll down
					this.ReportViewer.CurrentPage += 1;
					e.Handled = true;
				}
			}
		}

		private sealed class DesignerMessageFilter : IMessageFilter
		{
			private const int WM_KEYDOWN = 0x0100;
			private const int WM_SYSKEYDOWN = 0x0104;
			public bool PreFilterMessage(ref Message m)
			{
				if ((m.Msg == WM_KEYDOWN) || (m.Msg == WM_SYSKEYDOWN))
				{
					// WParam holds only the virtual key. OR-ing in the live modifier state lets
					// the Control test work, and masking with KeyCode strips it again.
					Keys keyCode = (Keys)(int)m.WParam | System.Windows.Forms.Control.ModifierKeys;
					if ((keyCode & Keys.Control) == Keys.Control)
					{
						Keys vkey = keyCode & Keys.KeyCode;
						if (vkey == Keys.P)
						{
							App.PrivizoMainWindowViewModel.RcOpenPrintExcelReport.Execute();
							// Returning true swallows the keystroke, so the viewer does not also
							// act on it.
							return true;
						}
						else if (vkey == Keys.F && App.PrivizoMainWindowViewModel.RcShowStackSearchPanel.CanExecute())
						{
							App.PrivizoMainWindowViewModel.RcShowStackSearchPanel.Execute();
							return true;
						}
					}
				}
				return false;
			}
		}
	}
}
