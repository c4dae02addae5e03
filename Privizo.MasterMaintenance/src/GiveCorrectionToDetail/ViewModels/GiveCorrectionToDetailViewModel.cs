/*
 * Loads the list of correction periods from CorrectionModel at construction and lets the user pick
 * a spreadsheet through a file dialog. ExecuteCommand stays enabled only while a period is
 * selected, a non-empty path is set and ExcelVersion reports it is prepared. When run, it builds a
 * LoadDetailToCorrectionModel from the path, the version and the selected year, month and
 * revision, calls Load, and reports success or the exception message in a message box. Return
 * clears KeepAlive before navigating MainRegion to MainMenuView, so Prism drops this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using System.Reactive.Linq;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.Elements;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Pages.GiveCorrectionToDetail.ViewModels
{
    /// <summary>
    ///     詳細確認表への是正管理番号記入処理の処理ビューモデル
    /// </summary>
    internal class GiveCorrectionToDetailViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>
        ///     リージョンマネージャ
        /// </summary>
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// While true, Prism keeps this instance in the region when the user navigates away, so the
        /// chosen period and path survive; only Return sets it to false.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        ///     参照ボタン押下時のコマンド
        /// </summary>
        public ReactiveCommand ReferenceExcelFileGiveCorrectionToDetailCommand { get; private set; }

        /// <summary>
        ///     戻るコマンド
        /// </summary>
        public ReactiveCommand ReturnCommand { get; private set; }

        /// <summary>
        ///     実行前提コマンド
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        ///     是正年プロパティ
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> CorrectionYears { get; private set; }
            = new ReactiveProperty<List<YearsListViewModel>>();

        /// <summary>
        ///     選択された是正年プロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedCorrectionYears { get; private set; }
            = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        ///     詳細確認表パスプロパティ
        /// </summary>
        public ReactiveProperty<PathListViewModel> GiveCorrectionToDetailPath { get; private set; }
            = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        ///     詳細確認表のバージョン
        /// </summary>
        public ExcelVersionViewModel<DetailToCorrectionExcelVersion> ExcelVersion { get; } =
            new ExcelVersionViewModel<DetailToCorrectionExcelVersion>();

        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="regionManager">リージョンマネージャ</param>
        public GiveCorrectionToDetailViewModel(IRegionManager regionManager)
        {
            // リージョンマネージャ
            this.RegionManager = regionManager;

            // 詳細確認表ファイル参照ボタンコマンド
            ReferenceExcelFileGiveCorrectionToDetailCommand = new ReactiveCommand();
            // These commands are created without a condition source, so they are always
            // executable; each execution runs the subscribed handler.
            ReferenceExcelFileGiveCorrectionToDetailCommand.Subscribe(_ => ReferenceExcelFileGiveCorrectionToDetail());

            // 戻るボタン処理コマンド
            ReturnCommand = new ReactiveCommand();
            // Return must clear KeepAlive before requesting navigation, because Prism checks it as
            // the view leaves the region.
            ReturnCommand.Subscribe(_ => Return());

            //前提条件
            ExecuteCommand = SelectedCorrectionYears.Select(x => x != null)
                .CombineLatest(
                    GiveCorrectionToDetailPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                    ExcelVersion.RpIsPrepared.Select(x => x),
                    (a, b, e) => a && b && e
                )
                .ToReactiveCommand();

            // 実処理実行ボタン処理コマンド
            ExecuteCommand.Subscribe(_ => Execute());

            // 是正年取得
            GetCorrectionYears();
        }

        /// <summary>
        ///     デストラクタ
        /// </summary>
        ~GiveCorrectionToDetailViewModel()
        {

        }

        /// <summary>
        ///     参照ボタン処理
        /// </summary>
        private void ReferenceExcelFileGiveCorrectionToDetail()
        {
            //ダイアログのインスタンスを生成
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Title = "ファイル選択";
            // The starting folder comes from the shared ExcelConfiguration instance rather than
            // from the last path picked here.
            dlg.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            // FilterIndex is 1-based, so the .xlsx filter, listed first, is preselected; the
            // second filter still allows any file.
            dlg.FilterIndex = 1;
            dlg.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            // With a single selection, FileName holds exactly the one chosen path.
            dlg.Multiselect = false;

            // ShowDialog returns a nullable bool that is true only when the user confirms;
            // cancelling or closing leaves the previous path unchanged.
            if (dlg.ShowDialog() == true)
            {
                // Assigning a new value pushes the path into the ExecuteCommand condition, which
                // enables the command if a period is selected and the version is prepared.
                GiveCorrectionToDetailPath.Value = new PathListViewModel(dlg.FileName);
                return;
            }
        }

        /// <summary>
        ///     戻るボタン処理
        /// </summary>
        private void Return()
        {
            // ライフタイムを終わらせる
            KeepAlive = false;

            //メインメニュー画面へ遷移
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        ///     実処理実行ボタン処理
        /// </summary>
        private void Execute()
        {
            // Any exception from building the model or from Load, including a null selection or
            // path, is caught and shown instead of escaping the command subscription. The enabling
            // condition requires both the period and the path to be set before the Value members
            // are read here.
            try
            {
                //詳細確認表への是正管理番号記入モデルのインスタンスを生成
                LoadDetailToCorrectionModel LoadDetailToCorrection = new LoadDetailToCorrectionModel(
                    new FilePathElement(GiveCorrectionToDetailPath.Value.Path),
                    ExcelVersion.GetVersion(),
                    new Privizo.Elements.CorrectionYearElement(SelectedCorrectionYears.Value.Year),
                    new CorrectionMonthElement(SelectedCorrectionYears.Value.Month),
                    new Privizo.Elements.CorrectionRevisionElement(SelectedCorrectionYears.Value.Revision)
                );

                //詳細確認表への是正管理番号記入モデルの処理を実行
                LoadDetailToCorrection.Load();

                //正常終了メッセージを表示
                MessageBoxView MessageBoxView = new MessageBoxView("Privizo", "正常に終了しました");
                // ShowDialog blocks until the user closes the message, so the command finishes
                // only after acknowledgement.
                MessageBoxView.ShowDialog();
            }
            catch (Exception e)
            {
                //異常終了メッセージを表示
                MessageBoxView MessageBoxView = new MessageBoxView("Privizo", e.Message);
                // Only the exception's Message is shown; the type and stack trace are not
                // displayed.
                MessageBoxView.ShowDialog();
            }
        }

        /// <summary>
        ///     是正年取得処理
        /// </summary>
        private void GetCorrectionYears()
        {
            //是正モデルのインスタンスを生成
            CorrectionModel CorrectionModel = new CorrectionModel();

            //是正年リストプロパティに、是正モデルから取得した是正年リストをセット
            CorrectionYears.Value = CorrectionModel.GetCorrectionYears()
                .Select(x => new YearsListViewModel(x.CorrectionYear, x.CorrectionMonth, x.CorrectionRevision)).ToList();
        }

        /// <summary>
        ///     ナビゲーションターゲットかどうか
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this existing instance on every navigation to the
            // page while it is kept alive, instead of creating a new one.
            return true;
        }

        /// <summary>
        /// ページから離れる前に呼ばれる
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// ページに移動する
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
