/*
 * Drives the site-completion correction screen: it lists the year/month revisions at construction,
 * refreshes the orderer categories whenever a revision is selected, and rebuilds the normal and
 * construction-change grids whenever a category is selected. The execute command is enabled only
 * while a revision, a category, a non-empty workbook path and a prepared Excel version are all
 * present. Running it builds a LoadSiteClosingCorrectionModel from those selections, asks the user
 * to confirm when the model reports an alert, performs the load and then rebuilds the grids.
 * Displayed items and tables are always queried fresh through new model instances rather than
 * cached here.
 */
using Microsoft.Win32;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace Privizo.MasterMaintenance.Pages.LoadSiteClosingCorrection.ViewModels
{
    /// <summary>
    /// 現場完成補正処理画面ビューモデル
    /// </summary>
    public class LoadSiteClosingCorrectionViewModel : PageViewModelBase
    {
        #region プロパティ

        /// <summary>
        /// 実行コマンドを取得します。
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// 参照Excelファイル:現場補正コマンドを取得します。
        /// </summary>
        public ReactiveCommand ReferenceExcelFileSiteClosingCorrectionCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 現場完成補正:年月リビジョンを取得及び設定します。
        /// </summary>
        public ReactivePropertySlim<IEnumerable<YearsListViewModel>> SiteClosingCorrectionYears { get; } =
            new ReactivePropertySlim<IEnumerable<YearsListViewModel>>();

        /// <summary>
        /// 現場完成補正:選択された年月リビジョンを取得及び設定します。
        /// </summary>
        public ReactivePropertySlim<YearsListViewModel> SelectedSiteClosingCorrectionYears { get; } =
            new ReactivePropertySlim<YearsListViewModel>();

        /// <summary>
        /// 現場完成補正:発注者区分を取得及び設定します。
        /// </summary>
        public ReactivePropertySlim<IEnumerable<KeyValueListViewModel>> SiteClosingCorrectionOrdererCategories { get; } =
            new ReactivePropertySlim<IEnumerable<KeyValueListViewModel>>();

        /// <summary>
        /// 現場完成補正:選択された発注者区分を取得及び設定します。
        /// </summary>
        public ReactivePropertySlim<KeyValueListViewModel> SelectedSiteClosingCorrectionOrdererCategory { get; } =
            new ReactivePropertySlim<KeyValueListViewModel>();

        /// <summary>
        /// 現場完成補正通常補正対象項目を取得及び設定します。
        /// </summary>
        public ReactivePropertySlim<SiteClosingCorrectionItemViewModel> CorrectionItemNormal { get; } =
            new ReactivePropertySlim<SiteClosingCorrectionItemViewModel>(new SiteClosingCorrectionItemViewModel());

        /// <summary>
        /// 現場完成補正に登録されている通常補正リスト表示用得データテーブルを取得及び設定します。
        /// </summary>
        public ReactivePropertySlim<DataTable> CorrectionTableNormal { get; } =
            new ReactivePropertySlim<DataTable>(new DataTable());

        /// <summary>
        /// 現場完成通常補正エリア表示フラグを取得及び設定します。
        /// </summary>
        public ReactivePropertySlim<Visibility> CorrectionTableNormalVisibility { get; } =
            new ReactivePropertySlim<Visibility>(Visibility.Collapsed);

        /// <summary>
        /// 現場完成補正の工事変更補正対象項目を取得及び設定します。
        /// </summary>
        public ReactivePropertySlim<SiteClosingCorrectionItemViewModel> CorrectionItemChange { get; } =
            new ReactivePropertySlim<SiteClosingCorrectionItemViewModel>(new SiteClosingCorrectionItemViewModel());

        /// <summary>
        /// 現場完成補正に登録されている工事変更補正リスト表示用得データテーブルを取得及び設定します。
        /// </summary>
        public ReactivePropertySlim<DataTable> CorrectionTableChange { get; } =
            new ReactivePropertySlim<DataTable>(new DataTable());

        /// <summary>
        /// 現場完成工事変更補正エリア表示フラグを取得及び設定します。
        /// </summary>
        public ReactivePropertySlim<Visibility> CorrectionTableChangeVisibility { get; } =
            new ReactivePropertySlim<Visibility>(Visibility.Collapsed);

        /// <summary>
        /// 現場完成補正Excelパスを取得します。
        /// </summary>
        public ReactivePropertySlim<PathListViewModel> SiteClosingCorrectionPath { get; } =
            new ReactivePropertySlim<PathListViewModel>();

        /// <summary>
        /// 現場完成補正Excelバージョンを取得します。
        /// </summary>
        public ExcelVersionViewModel<SiteClosingCorrectionExcelVersion> ExcelVersion { get; } =
            new ExcelVersionViewModel<SiteClosingCorrectionExcelVersion>();

        #endregion

        #region コンストラクタ

        /// <summary>
        /// 現場完成補正処理画面ビューモデルの新しいインスタンスを生成します。
        /// </summary>
        public LoadSiteClosingCorrectionViewModel()
        {
            // The file picker only stores the chosen path; it never loads anything, so choosing a
            // file just contributes to enabling the execute command.
            this.ReferenceExcelFileSiteClosingCorrectionCommand.Subscribe(
                this.ReferenceExcelFileSiteCosingCorrection);

            // CombineLatest emits only after every source has produced a value; each
            // ReactivePropertySlim supplies its current value on subscription, so the command
            // starts disabled. For example, with a revision and a category chosen but a path of ""
            // the path flag is false and the command stays disabled.
            this.ExecuteCommand = Observable.CombineLatest(
                    this.SelectedSiteClosingCorrectionYears.Select(x => x != null),
                    this.SelectedSiteClosingCorrectionOrdererCategory.Select(x => x != null),
                    this.SiteClosingCorrectionPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                    ExcelVersion.RpIsPrepared.Select(x => x),
                    (y, o, p, e) =>
                        y && o && p && e)
                .ToReactiveCommand();
            // Execute runs synchronously on the command's thread, so the confirmation and result
            // dialogs block further input until closed.
            this.ExecuteCommand.Subscribe(this.Execute);

            // Changing the revision refreshes only the orderer category list; the grids are
            // rebuilt from the category handler below, not from here.
            this.SelectedSiteClosingCorrectionYears.PropertyChanged +=
                this.SelectedSiteClosingCorrectionYears_PropertyChanged;
            // Every change of the selected category, including a change to null, rebuilds both
            // correction items and both grids through SetViewItems.
            this.SelectedSiteClosingCorrectionOrdererCategory.PropertyChanged +=
                this.SelectedSiteClosingCorrectionOrdererCategory_PropertyChanged;

            // 年月リビジョンを取得して画面に設定する
            this.GetSiteClosingYears();
        }

        /// <summary>
        /// 現場完成補正処理画面ビューモデルのデストラクタです。
        /// </summary>
        ~LoadSiteClosingCorrectionViewModel()
        {
            // Detaches the same handlers attached in the constructor.
            this.SelectedSiteClosingCorrectionYears.PropertyChanged -=
                this.SelectedSiteClosingCorrectionYears_PropertyChanged;
            this.SelectedSiteClosingCorrectionOrdererCategory.PropertyChanged -=
                this.SelectedSiteClosingCorrectionOrdererCategory_PropertyChanged;
        }

        /// <summary>
        /// 現場完成補正処理画面のプロパティが変更されたときに実行します。
        /// </summary>
        /// <param name="sender">プロパティを所有するユーザーインターフェイス (UI) 要素</param>
        /// <param name="e">プロパティのイベントデータ</param>
        private void SelectedSiteClosingCorrectionYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 選択された年月リビジョンが変わったら発注者区分ドロップダウンリストを最新の状態にして更新する
            this.GetSiteClosingCorrectionOrdererCategories();
        }

        /// <summary>
        /// 現場完成補正処理画面のプロパティが変更されたときに実行します。
        /// </summary>
        /// <param name="sender">プロパティを所有するユーザーインターフェイス (UI) 要素</param>
        /// <param name="e">プロパティのイベントデータ</param>
        private void SelectedSiteClosingCorrectionOrdererCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 通常補正補正対象項目、通常補正リスト表示用得データテーブル、工事変更補正対象項目、工事変更補正リスト表示用得データテーブルを生成して更新する
            this.SetViewItems();
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 参照するExcelファイルを選択します。
        /// </summary>
        private void ReferenceExcelFileSiteCosingCorrection()
        {
            // FilterIndex is 1-based, so 1 selects the .xlsx filter by default; the initial folder
            // comes from the shared Excel configuration.
            var dialog = new OpenFileDialog
            {
                Title = "ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false
            };

            var dialogResult = dialog.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true (OK) replaces the path, so
            // cancelling keeps the previous selection.
            if (dialogResult == true)
            {
                // Assigning a new PathListViewModel pushes a value into the path stream of the
                // command's CombineLatest, re-evaluating whether execute is enabled.
                this.SiteClosingCorrectionPath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        /// <summary>
        /// Execeから呼び出されるメソッドです。
        /// </summary>
        private void Execute()
        {
            // Returns without any message when a selection is missing; the path's text itself is
            // checked only by the command's enabling condition.
            if (this.SelectedSiteClosingCorrectionYears.Value == null ||
                this.SelectedSiteClosingCorrectionOrdererCategory.Value == null ||
                this.SiteClosingCorrectionPath.Value == null)
            {
                return;
            }

            // Every failure in this block, including the user's own cancellation, ends in the
            // single error dialog in the catch below, and nothing after the failing step runs.
            try
            {
                // The model receives the revision key, the orderer category key, the workbook
                // path, the selected Excel version and the current management user code, so it can
                // check and load for exactly the data shown on screen.
                var execute = new LoadSiteClosingCorrectionModel(
                    this.SelectedSiteClosingCorrectionYears.Value.Year,
                    this.SelectedSiteClosingCorrectionYears.Value.Month,
                    this.SelectedSiteClosingCorrectionYears.Value.Revision,
                    this.SelectedSiteClosingCorrectionOrdererCategory.Value.Key,
                    this.SiteClosingCorrectionPath.Value.Path,
                    this.ExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

                // 通常補正の登録済みチェック
                execute.CheckNormalSiteClosingCorrectionRegistered();
                // The registered check must run before TryGetAlertMessage so that an alert about
                // existing normal corrections is available to show here.
                if (execute.TryGetAlertMessage(out var message))
                {
                    // A Yes/No dialog lets the user decide whether to overwrite corrections that
                    // are already registered.
                    var yesno = new YesNoMessageBoxView("Privizo", message);
                    yesno.ShowDialog();
                    if (yesno.MessageBoxResult != MessageBoxResult.Yes)
                    {
                        // Cancelling is signalled by throwing, so the catch shows this text in a
                        // message box and neither the load nor the grid refresh happens.
                        throw new Exception("ユーザー選択による処理の中止");
                    }
                }

                // 実行
                execute.Execute();

                // 画面の表示項目を更新
                this.SetViewItems();

                // The success dialog appears only after both the load and the grid rebuild
                // completed without throwing.
                var yesMessageView = new MessageBoxView("Privizo", @"正常に終了しました");
                yesMessageView.ShowDialog();
            }
            catch (Exception e)
            {
                // Only the exception message is shown; the exception type and stack are not
                // reported.
                var exceptionView = new MessageBoxView("Privizo", e.Message);
                exceptionView.ShowDialog();
            }
        }

        /// <summary>
        /// 年月リビジョンを取得して画面に設定します。
        /// </summary>
        private void GetSiteClosingYears()
        {
            // Each stored year, month and revision becomes one list entry; ToArray materializes
            // the query once so the binding does not re-run it.
            var year = new SiteClosingCorrectionModel().GetSiteClosingCorrectionYears();
            this.SiteClosingCorrectionYears.Value =
                year.Select(x => new YearsListViewModel(
                        x.SiteClosingCorrectionYear,
                        x.SiteClosingCorrectionMonth,
                        x.SiteClosingCorrectionRevision))
                    .ToArray();
        }

        /// <summary>
        /// 選択された年月リビジョンの発注者区分ドロップダウンリストを最新の状態にして画面に設定します。
        /// </summary>
        private void GetSiteClosingCorrectionOrdererCategories()
        {
            // Called when the selection is cleared as well, in which case the existing category
            // list is left unchanged.
            if (this.SelectedSiteClosingCorrectionYears.Value == null)
            {
                return;
            }

            // Categories are queried for the exact year, month and revision of the current
            // selection.
            var ordererCategory = new SiteClosingCorrectionModel()
                .GetSiteClosingCorrectionOrdererCategories(
                    this.SelectedSiteClosingCorrectionYears.Value.Year,
                    this.SelectedSiteClosingCorrectionYears.Value.Month,
                    this.SelectedSiteClosingCorrectionYears.Value.Revision);

            // Each category's code becomes the Key that is later passed to the load model and to
            // every correction query.
            if (ordererCategory.Any())
            {
                this.SiteClosingCorrectionOrdererCategories.Value = ordererCategory
                    .Select(x => new KeyValueListViewModel(x.SiteClosingCorrectionOrdererCategoryCode,
                        x.SiteClosingCorrectionOrdererCategoryName))
                    .ToArray();
            }
            else
            {
                // An empty sequence rather than null is assigned, so a bound list shows no entries
                // instead of keeping stale ones.
                this.SiteClosingCorrectionOrdererCategories.Value =
                    Enumerable.Empty<KeyValueListViewModel>();
            }
        }

        /// <summary>
        /// 通常補正補正対象項目、各補正リスト表示用データテーブルを作成し、現場完成補正処理画面に設定します。
        /// </summary>
        private void SetViewItems()
        {
            // 通常補正
            this.CorrectionItemNormal.Value = CreateItem(SiteClosingSectionType.Normal);
            // The table is created after the item so both reflect the same selection; both return
            // empty objects when either selection is null.
            this.CorrectionTableNormal.Value = CreateDataTable(SiteClosingSectionType.Normal);
            // The grid is visible only when the table has both columns and rows; an empty table
            // from a missing selection or an absence of rates collapses it.
            this.CorrectionTableNormalVisibility.Value =
                this.CorrectionTableNormal.Value.Columns.Count > 0 &&
                this.CorrectionTableNormal.Value.Rows.Count > 0
                    ? Visibility.Visible
                    : Visibility.Collapsed;

            // 工事変更補正
            this.CorrectionItemChange.Value = CreateItem(SiteClosingSectionType.Change);
            this.CorrectionTableChange.Value = CreateDataTable(SiteClosingSectionType.Change);
            // Same visibility rule as the normal section, evaluated independently, so one section
            // can be shown while the other is collapsed.
            this.CorrectionTableChangeVisibility.Value =
                this.CorrectionTableChange.Value.Columns.Count > 0 &&
                this.CorrectionTableChange.Value.Rows.Count > 0
                    ? Visibility.Visible
                    : Visibility.Collapsed;
        }

        /// <summary>
        /// 現場完成補正処理画面の補正対象項目を作成します。
        /// </summary>
        /// <returns>データビューモデル</returns>
        private SiteClosingCorrectionItemViewModel CreateItem(SiteClosingSectionType sectionType)
        {
            // With no revision or category selected, an empty item is returned so the screen shows
            // blank values instead of failing.
            if (this.SelectedSiteClosingCorrectionYears.Value == null ||
                this.SelectedSiteClosingCorrectionOrdererCategory.Value == null)
            {
                return new SiteClosingCorrectionItemViewModel();
            }

            // The section enum is compared as a short because the stored correction records hold
            // the section as a numeric value.
            var sectionValue = (short)sectionType;

            var item = this.SelectedSiteClosingCorrectionYears.Value;
            var year = item.Year;
            var month = item.Month;
            var revision = item.Revision;
            var ordererCategory = this.SelectedSiteClosingCorrectionOrdererCategory.Value.Key;

            // SingleOrDefault returns null when no record has this section and throws
            // InvalidOperationException when more than one does.
            var entity = new SiteClosingCorrectionModel().GetSiteClosingCorrections(year, month, revision,
                    ordererCategory)
                .SingleOrDefault(x => x.SiteClosingSection == sectionValue);

            // A missing record for this section yields an empty item, matching the no-selection
            // case.
            if (entity == null)
            {
                return new SiteClosingCorrectionItemViewModel();
            }

            return new SiteClosingCorrectionItemViewModel(entity);
        }

        /// <summary>
        /// データグリッド表示用のデータテーブルを作成します。
        /// </summary>
        /// <returns>データテーブル</returns>
        private DataTable CreateDataTable(SiteClosingSectionType sectionType)
        {
            // Same guard as CreateItem: without both selections an empty table is returned and
            // SetViewItems collapses the grid.
            if (this.SelectedSiteClosingCorrectionYears.Value == null ||
                this.SelectedSiteClosingCorrectionOrdererCategory.Value == null)
            {
                return new DataTable();
            }

            // Every list below is filtered by this value, so the normal and change grids are built
            // from the same queries but disjoint records.
            var sectionValue = (short)sectionType;

            // One model instance serves all five correction queries that follow.
            var correction = new SiteClosingCorrectionModel();

            var item = this.SelectedSiteClosingCorrectionYears.Value;
            var year = item.Year;
            var month = item.Month;
            var revision = item.Revision;
            var ordererCategory = this.SelectedSiteClosingCorrectionOrdererCategory.Value.Key;

            // 進捗コードマスタ
            var accompCode = new SiteClosingCorrectionAccomplishCodeModel()
                .GetSiteClosingCorrectionAccomplishCodes();

            // 進捗
            var accompList = correction
                .GetSiteClosingCorrectionAccomplishes(year, month, revision, ordererCategory)
                .Where(x => x.SiteClosingSection == sectionValue).OrderBy(x => x.AccomplishOrder).ToArray();

            // 補正種別
            var kindList = correction.GetSiteClosingCorrectionKinds(year, month, revision, ordererCategory)
                .Where(x => x.SiteClosingSection == sectionValue).OrderBy(x => x.CorrectionKindSequence).ToArray();

            // 補正率
            var rateList = correction.GetSiteClosingCorrectionRates(year, month, revision, ordererCategory)
                .Where(x => x.SiteClosingSection == sectionValue).ToArray();

            // 基礎単価
            var basicUnitPriceList = correction
                .GetSiteClosingBasicUnitPriceCorrections(year, month, revision, ordererCategory)
                .Where(x => x.SiteClosingSection == sectionValue).ToArray();

            // 経費
            var expenseCorrectionList = correction
                .GetSiteClosingExpenseCorrections(year, month, revision, ordererCategory)
                .Where(x => x.SiteClosingSection == sectionValue).ToArray();

            // All queries run before this check; without any rate for this section no table is
            // built at all, even when kinds or accomplishments exist.
            if (!rateList.Any())
            {
                return new DataTable();
            }

            // データテーブルを作成
            // ・列を作成
            var table = new DataTable();
            // The eight fixed columns are added in the same order that each row fills them: kind
            // name, kind, basic price type, display name, icon file, target, rounding formula,
            // formula parameter.
            table.Columns.Add("補正対象項目名");
            table.Columns.Add("種別");
            table.Columns.Add("対象基礎単価タイプ" + Environment.NewLine);
            table.Columns.Add("補正表示名称");
            table.Columns.Add("補正アイコン" + Environment.NewLine + @"ファイル名称");
            table.Columns.Add("補正対象");
            table.Columns.Add("単価端数計算式");
            table.Columns.Add("計算式パラメーター");

            // ・進捗
            foreach (var ac in accompList)
            {
                // The accomplishment name comes from the accomplish-code master; when the code is
                // not in the master an empty string is used instead of failing.
                var accCode = accompCode.FirstOrDefault(x => x.AccomplishCode == ac.AccomplishCode)?.AccomplishName ??
                              string.Empty;
                // Each accomplishment adds one column whose header stacks master name, code, local
                // name and a default mark on separate lines; columns follow AccomplishOrder
                // because accompList was sorted by it.
                table.Columns.Add(accCode + Environment.NewLine + ac.AccomplishCode + Environment.NewLine +
                                  ac.LocalAccomplishName + Environment.NewLine +
                                  (ac.DefaultSetting == 1 ? "○デフォルト" : string.Empty));
            }

            // 行を作成
            foreach (var kind in kindList)
            {
                    // Each row starts with the kind name, and rows follow CorrectionKindSequence
                    // because kindList was sorted by it.
                    var row = new List<string>() { kind.CorrectionKindName };

                    // A kind is shown as a basic unit price correction when a matching record
                    // exists; the expense list is consulted only otherwise.
                    var baseUnit = basicUnitPriceList.FirstOrDefault(x =>
                        x.CorrectionKindSequence == kind.CorrectionKindSequence);
                    if (baseUnit != null)
                    {
                        row.Add("基礎単価");
                        // The stored numeric values are converted with EnumExtension.ToEnum, which
                        // is passed Base as its second argument, and shown through GetDisplayName.
                        row.Add(EnumExtension.ToEnum(baseUnit.TargetBasicUnitPriceType, BasicUnitPriceType.Base)
                            .GetDisplayName());
                        row.Add(baseUnit.CorrectionDisplayName);
                        row.Add(baseUnit.CorrectionIconFileName);
                        row.Add(EnumExtension.ToEnum(baseUnit.CorrectionTarget, CorrectionTargetType.Base)
                            .GetDisplayName());
                        row.Add(baseUnit.UnitPriceRoundFormula);
                        row.Add(string.Empty);
                    }
                    else
                    {
                        // Expense corrections fill only the formula parameter; the other six fixed
                        // columns are blank so the parameter still lands in the eighth column.
                        var expense = expenseCorrectionList.FirstOrDefault(x =>
                            x.CorrectionKindSequence == kind.CorrectionKindSequence);
                        if (expense != null)
                        {
                            row.Add("経費");
                            row.Add(string.Empty);
                            row.Add(string.Empty);
                            row.Add(string.Empty);
                            row.Add(string.Empty);
                            row.Add(string.Empty);
                            row.Add(expense.FormulaParameter);
                        }
                        else
                        {
                            row.AddRange(Enumerable.Repeat(string.Empty, 7));
                        }
                    }

                    // 進捗率は"進捗順"になるようにソート
                    foreach (var r in rateList
                        .Where(x => x.CorrectionKindSequence == kind.CorrectionKindSequence)
                        .Join(accompList,
                            r => r.AccomplishCode,
                            a => a.AccomplishCode,
                            (r, a) => (r, a))
                        .OrderBy(x => x.a.AccomplishOrder)
                        .Select(x => x.r)
                        .ToArray())
                    {
                        // The inner join drops rates whose accomplish code is not among this
                        // section's accomplishments, and ordering by AccomplishOrder puts each
                        // rate under the accomplishment column created above.
                        row.Add(DecimalToString(r.CorrectionRate.ToString()));
                    }

                    // DataTable.Rows.Add maps the values to columns by position, which is why each
                    // branch above adds its fixed values in exactly the column order.
                    table.Rows.Add(row.ToArray());
            }

            // 列ヘッダーテキスト変更
            var head = Enumerable.Range(0, table.Columns.Count).Select(i =>
            {
                // The visible header text moves to Caption, and ColumnName becomes Columns0,
                // Columns1 and so on, giving every column a plain, unique name without line
                // breaks.
                table.Columns[i].Caption = table.Columns[i].ColumnName;
                // ToArray on the Select below forces this lazy loop to run; without it no column
                // would be renamed.
                table.Columns[i].ColumnName = "Columns" + i;
                return i;
            }).ToArray();

            // The returned table replaces the bound table wholesale rather than being edited in
            // place.
            return table;
        }

        /// <summary>
        /// 小数点の部分がゼロなら整数に変換する
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>変換後の文字列</returns>
        private static string DecimalToString(string value)
        {
            // The string is trimmed only when it contains a dot, so "100" is never reduced to "1";
            // "2.000" trims to "2.", parses as 2 and returns "2", while "1.2500" becomes "1.25".
            if (!string.IsNullOrEmpty(value) && value.IndexOf(".") >=0 && decimal.TryParse(value.TrimEnd('0'), out var d))
            {
                return d.ToString();
            }

            // Values without a dot, empty values and strings that fail to parse are returned
            // exactly as given.
            return value;
        }

        #endregion
    }
}
