/*
 * Hosts a KisoTankaSentakuView in ContentGrid and hands its view model the three codes and a
 * callback that closes this window with a true result. Window placement is loaded from
 * Settings.Default and saved back there on any close that is not cancelled. Dispose passes on to
 * the ContentGrid children that implement IDisposable.
 */
using Privizo.Common;
using Privizo.Common.Windows;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Details;
using Privizo.Function.KisoTankaSentaku.View;
using Privizo.Properties;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.DaikaHyouSentaku.View
{
    /// <summary>
    /// DaikaKisotankaSentakuView.xaml の相互作用ロジック
    /// </summary>
    public partial class DaikaKisotankaSentakuView : Window, IDisposable
    {
        private bool disposedValue;

        public DaikaKisotankaSentakuView(string priceTableCode,string conditionCode, string conditionItemCode)
        {
            this.InitializeComponent();
            var kisotankasentakuview = new KisoTankaSentakuView();
            kisotankasentakuview.ViewModelObj.WindowClose = this.WindowClose;
            kisotankasentakuview.ViewModelObj.StarMaterialSelect(priceTableCode, conditionCode, conditionItemCode);
            kisotankasentakuview.StarMaterialSelect();

            this.ContentGrid.Children.Add(kisotankasentakuview);

        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Placement is saved only when no handler cancelled the close, so a cancelled close
            // leaves the stored setting as it was.
            if (!e.Cancel)
            {
                var ws = new WindowSettings();
                ws.Save(this);
                Settings.Default.DaikaKisotankaSentakViewSetting = ws;
                Settings.Default.Save();
            }

        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Loading here applies the saved size and position once the window handle exists. The
            // null-conditional keeps the default placement when no setting has been saved yet.
            Settings.Default.DaikaKisotankaSentakViewSetting?.Load(this);
        }

        private void WindowClose()
        {
            // DialogResult can only be set on a window opened with ShowDialog, and true is what
            // that caller receives.
            this.DialogResult = true;
            this.Close();
            return;
        }
        protected virtual void Dispose(bool disposing)
        {
            // The disposedValue flag makes repeated calls do nothing, and children are disposed
            // only on the explicit Dispose path.
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (this.ContentGrid.Children != null)
                    {
                        foreach (var item in this.ContentGrid.Children)
                        {
                            (item as IDisposable)?.Dispose();
                        }
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
            Dispose(disposing: true);
        }
    }
}
