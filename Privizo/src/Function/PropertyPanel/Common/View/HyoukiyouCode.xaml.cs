/*
 * Modal dialog for entering a display code. An optional initial code is passed in and placed into
 * the view model, and the view model closes the dialog through CloseAction with a boolean result.
 * The window's position and size are restored from user settings when its handle is created and
 * saved back when a close goes ahead.
 */
using ActiproSoftware.Windows.Controls.Docking;
using Microsoft.Win32;
using Privizo.Common.Windows;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Properties;
using Privizo.Types;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Common.View
{
    /// <summary>
    /// HyoukiyouCode.xaml の相互作用ロジック
    /// </summary>
    public partial class HyoukiyouCode : Window
    {
        #region プロパティ
        /// <summary>
        /// ViewModel
        /// </summary>
        private HyoukiyouCodeViewModel VM => DataContext as HyoukiyouCodeViewModel;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// VM reads DataContext, so it is usable only after InitializeComponent. If DataContext is
        /// not a HyoukiyouCodeViewModel, VM is null and the next line throws
        /// NullReferenceException.
        /// </summary>
        public HyoukiyouCode(string initializeHyoukiyouCode = null)
        {
            InitializeComponent();
            VM.CloseAction = CloseAction;

            // With a null or empty argument, the view model keeps its own initial code.
            if (!string.IsNullOrEmpty(initializeHyoukiyouCode))
            {
                VM.RpHyoukiyouCode.Value = initializeHyoukiyouCode;
            }
        }
        #endregion

        #region 処理メソッド
        /// <summary>
        /// ウィンドウを閉じる前の処理
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The base call comes first so that Closing handlers can cancel. Settings are saved
            // only when the close actually proceeds.
            base.OnClosing(e);

            if (!e.Cancel)
            {
                // The window's current placement is captured into the user setting and written to
                // disk immediately.
                var setting = new WindowSettings();
                setting.Save(this);
                Settings.Default.HyoukiyouCodeViewSetting = setting;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// ウィンドウ位置サイズ復元
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // At this point the window handle exists but the window is not yet shown. The null
            // check lets the first run keep the XAML-defined placement.
            Settings.Default.HyoukiyouCodeViewSetting?.Load(this);
        }

        #region ウィンドウ制御
        /// <summary>
        /// ウィンドウを閉じる
        /// </summary>
        /// <param name="dialogResult">結果</param>
        public void CloseAction(bool dialogResult)
        {
            // On a window shown with ShowDialog, setting DialogResult closes it and becomes
            // ShowDialog's return value. WPF throws InvalidOperationException if the window was
            // not opened as a dialog.
            DialogResult = dialogResult;
        }
        #endregion

        #endregion
    }
}
