/*
 * Hosts the new-job dialog and links it to its view model: the constructor hands the view model a
 * callback that closes the dialog as confirmed, while the close button closes it without a result.
 * Window placement is saved to user settings on closing and restored once the window source
 * exists.
 */
using System;
using System.Windows.Controls;
using System.Windows;

using Privizo.Common.Windows;
using Privizo.Function.NewCreate.ViewModel;
using Privizo.Properties;

using System.Reactive.Linq;
using Reactive.Bindings;

namespace Privizo.Function.NewCreate.View
{
    /// <summary>
    /// NewCreateDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class NewCreateDialog : Window
    {
        NewCreateDialogViewModel VM => DataContext as NewCreateDialogViewModel;

        public NewCreateDialog()
        {
            InitializeComponent();

			// Only fill an empty callback, so one the view model already holds is kept.
			if (VM.Close == null)
			{
				VM.Close = CloseAction;
			}


		}

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // Skip saving when a handler cancelled the close, because the window stays open.
            if (e.Cancel == false)
            {
                var setting = new WindowSettings();
                setting.Save(this);

                // 書記用のプロパティ保存
                Settings.Default.NewCreateDialogSetting = setting;
                Settings.Default.Save();
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // 保存されたWindow位置等をウィンドウにロードする
            Settings.Default.NewCreateDialogSetting?.Load(this);
        }

		public void CloseAction()
		{
			// Setting true marks the dialog as confirmed for a ShowDialog caller.
			this.DialogResult = true;
			Close();
		}

		private void ClickClose(object sender, RoutedEventArgs e)
        {
            // DialogResult stays unset, so ShowDialog returns false.
            Close();
        }
    }
}
