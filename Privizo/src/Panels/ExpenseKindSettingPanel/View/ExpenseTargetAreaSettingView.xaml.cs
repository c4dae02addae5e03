/*
 * A window that restores its saved size and position when its native handle is created and stores
 * them again when it closes. Both steps use a WindowSettings object held in the application
 * settings under NotificationViewSetting.
 */
using Privizo.Common.Windows;
using Privizo.Elements;
using Privizo.Panels.ExpenseKindSettingPanel.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Panels.ExpenseKindSettingPanel.View
{
  /// <summary>
  /// ExpenseTargetAreaSettingView.xaml の相互作用ロジック
  /// </summary>
  public partial class ExpenseTargetAreaSettingView : Window
  {
    public ExpenseTargetAreaSettingView()
    {
      this.InitializeComponent();
      // Closes on the view model's CloseWindowRequest; Save's content true confirms the dialog.
      this.DataContextChanged += (sender, e) =>
      {
        if (e.NewValue is ExpenseTargetAreaSettingViewModel viewModel)
        {
          viewModel.CloseWindowRequest.Raised += (s, args) => this.DialogResult = args.Context?.Content as bool? ?? false;
        }
      };
    }

    #region 表示サイズ保持（ウィンドウ終了時/ウィンドウ初期表示処理）

    /// <summary>
    /// ウィンドウ終了時のイベント処理
    /// </summary>
    /// <param name="e"></param>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);

      // Settings are stored only when no Closing handler cancelled the close, and Save persists
      // them for the next time the window opens.
      if (!e.Cancel)
      {
        var sttObj = new WindowSettings();
        sttObj.Save(this);
        Properties.Settings.Default.NotificationViewSetting = sttObj;
        Properties.Settings.Default.Save();
      }
    }

    /// <summary>
    /// ウィンドウ初期表示処理
    /// </summary>
    /// <param name="e"></param>
    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);

      // This runs before the window is first shown, so the restored bounds apply from the start;
      // when no setting has been saved, nothing is loaded.
      Properties.Settings.Default.NotificationViewSetting?.Load(this);
    }

    #endregion 表示サイズ保持（ウィンドウ終了時/ウィンドウ初期表示処理）
  }
}
