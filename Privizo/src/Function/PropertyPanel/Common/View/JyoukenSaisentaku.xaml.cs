/*
 * Dialog that hosts a price-table selection view in condition-reselection mode for a given stack
 * item. The view reports the chosen stack id through a callback, which stores it as ResultStackId
 * and closes the dialog with a true result. Window placement is persisted as in the other dialogs,
 * and disposal passes on to the hosted controls.
 */
using Privizo.Common.Windows;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Function.DaikaHyouSentaku.View;
using Privizo.Properties;
using System;
using System.ComponentModel;
using System.Windows;


namespace Privizo.Function.PropertyPanel.Common.View
{
    /// <summary>
    /// 条件再選択ウィンドウ
    /// </summary>
    public partial class JyoukenSaisentaku : Window, IDisposable
    {
        /// <summary>
        /// ResultStackId stays null unless the hosted view reports a selection; closing the window
        /// any other way leaves it unset.
        /// </summary>
        public StackIdElement ResultStackId { get; private set; }
        private bool disposedValue;

        public JyoukenSaisentaku(StackIdElement stackIDElement, StackNodeEntity sourceStack = null)
        {
            InitializeComponent();
            var content = new DaikaSentakuView();
            // The close callback is wired before reselection starts, so the view model can already
            // report a result.
            content.ViewModelObj.WindowClose = this.WindowClose;
            content.ViewModelObj.StartJyoukenSaisettei(stackIDElement, sourceStack);
            ContentGrid.Children.Add(content);
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (!e.Cancel)
            {
                var setting = new WindowSettings();
                setting.Save(this);
                Settings.Default.JyoukenSaisentakuViewSetting = setting;
                Settings.Default.Save();
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            Settings.Default.JyoukenSaisentakuViewSetting?.Load(this);
        }

        private void WindowClose(StackIdElement stackId)
        {
            // The result is stored before DialogResult is set, so it is in place when ShowDialog
            // returns true.
            ResultStackId = stackId;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Disposes every hosted child that implements IDisposable. disposedValue makes repeated
        /// calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (ContentGrid.Children != null)
                    {
                        // すべてのコントロールをDispose
                        foreach (var child in ContentGrid.Children)
                        {
                            (child as IDisposable)?.Dispose();
                        }
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
