/*
 * Drives the page that imports site-closing correction accomplish codes from an Excel file. The
 * browse command stores the chosen file as the current path, and the execute command stays
 * disabled until that path is non-empty. Executing hands the path, the selected Excel format
 * version and the current management user's code to the loading model. On success the grid is
 * rebuilt from the stored codes and a success message is shown. Any exception along that path
 * becomes a message box. The constructor also fills the grid once, so stored codes appear before
 * any import.
 */
using Microsoft.Win32;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.LoadSiteClosingCorrectionAccomplishCode.ViewModels
{
    /// <summary>
    /// 現場終了補正実績コード読み込みのイベント
    /// </summary>
    public class LoadSiteClosingCorrectionAccomplishCodeViewModel : PageViewModelBase
    {
        /// <summary>
        /// Bound to the browse button; subscribed to the file dialog handler in the constructor.
        /// </summary>
        public ReactiveCommand ReferenceExcelFileAccomplishCodeCommand { get; } = new ReactiveCommand();
        /// <summary>
        /// The constructor replaces this initial instance with one whose enabled state follows the
        /// selected path.
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// Holds the selected file; it stays null until a file is picked and also drives whether
        /// execution is allowed.
        /// </summary>
        public ReactivePropertySlim<PathListViewModel> AccomplishCodePath { get; } = new ReactivePropertySlim<PathListViewModel>();

        /// <summary>
        /// Starts empty rather than null so the grid binding always has a sequence; it is replaced
        /// wholesale on each refresh.
        /// </summary>
        public ReactivePropertySlim<IEnumerable<AccomplishCodeRowViewModel>> AccomplishCodes { get; } = new ReactivePropertySlim<IEnumerable<AccomplishCodeRowViewModel>>(Enumerable.Empty<AccomplishCodeRowViewModel>());

        /// <summary>選択中のバージョン情報を保持</summary>
        public ExcelVersionViewModel<SiteClosingCorrectionAccomplishCodeExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<SiteClosingCorrectionAccomplishCodeExcelVersion>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoadSiteClosingCorrectionAccomplishCodeViewModel()
        {
            //設定ファイル候補参照ボタン
            ReferenceExcelFileAccomplishCodeCommand.Subscribe(ReferenceExcelFileSiteClosingCorrectionAccomplishCode);
            //実行ボタン
            ExecuteCommand = AccomplishCodePath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)).ToReactiveCommand();
            // The subscription is attached to the replacement command, so Execute runs only while
            // a non-empty path is set.
            ExecuteCommand.Subscribe(Execute);
            ShowSiteClosingCorrectionAccomplishCodes();
        }

        ~LoadSiteClosingCorrectionAccomplishCodeViewModel()
        {
        }

        /// <summary>
        /// 現場終了補正実績コード候補
        /// </summary>
        private void ReferenceExcelFileSiteClosingCorrectionAccomplishCode()
        {
            // Only one .xlsx file can be picked by default, with a fallback filter for any file
            // type.
            OpenFileDialog dialog = new OpenFileDialog
            {
                Title = "ファイル選択",
                InitialDirectory = Configurations.ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false
            };
            // ShowDialog returns a nullable bool, so cancelling or closing the dialog leaves the
            // previous path unchanged.
            if (dialog.ShowDialog() == true)
            {
                // Assigning a new value re-evaluates the execute command's enabled state.
                this.AccomplishCodePath.Value = new PathListViewModel(dialog.FileName);
            }
        }
        /// <summary>
        /// 実行ボタン
        /// </summary>
        private void Execute()
        {
            // Guards direct calls, since the command's enabled state already blocks a null path.
            if (AccomplishCodePath.Value == null)
            {
                return;
            }
            try
            {
                // The model is built inside the try, so errors while reading the version or user
                // are reported too.
                LoadSiteClosingCorrectionAccomplishCodeModel loadSiteClosingCorrectionAccomplishCodeModel = new LoadSiteClosingCorrectionAccomplishCodeModel(this.AccomplishCodePath.Value.Path, this.ExcelVersion.GetVersion(), DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);
                // 現場終了補正実績コードExcel取込 + 現場終了補正実績コード上書き登録を実施
                loadSiteClosingCorrectionAccomplishCodeModel.LoadSiteClosingCorrectionAccomplishCodes();
                // The refresh runs only after the import succeeds; if the import throws, the grid
                // keeps its previous rows.
                this.ShowSiteClosingCorrectionAccomplishCodes();
                MessageBoxView messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, and the exception is not rethrown, so the
                // page stays usable.
                MessageBoxView messageBox = new MessageBoxView("Privizo", ex.Message);
                messageBox.ShowDialog();
            }
        }

        /// <summary>
        /// GridにSiteClosingCorrectionAccomplishCodeTablesの設定以下を一覧表示
        /// </summary>
        private void ShowSiteClosingCorrectionAccomplishCodes()
        {
            // Reads the currently stored codes each time rather than reusing the rows parsed from
            // the file.
            List<SiteClosingCorrectionAccomplishCodeDBEntity> entities = new SiteClosingCorrectionAccomplishCodeModel().GetSiteClosingCorrectionAccomplishCodes();
            // ToArray fixes the rows as a snapshot, and assigning Value notifies the grid binding
            // to redraw.
            this.AccomplishCodes.Value = entities.Select(x => new AccomplishCodeRowViewModel(x)).ToArray();
        }
    }
}
