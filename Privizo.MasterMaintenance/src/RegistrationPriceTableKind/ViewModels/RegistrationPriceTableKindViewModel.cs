/*
 * Backs a screen that pairs a price table version (year, month, revision) and an orderer category
 * with one yardstick version and one construction package version. Selections cascade: the
 * constructor loads the price table versions, picking one reloads the orderer categories and
 * clears everything below it, and picking a category loads the existing pairing plus the yardstick
 * and construction package lists. Adding builds an entity from the four selections, passes two
 * duplicate checks that the user may override, and saves it. Removing deletes the pairing for the
 * selected version and category, and both outcomes are reported in a message box.
 */
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Models.DuplicateChecks;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Prism.Regions;
using Reactive.Bindings;
using System;
using System.Reactive.Linq;
using System.Text;
using System.Linq;
using System.Collections.Generic;

namespace Privizo.MasterMaintenance.Pages.RegistrationPriceTableKind.ViewModels
{

    /// <summary>
    /// State lives in reactive properties bound to the view, and the PropertyChanged handlers wired
    /// in the constructor drive the cascade between them.
    /// </summary>
    class RegistrationPriceTableKindViewModel : BaseViewModel
    {

        public ReactiveCommand ReturnCommand { get; private set; }

        /// <summary>
        /// Price table versions loaded at construction, with the user's choice held in
        /// SelectedPriceTableYears.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> PriceTableYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        public ReactiveProperty<YearsListViewModel> SelectedPriceTableYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        public ReactiveProperty<List<KeyValueListViewModel>> PriceTableOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactiveProperty<KeyValueListViewModel> SelectedPriceTableOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        public ReactiveCommand AddPriceTableKindCommand { get; private set; }

        public ReactiveCommand RemovePriceTableKindCommand { get; private set; }

        /// <summary>
        /// Yardstick version currently registered for the selected price table version and
        /// category. It is null when none exists and is refreshed after a successful add or remove.
        /// </summary>
        public ReactiveProperty<YearsListViewModel> PriceTableKindYardstickYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        public ReactiveProperty<YearsListViewModel> PriceTableKindConstructionPackageYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// Selectable yardstick versions, filled only after both the price table version and the
        /// category are chosen.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> YardstickYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        public ReactiveProperty<YearsListViewModel> SelectedYardstickYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        public ReactiveProperty<List<YearsListViewModel>> ConstructionPackageYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        public ReactiveProperty<YearsListViewModel> SelectedConstructionPackageYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        public RegistrationPriceTableKindViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ =>
            {
                this.Return();
            });

            // Add is enabled only while both a yardstick and a construction package version are
            // selected. Both selections are reset to null whenever an upstream selection reloads,
            // which disables the command again.
            this.AddPriceTableKindCommand
                = SelectedYardstickYears
                    .CombineLatest(
                        SelectedConstructionPackageYears,
                        (y, c) => y != null && c != null)
                .ToReactiveCommand();
            this.AddPriceTableKindCommand.Subscribe(_ =>
            {
                this.AddPriceTableKind();
            });

            // Remove needs a price table version and a category, the two parts of the key passed
            // to the delete call.
            this.RemovePriceTableKindCommand
                = SelectedPriceTableYears
                    .CombineLatest(
                        SelectedPriceTableOrdererCategory,
                        (y, o) => y != null && o != null)
                .ToReactiveCommand();
            this.RemovePriceTableKindCommand.Subscribe(_ =>
            {
                this.RemovePriceTableKind();
            });

            // These handlers run on value changes, including changes to null made by the reload
            // methods. For example, GetPriceTableOrdererCategories setting the category to null
            // fires the category handler, whose loaders then return early on their null guards.
            this.SelectedPriceTableYears.PropertyChanged += SelectedPriceTableYears_PropertyChanged;
            this.SelectedPriceTableOrdererCategory.PropertyChanged += SelectedPriceTableOrdererCategory_PropertyChanged;

