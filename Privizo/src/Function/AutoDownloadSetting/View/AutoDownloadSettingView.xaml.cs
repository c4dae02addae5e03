/*
 * Sets up a settings window whose view model closes it through a delegate. On first boot the
 * cancel button is disabled, and then every close is refused unless the view model is processing
 * the OK action.
 */
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using Privizo.Function.AutoDownloadSetting.ViewModel;

namespace Privizo.Function.AutoDownloadSetting.View
{
	/// <summary>
	/// AutoDownloadSettingView.xaml の相互作用ロジック
	/// </summary>
	public partial class AutoDownloadSettingView : Window, IDisposable
	{
		private AutoDownloadSettingViewModel VM => DataContext as AutoDownloadSettingViewModel;

		private CompositeDisposable Disposable { get; } = new CompositeDisposable();


		public AutoDownloadSettingView(bool isFirstBoot)
		{
			InitializeComponent();

			// VM is read from DataContext, so InitializeComponent must have set it, or these lines
			// throw.
			VM.Close = this.WindowClose;
			this.VM.RpIsCancelButtonEnabled.Value = !isFirstBoot;
		}


		private void WindowClose()
        {
			this.Dispose();
			this.Close();
        }


        private void AutoDownloadSettingView_Closing(object sender, CancelEventArgs e)
        {
			if(!this.VM.RpIsCancelButtonEnabled.Value && !this.VM.IsOkButtonProcessing)
            {
				e.Cancel = true;
            }
        }

        public void Dispose()
        {
            this.VM.Dispose();
        }
    }
}
