/*
 * Provides static helpers for view models: one lets a model load only after its duplicate checks
 * pass, the other keeps the static BasicUnitPriceDisplayCodeStore in step with a year and category
 * selection. LoadWithDuplicateCheck runs the model's three checks in a fixed order and shows each
 * failing message in a dialog. It calls Load only when every check passes or the user accepts the
 * warning. Otherwise it throws a plain Exception, so callers must catch it to abandon the load.
 */
using System;
using Prism.Regions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Models.DuplicateChecks;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases
{
    /// <summary>
    /// 重複チェック機能サポートする基底ViewModelです。
    /// </summary>
    public abstract class BaseDuplicateCheckableViewModel : BaseViewModel
    {
        protected BaseDuplicateCheckableViewModel(IRegionManager regionManager) : base(regionManager)
        {
        }

        /// <summary>
        /// 重複チェックしてロードします。
        /// </summary>
        protected static void LoadWithDuplicateCheck(IDuplicateCheckableLoadModel model)
        {
            // 内部コード重複チェック
            string errorMessageCode = model.DuplicateCheckExcelCode();
            // A null or empty code means no internal-code duplicate. Any other value is shown and
            // always aborts, with no choice to continue.
            if (!string.IsNullOrEmpty(errorMessageCode))
            {
                MessageBoxView messageBoxView = new MessageBoxView("Privizo", errorMessageCode);
                messageBoxView.ShowDialog();
                throw new Exception("内部コード重複");
            }

            // 表示用コード重複チェック
            string errorMessageDisplayCode = model.DuplicateCheckExcelDisplayCode();
            // A display-code duplicate is only a warning. Pressing Yes moves on to the general
            // duplicate check.
            if (!string.IsNullOrEmpty(errorMessageDisplayCode))
            {
                YesNoMessageBoxView yesNoMessageBoxView = new YesNoMessageBoxView("Privizo", errorMessageDisplayCode);
                yesNoMessageBoxView.ShowDialog();
                // Any result other than Yes aborts before DuplicateCheck or Load runs.
                if (yesNoMessageBoxView.MessageBoxResult != System.Windows.MessageBoxResult.Yes)
                {
                    throw new Exception("ユーザー選択による処理の中止");
                }
            }

            // 重複チェック
            string errorMessage = model.DuplicateCheck();
            // This is the same yes/no gate as the display-code check, and it is the last chance to
            // stop before Load.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                YesNoMessageBoxView yesNoMessageBoxView = new YesNoMessageBoxView("Privizo", errorMessage);
                yesNoMessageBoxView.ShowDialog();
                if (yesNoMessageBoxView.MessageBoxResult != System.Windows.MessageBoxResult.Yes)
                {
                    throw new Exception("ユーザー選択による処理の中止");
                }
            }

            // Reached only when each check returned empty or was accepted, so Load never runs
            // after a refused warning.
            model.Load();
        }

        /// <summary>
        /// 基本単価データコードの重複チェックデータを作成します。
        /// </summary>
        /// <param name="selectedBasicUnitPriceYear">基本単価年号</param>
        /// <param name="selectedBasicUnitPriceCategory">基本単価区分</param>
        protected static void CreateBasicUnitPriceDisplayCodeDuplicateChackData(YearsListViewModel selectedBasicUnitPriceYear, KeyValueListViewModel selectedBasicUnitPriceCategory)
        {
            // Without both a year and a category there is nothing to build from. The store is
            // reset instead of keeping data made for an earlier selection.
            if (selectedBasicUnitPriceYear == null || selectedBasicUnitPriceCategory == null)
            {
                BasicUnitPriceDisplayCodeStore.Reset();
                return;
            }

            // Year, month and revision come straight from the year selection and the category's
            // Key is the last value. The category's Value text is not used.
            BasicUnitPriceDisplayCodeStore.Create(selectedBasicUnitPriceYear.Year, selectedBasicUnitPriceYear.Month, selectedBasicUnitPriceYear.Revision, selectedBasicUnitPriceCategory.Key);
        }
    }
}