            // Fills the first list so the cascade has a starting point; all dependent properties
            // start cleared.
            this.GetPriceTableYears();

        }

        /// <summary>
        /// Detaches the handlers attached in the constructor when the instance is finalized.
        /// </summary>
        ~RegistrationPriceTableKindViewModel()
        {
            this.SelectedPriceTableYears.PropertyChanged -= SelectedPriceTableYears_PropertyChanged;
            this.SelectedPriceTableOrdererCategory.PropertyChanged -= SelectedPriceTableOrdererCategory_PropertyChanged;
        }

        private void SelectedPriceTableYears_PropertyChanged(
            object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A new price table version invalidates the categories and every selection that
            // depends on them.
            this.GetPriceTableOrdererCategories();
        }

        private void SelectedPriceTableOrdererCategory_PropertyChanged(
            object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The registered pairing and both selectable lists depend on the same two selections.
            // Each loader checks them itself, so the order here carries no dependency.
            this.GetPriceTableKind();
            this.GetYardstickYears();
            this.GetConstructionPackageYears();
        }

        private void Return()
        {
            // KeepAlive is cleared before the navigation request so it is already false when the
            // region handles the switch to the main menu.
            this.KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void AddPriceTableKind()
        {
            // The entity is built once and shared by both duplicate checks and the save, so all
            // three see the same values and timestamp.
            var entity = this.CreatePriceTableKindEntity();

            // A non-empty message means a possible duplicate. Any answer other than Yes shows an
            // abort notice and returns before anything is saved.
            var message = (new PriceTableDisplayCodeDuplicateChecker(entity, PriceTableKindCheckType.None)).GetAlertMessage();
            if (!string.IsNullOrEmpty(message))
            {
                var dialog = new YesNoMessageBoxView("Privizo", message);
                dialog.ShowDialog();
                if (dialog.MessageBoxResult != System.Windows.MessageBoxResult.Yes)
                {
                    var abort = new MessageBoxView("Privizo", "ユーザー選択による処理の中止");
                    abort.ShowDialog();
                    return;
                }
            }
            {
                // The second check uses the Yardstick check type and follows the same
                // confirm-or-abort pattern. It runs only after the first check found nothing or
                // the user confirmed.
                var message2 = (new PriceTableDisplayCodeDuplicateChecker(entity, PriceTableKindCheckType.Yardstick)).GetAlertMessage();
                if (!string.IsNullOrEmpty(message2))
                {
                    var dialog = new YesNoMessageBoxView("Privizo", message2);
                    dialog.ShowDialog();
                    if (dialog.MessageBoxResult != System.Windows.MessageBoxResult.Yes)
                    {
                        var abort = new MessageBoxView("Privizo", "ユーザー選択による処理の中止");
                        abort.ShowDialog();
                        return;
                    }
                }

            }

            // The save outcome is read only through HasError and ToString, and the text from
            // ToString is embedded in the error dialog.
            var result = (new RegistrationPriceTableKindModel()).EntryPriceTableKind(entity);

            StringBuilder messageBuilder = new StringBuilder();
            if (result.HasError())
            {
                messageBuilder.Append(string.Format("エラーが発生しました\nエラー内容\n{0}", result.ToString()));
            }
            else
            {
                // On success the registered display is set from the current selections rather than
                // reloaded from the database.
                PriceTableKindYardstickYears.Value = SelectedYardstickYears.Value;
                PriceTableKindConstructionPackageYears.Value = SelectedConstructionPackageYears.Value;
                messageBuilder.Append("正常に終了しました");
            }
            var messageBox = new MessageBoxView("Privizo", messageBuilder.ToString());
            messageBox.ShowDialog();
        }

        private void RemovePriceTableKind()
        {
            // Deletes by price table year, month, revision and category code. The selections are
            // not null-checked here, so this relies on the command being enabled only when both
            // are set.
            var result = (new RegistrationPriceTableKindModel()).DeletePriceTableYears(
                SelectedPriceTableYears.Value.Year,
                SelectedPriceTableYears.Value.Month,
                SelectedPriceTableYears.Value.Revision,
                SelectedPriceTableOrdererCategory.Value.Key);
            StringBuilder messageBuilder = new StringBuilder();
            if (result.HasError())
            {
                messageBuilder.Append(string.Format("エラーが発生しました\nエラー内容\n{0}", result.ToString()));
            }
            else
            {
                // After a successful delete the displays get empty instances, whereas
                // GetPriceTableKind sets them to null when nothing is registered.
                PriceTableKindYardstickYears.Value = new YearsListViewModel();
                PriceTableKindConstructionPackageYears.Value = new YearsListViewModel();
                messageBuilder.Append("正常に終了しました");
            }
            var messageBox = new MessageBoxView("Privizo", messageBuilder.ToString());
            messageBox.ShowDialog();
        }

        private PriceTableKindDBEntity CreatePriceTableKindEntity()
        {
            // New registrations are always enabled and stamped with the logged-in management
            // user's code and the local time from DateTime.Now.
            return new PriceTableKindDBEntity()
            {
                PriceTableYear = SelectedPriceTableYears.Value.Year,
                PriceTableMonth = SelectedPriceTableYears.Value.Month,
                PriceTableRevision = SelectedPriceTableYears.Value.Revision,
                PriceTableOrdererCategoryCode = SelectedPriceTableOrdererCategory.Value.Key,
                YardstickYear = SelectedYardstickYears.Value.Year,
                YardstickMonth = SelectedYardstickYears.Value.Month,
                YardstickRevision = SelectedYardstickYears.Value.Revision,
                ConstructionPackageYear = SelectedConstructionPackageYears.Value.Year,
                ConstructionPackageMonth = SelectedConstructionPackageYears.Value.Month,
                ConstructionPackageRevision = SelectedConstructionPackageYears.Value.Revision,
                Enabled = true,
                UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                UpdateTimestamp = DateTime.Now,
            };
        }

        private void GetPriceTableYears()
        {
            // Everything downstream is cleared before the list is replaced, so no stale category
            // or version selection survives a reload.
            PriceTableOrdererCategories.Value = null;
            SelectedPriceTableOrdererCategory.Value = null;
            PriceTableKindYardstickYears.Value = null;
            PriceTableKindConstructionPackageYears.Value = null;
            YardstickYears.Value = null;
            SelectedYardstickYears.Value = null;
            ConstructionPackageYears.Value = null;
            SelectedConstructionPackageYears.Value = null;
            var priceTableYears = new PriceTableYearsModel();
            PriceTableYears.Value = priceTableYears.GetPriceTableYears()
                .Select(x => new YearsListViewModel(x.PriceTableYear, x.PriceTableMonth, x.PriceTableRevision)).ToList();
        }

        private void GetPriceTableOrdererCategories()
        {
            // The handler also fires when the selection becomes null, and then there is nothing to
            // query.
            if (SelectedPriceTableYears.Value == null) return;

            PriceTableOrdererCategories.Value = null;
            SelectedPriceTableOrdererCategory.Value = null;
            PriceTableKindYardstickYears.Value = null;
            PriceTableKindConstructionPackageYears.Value = null;
            YardstickYears.Value = null;
            SelectedYardstickYears.Value = null;
            ConstructionPackageYears.Value = null;
            SelectedConstructionPackageYears.Value = null;

            var priceTableOrdererCategories = new PriceTableOrdererCategoryModel().GetPriceTableOrdererCategories(
                SelectedPriceTableYears.Value.Year, SelectedPriceTableYears.Value.Month, SelectedPriceTableYears.Value.Revision);
            // An empty result leaves the category list null rather than an empty list.
            if (priceTableOrdererCategories.Count == 0)
            {
                PriceTableOrdererCategories.Value = null;
                return;
            }

            PriceTableOrdererCategories.Value = priceTableOrdererCategories
                .Select(x => new KeyValueListViewModel(x.PriceTableOrdererCategoryCode, x.PriceTableOrdererCategoryName)).ToList();
        }

        private void GetPriceTableKind()
        {
            // Both parts of the lookup key must be present. The category is briefly null during
            // every upstream reload.
            if (SelectedPriceTableYears.Value == null) return;
            if (SelectedPriceTableOrdererCategory.Value == null) return;

            var priceTableKind = new RegistrationPriceTableKindModel().GetPriceTableKind(
                SelectedPriceTableYears.Value.Year,
                SelectedPriceTableYears.Value.Month,
                SelectedPriceTableYears.Value.Revision,
                SelectedPriceTableOrdererCategory.Value.Key);
            // No registered pairing exists for this version and category, so both displays are
            // cleared.
            if (priceTableKind == null)
            {
                PriceTableKindYardstickYears.Value = null;
                PriceTableKindConstructionPackageYears.Value = null;
                return;
            }

            PriceTableKindYardstickYears.Value = new YearsListViewModel(priceTableKind.YardstickYear, priceTableKind.YardstickMonth, priceTableKind.YardstickRevision);
            PriceTableKindConstructionPackageYears.Value = new YearsListViewModel(priceTableKind.ConstructionPackageYear, priceTableKind.ConstructionPackageMonth, priceTableKind.ConstructionPackageRevision);
        }

        private void GetYardstickYears()
        {
            if (SelectedPriceTableYears.Value == null) return;
            if (SelectedPriceTableOrdererCategory.Value == null) return;

            // Clearing the selection first disables Add until the user picks from the fresh list.
            YardstickYears.Value = null;
            SelectedYardstickYears.Value = null;

            var yardstickYears = new YardstickModel();
            YardstickYears.Value = yardstickYears.GetYardstickYears()
                .Select(x => new YearsListViewModel(x.YardstickYear, x.YardstickMonth, x.YardstickRevision)).ToList();
        }

        private void GetConstructionPackageYears()
        {
            if (SelectedPriceTableYears.Value == null) return;
            if (SelectedPriceTableOrdererCategory.Value == null) return;

            // The construction package list is cleared and reloaded the same way as the yardstick
            // list, keyed only on both upstream selections being present.
            ConstructionPackageYears.Value = null;
            SelectedConstructionPackageYears.Value = null;

            var yardstickYears = new ConstructionPackageModel();
            ConstructionPackageYears.Value = yardstickYears.GetConstructionPackageYears()
                .Select(x => new YearsListViewModel(x.ConstructionPackageYear, x.ConstructionPackageMonth, x.ConstructionPackageRevision)).ToList();
        }
    }
}
