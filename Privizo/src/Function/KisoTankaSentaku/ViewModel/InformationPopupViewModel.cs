/*
 * Fills the text of a basic unit price detail pop-up from whichever source holds the selected
 * price. The two public GetInformation overloads take a selection and work out where its data
 * lives: the price database, the construction's registered prices, custom items or a material
 * selection row. They then hand it to one private setter per source. Each setter writes the
 * reactive properties the view binds to, mostly through ConvertEmptyData so a null or empty value
 * shows a dash. Location, expense grouping and correction texts come from shared helpers that join
 * names looked up in the construction's dynamic master data. A property a setter does not assign
 * keeps the value from the previous call.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Location;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.Master.ExpenseKindAggregates;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Managers;
using Privizo.Core.StackData;
using Privizo.Core.Util;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.ViewModel.MaterialSelections;
using Privizo.Function.KisoTankaSentaku.Model;
using Privizo.Model.Corrections.Utilities;
using Privizo.Model.Location.Utilities;
using Privizo.Model.Utilities;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.Function.KisoTankaSentaku.ViewModel
{
    /// <summary>
    /// Derives from BindableBase but raises no change notifications itself; the view is updated
    /// through each ReactivePropertySlim, which notifies its subscribers when its Value is set to a
    /// different value.
    /// </summary>
    public class InformationPopupViewModel : BindableBase
    {
        /// <summary>
        /// All text properties start as empty strings and stay that way until the first
        /// GetInformation call that reaches a setter.
        /// </summary>
        public ReactivePropertySlim<string> RpDisplayCode { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpName { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpNameKana { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpNameAlias { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpStandardName { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpUnit { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpUnitPrice { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        /// <summary>
        /// True only when the source's unit price type is EstimatedUnitPrice; the special-price
        /// path always sets it to false.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEstimatedUnitPrice { get; private set; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// Starts as BasicUnitPrice, and the special-price path sets it back to BasicUnitPrice
        /// whatever the row holds.
        /// </summary>
        public ReactivePropertySlim<BasicUnitPriceType> RpBasicUnitPriceType { get; private set; } = new ReactivePropertySlim<BasicUnitPriceType>(BasicUnitPriceType.BasicUnitPrice);
        /// <summary>
        /// Written only by SetBasicUnitPriceInformation, and there only for the three sundry
        /// expense types; every other path leaves it unchanged.
        /// </summary>
        public ReactivePropertySlim<string> RpRate { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpAggregateCategory { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        /// <summary>
        /// Only registered and special prices supply a sub code; database prices and custom items
        /// always show a dash here.
        /// </summary>
        public ReactivePropertySlim<string> RpDisplaySubCode { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpUpdateDate { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpDocument { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpLocation { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpSelectionUnitPrice { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpComment { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpExpenseKindAggregates { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpCorrections { get; private set; } = new ReactivePropertySlim<string>(string.Empty);
        public ReactivePropertySlim<string> RpInvalidCorrections { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

        /// <summary>
        /// Shown wherever a value is null, empty or not carried by the selected source.
        /// </summary>
        private const string INVALID_DISPLAY_STR = "-";

        /// <summary>
        /// Routes a row from the basic unit price list by its hierarchy category. A null model or
        /// null BasicUnitPriceInformation returns before any property is touched. The category
        /// itself is read from BasicUnitPriceInformation, so that check applies to all three cases.
        /// Any category not listed throws NotSupportedException.
        /// </summary>
        public void GetInformation(BasicUnitPriceDataModel basicUnitPriceDataModel)
        {
            if (basicUnitPriceDataModel == null || basicUnitPriceDataModel.BasicUnitPriceInformation == null) return;

            switch (basicUnitPriceDataModel.BasicUnitPriceInformation.BasicUnitPriceHierarchyCategoryType)
            {
                case BasicUnitPriceHierarchyCategoryType.Default:
                    var data = basicUnitPriceDataModel.BasicUnitPriceInformation;
                    // The database rows are keyed by year, month, revision, category code and
                    // price code; the setter uses the same values again to find the price's
                    // location.
                    var (expenseKindAggregates, corrections) = DBUtility.GetBasicUnitPriceExpensesAndCorrectionsData(
                        data.BasicUnitPriceYear,
                        data.BasicUnitPriceMonth,
                        data.BasicUnitPriceRevision,
                        data.BasicUnitPriceCategoryCode,
                        data.BasicUnitPriceCode);
                    SetBasicUnitPriceInformation(data, expenseKindAggregates, corrections);
                    break;
                case BasicUnitPriceHierarchyCategoryType.RegistrationBasicUnitPrice:
                    // Registered prices are held as tuples, and only Item1 is searched; the first
                    // entry with a matching code wins. When none matches, null is passed on and
                    // SetRegistrationBasicUnitPrice returns without changing anything.
                    var registrationBasicUnitPrice = App.RpConstructionManager.Value.StackManager.Construction.RegistrationBasicUnitPrices.Select(x => x.Item1).FirstOrDefault(x => x.BasicUnitPriceCode.Value == basicUnitPriceDataModel.BasicUnitPriceCode);
                    SetRegistrationBasicUnitPrice(registrationBasicUnitPrice);
                    break;
                case BasicUnitPriceHierarchyCategoryType.OriginalBasicUnitPrice:
                    // Custom items are read from the database by price code alone, without year,
                    // month, revision or category.
                    var (originalExpenseKindAggregates, originalCorrections) = DBUtility.GetOriginalBasicUnitPriceExpensesAndCorrectionsData(basicUnitPriceDataModel.BasicUnitPriceCode);
                    SetOriginalBasicUnitPriceInformation(basicUnitPriceDataModel, originalExpenseKindAggregates, originalCorrections);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Resolves a material selection row by trying sources in a fixed order. It checks the
        /// construction's material basic unit prices first, then registered prices, and only then
        /// uses the row's StackIconType to choose between a custom or a special price. The first
        /// hit fills the pop-up and returns, so a code found among the material prices is always
        /// shown from database data, even if a registered price shares it. A row whose Value is
        /// null changes nothing, and a row matching no source throws NotSupportedException.
        /// </summary>
        public void GetInformation(PriceTableConditionMaterialSelectionListItemViewModel basicUnitPriceDataModel)
        {
            // The list item wraps the row's entity in Value; everything below reads from that
            // entity.
            var data = basicUnitPriceDataModel.Value;
            if (data == null) return;

            var basicUnitPriceCode = data.BasicUnitPriceCode;
            // Matches on price code only and takes the first material price with that code.
            var basicUnitPriceInformation = CoreContext.Construction.BasicUnitPriceAccessor.GetMaterialBasicUnitPrices().FirstOrDefault(x => x.BasicUnitPriceCode == basicUnitPriceCode);
            if (basicUnitPriceInformation != null)
            {
                var (expenseKindAggregates, corrections) = DBUtility.GetBasicUnitPriceExpensesAndCorrectionsData(
                    basicUnitPriceInformation.BasicUnitPriceYear,
                    basicUnitPriceInformation.BasicUnitPriceMonth,
                    basicUnitPriceInformation.BasicUnitPriceRevision,
                    basicUnitPriceInformation.BasicUnitPriceCategoryCode,
                    basicUnitPriceInformation.BasicUnitPriceCode);
                SetBasicUnitPriceInformation(basicUnitPriceInformation, expenseKindAggregates, corrections);
                return;
            }

            // Same tuple search as the other overload, reached here through
            // CoreContext.Construction.
            var registrationBasicUnitPrice = CoreContext.Construction.RegistrationBasicUnitPrices.Select(x => x.Item1).FirstOrDefault(x => x.BasicUnitPriceCode.Value == basicUnitPriceCode);
            if (registrationBasicUnitPrice != null)
            {
                SetRegistrationBasicUnitPrice(registrationBasicUnitPrice);
                return;
            }

            // Reached only when the code is neither a material price nor a registered price, so
            // the icon type alone decides the source.
            if (data.StackIconType == StackIconType.OriginalBasicUnitPrice)
            {
                var (expenseKindAggregates, corrections) = DBUtility.GetOriginalBasicUnitPriceExpensesAndCorrectionsData(basicUnitPriceCode);
                // Passing the row's entity selects the setter overload for material rows rather
                // than the one for BasicUnitPriceDataModel.
                SetOriginalBasicUnitPriceInformation(basicUnitPriceDataModel.Value, expenseKindAggregates, corrections);
                return;
            }
            else if (data.StackIconType == StackIconType.SpecialBasicUnitPrice)
            {
                // Special prices get no database or stack lookup; everything shown comes from the
                // row itself.
                SetSpecialBasicUnitFromMaterial(basicUnitPriceDataModel.Value);
                return;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Null or empty text becomes the dash, and anything else is returned unchanged, including
        /// whitespace-only text. For example, "" gives "-" and "m3" stays "m3".
        /// </summary>
        private string ConvertEmptyData(string target)
        {
            return string.IsNullOrEmpty(target) ? INVALID_DISPLAY_STR : target;
        }

        /// <summary>
        /// Fills the pop-up for a price read from the database. The location is looked up as a
        /// Default-category price, and the expense groupings and corrections come from the rows the
        /// caller read; either may be null and then shows a dash. The closing switch on
        /// BasicUnitPriceType decides whether the pop-up gets an aggregate category, a rate or
        /// neither.
        /// </summary>
        private void SetBasicUnitPriceInformation(
            BasicUnitPriceInformationEntity data,
            IEnumerable<ExpenseKindAggregateSettingDBEntity> expenseKindAggregates,
            IEnumerable<BasicUnitPriceToCorrectionDBEntity> corrections)
        {
            RpDisplayCode.Value = ConvertEmptyData(data.DisplayCode);
            RpName.Value = ConvertEmptyData(data.Name);
            RpNameKana.Value = ConvertEmptyData(data.NameKana);
            RpNameAlias.Value = ConvertEmptyData(data.NameAlias);
            RpStandardName.Value = ConvertEmptyData(data.StandardName);
            RpUnit.Value = ConvertEmptyData(data.Unit);
            RpUnitPrice.Value = ConvertEmptyData(data.UnitPrice.ToString());
            RpIsEstimatedUnitPrice.Value = data.UnitPriceType == UnitPriceType.EstimatedUnitPrice;
            RpBasicUnitPriceType.Value = data.BasicUnitPriceType;
            RpDisplaySubCode.Value = INVALID_DISPLAY_STR;
            // Formats as a four-digit year and two-digit month and day, each followed by its
            // Japanese marker. The result always contains those markers, so this field never turns
            // into the dash.
            RpUpdateDate.Value = ConvertEmptyData(data.UpdateDate.ToString("yyyy年MM月dd日"));
            RpDocument.Value = ConvertEmptyData(data.Document);
            RpSelectionUnitPrice.Value = ConvertEmptyData(data.SelectionUnitPrice);
            RpComment.Value = ConvertEmptyData(data.Remarks);

            // Together with the price code, this category identifies the database price when
            // LocationUtility searches the construction for where it sits.
            var basicUnitPriceCategory = new BasicUnitPriceCategoryEntity(
                data.BasicUnitPriceYear,
                data.BasicUnitPriceMonth,
                data.BasicUnitPriceRevision,
                data.BasicUnitPriceCategoryCode);
            var basicUnitPriceLocation = LocationUtility.GetBasicUnitPriceLocation(CoreContext.Construction, BasicUnitPriceHierarchyCategoryType.Default, basicUnitPriceCategory, data.BasicUnitPriceCode);
            RpLocation.Value = ConvertEmptyData(GetLocationText(basicUnitPriceLocation));

            // A null list shows a dash directly. An empty list, or one with nothing selected,
            // makes GetExpenseKindAggregatesText return empty, which ConvertEmptyData also turns
            // into a dash.
            if (expenseKindAggregates != null)
            {
                // Turns the database rows into entities whose IsSelected flags
                // GetExpenseKindAggregatesText filters on.
                var expenseKindAggregateEntities = App.RpConstructionManager.Value.StackManager.GetExpenseKindAggregates(expenseKindAggregates, false);
                RpExpenseKindAggregates.Value = ConvertEmptyData(GetExpenseKindAggregatesText(expenseKindAggregateEntities));
            }
            else
            {
                RpExpenseKindAggregates.Value = INVALID_DISPLAY_STR;
            }

            if (corrections != null)
            {
                // Correction entities are built against the construction's correction master and
                // this price's type, and SetCorrectionsText then splits them into selected and
                // invalid lists.
                var correctionEntities = CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(App.RpConstructionManager.Value.StackManager.Construction.DynamicMasterData.CorrectionMasterData, corrections, data.BasicUnitPriceType);
                SetCorrectionsText(correctionEntities);
            }
            else
            {
                RpCorrections.Value = INVALID_DISPLAY_STR;
                RpInvalidCorrections.Value = INVALID_DISPLAY_STR;
            }

            // Material and cost types show an aggregate category name, and the three sundry
            // expense types show Rate. Memo, BusinessLossPrevention and TemporaryCost show
            // neither. An unlisted type throws NotSupportedException after every other field has
            // already been written.
            switch (data.BasicUnitPriceType)
            {
                case BasicUnitPriceType.BasicUnitPrice:
                case BasicUnitPriceType.Loss:
                case BasicUnitPriceType.LaborCost:
                case BasicUnitPriceType.RentMachine:
                case BasicUnitPriceType.RentMaterial:
                case BasicUnitPriceType.MachineLoss:
                case BasicUnitPriceType.Material:
                    RpAggregateCategory.Value = GetAggregateCategoryText(data.AggregateCategoryCode);
                    break;
                case BasicUnitPriceType.SundryExpenseRate:
                case BasicUnitPriceType.SundryExpenseRateRound:
                case BasicUnitPriceType.SundryExpenseRound:
                    RpRate.Value = data.Rate.ToString();
                    break;
                case BasicUnitPriceType.Memo:
                case BasicUnitPriceType.BusinessLossPrevention:
                case BasicUnitPriceType.TemporaryCost:
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Fills the pop-up for a price registered in the construction, reading each field's Value
        /// from the stack entity. Kana and alias always show a dash for this source, while the sub
        /// code and aggregate category come from the entity. Expense groupings and corrections are
        /// held on the entity itself, so no database read is needed. A null entity, as when the
        /// code lookup found nothing, leaves every property unchanged.
        /// </summary>
        private void SetRegistrationBasicUnitPrice(BasicUnitPriceStackEntity data)
        {
            if (data == null) return;

            RpDisplayCode.Value = ConvertEmptyData(data.DisplayCode.Value);
            RpName.Value = ConvertEmptyData(data.Name.Value);
            RpNameKana.Value = INVALID_DISPLAY_STR;
            RpNameAlias.Value = INVALID_DISPLAY_STR;
            RpStandardName.Value = ConvertEmptyData(data.StandardName.Value);
            RpUnit.Value = ConvertEmptyData(data.Unit.Value);
            // Here the unit price is already held as text, so no conversion is needed before the
            // dash check.
            RpUnitPrice.Value = ConvertEmptyData(data.UnitPrice.Value);
            RpIsEstimatedUnitPrice.Value = data.UnitPriceType.Value == UnitPriceType.EstimatedUnitPrice;
            RpBasicUnitPriceType.Value = data.BasicUnitPriceType;
            RpAggregateCategory.Value = ConvertEmptyData(GetAggregateCategoryText(data.AggregateCategoryCode.Value));
            RpDisplaySubCode.Value = ConvertEmptyData(data.DisplaySubCode.Value);
            RpUpdateDate.Value = ConvertEmptyData(data.UpdateDate.Value.ToString("yyyy年MM月dd日"));
            RpDocument.Value = ConvertEmptyData(data.Document.Value);

            // The location is found from the stack entity itself rather than from a category
            // entity built by hand.
            var basicUnitPriceLocation = LocationUtility.GetBasicUnitPriceLocation(CoreContext.Construction, data);
            RpLocation.Value = ConvertEmptyData(GetLocationText(basicUnitPriceLocation));

            RpSelectionUnitPrice.Value = ConvertEmptyData(data.SelectionUnitPrice.Value);
            RpComment.Value = ConvertEmptyData(data.Remarks.Value);
            // If no grouping is selected, the helper returns empty and the field shows a dash.
            RpExpenseKindAggregates.Value = ConvertEmptyData(GetExpenseKindAggregatesText(data.ExpenseKindAggregates));
            SetCorrectionsText(data.Corrections);
        }

        /// <summary>
        /// Fills the pop-up for a custom item chosen from the price list, taking fields from the
        /// list model, where UpdateDate is already text. To find the location, it builds a
        /// temporary BasicUnitPriceStackEntity of StackType.OriginalBasicUnitPrice from the price
        /// code and the fixed OriginalBasicUnitPriceConstant year, month, revision and category
        /// code. That entity is held only in a local and serves only that lookup. A null expense or
        /// correction list shows a dash, as on the database path.
        /// </summary>
        private void SetOriginalBasicUnitPriceInformation(BasicUnitPriceDataModel data, IEnumerable<ExpenseKindAggregateSettingDBEntity> expenseKindAggregates, IEnumerable<BasicUnitPriceToCorrectionDBEntity> corrections)
        {
            RpDisplayCode.Value = ConvertEmptyData(data.DisplayCodeData.DisplayCode);
            RpName.Value = ConvertEmptyData(data.BasicUnitPriceName);
            RpNameKana.Value = ConvertEmptyData(data.BasicUnitPriceNameKana);
            RpNameAlias.Value = ConvertEmptyData(data.BasicUnitPriceNameAlias);
            RpStandardName.Value = ConvertEmptyData(data.BasicUnitPriceStandardName);
            RpUnit.Value = ConvertEmptyData(data.Unit);
            RpUnitPrice.Value = ConvertEmptyData(data.BaseUnitPrice);
            RpIsEstimatedUnitPrice.Value = data.UnitPriceType == UnitPriceType.EstimatedUnitPrice;
            RpBasicUnitPriceType.Value = data.BasicUnitPriceType;
            RpAggregateCategory.Value = ConvertEmptyData(GetAggregateCategoryText(data.BasicUnitPriceAggregateCategoryCode));
            RpDisplaySubCode.Value = INVALID_DISPLAY_STR;
            RpUpdateDate.Value = ConvertEmptyData(data.UpdateDate);
            RpDocument.Value = ConvertEmptyData(data.Document);
            RpSelectionUnitPrice.Value = ConvertEmptyData(data.SelectionUnitPrice);
            RpComment.Value = ConvertEmptyData(data.Remarks);

            // This overload reaches the stack manager through CoreContext, while the material-row
            // overload below goes through App.RpConstructionManager.
            var stackManager = CoreContext.StackManager;
            var basicUnitPriceStackEntity = new BasicUnitPriceStackEntity(
                data.BasicUnitPriceType,
                StackType.OriginalBasicUnitPrice);
            basicUnitPriceStackEntity.BasicUnitPriceCode.Value = data.BasicUnitPriceCode;
            basicUnitPriceStackEntity.BasicUnitPriceYear.Value = OriginalBasicUnitPriceConstant.Year;
            basicUnitPriceStackEntity.BasicUnitPriceMonth.Value = OriginalBasicUnitPriceConstant.Month;
            basicUnitPriceStackEntity.BasicUnitPriceRevision.Value = OriginalBasicUnitPriceConstant.Revision;
            basicUnitPriceStackEntity.BasicUnitPriceCategoryCode.Value = OriginalBasicUnitPriceConstant.CategoryCode;
            var basicUnitPriceLocation = LocationUtility.GetBasicUnitPriceLocation(stackManager.Construction, basicUnitPriceStackEntity);
            RpLocation.Value = ConvertEmptyData(GetLocationText(basicUnitPriceLocation));

            if (expenseKindAggregates != null)
            {
                var expsenseKindAggregateEntities = stackManager.GetExpenseKindAggregates(expenseKindAggregates, false);
                RpExpenseKindAggregates.Value = ConvertEmptyData(GetExpenseKindAggregatesText(expsenseKindAggregateEntities));
            }
            else
            {
                RpExpenseKindAggregates.Value = INVALID_DISPLAY_STR;
            }

            if (corrections != null)
            {
                var correctionEntities = CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(stackManager.Construction.DynamicMasterData.CorrectionMasterData, corrections, data.BasicUnitPriceType);
                SetCorrectionsText(correctionEntities);
            }
            else
            {
                RpCorrections.Value = INVALID_DISPLAY_STR;
                RpInvalidCorrections.Value = INVALID_DISPLAY_STR;
            }
        }

        /// <summary>
        /// Follows the same steps as the overload above for a custom item reached from a material
        /// selection row. The entity's field names differ here: DisplayCode, UnitPrice and
        /// AggregateCategoryCode.
        /// </summary>
        private void SetOriginalBasicUnitPriceInformation(
            Function.DaikaHyouSentaku.Model.Entities.MaterialSelections.PriceTableConditionMaterialSelectionExtensionEntity data,
            IEnumerable<ExpenseKindAggregateSettingDBEntity> expenseKindAggregates,
            IEnumerable<BasicUnitPriceToCorrectionDBEntity> corrections)
        {
            RpDisplayCode.Value = ConvertEmptyData(data.DisplayCode);
            RpName.Value = ConvertEmptyData(data.BasicUnitPriceName);
            RpNameKana.Value = ConvertEmptyData(data.BasicUnitPriceNameKana);
            RpNameAlias.Value = ConvertEmptyData(data.BasicUnitPriceNameAlias);
            RpStandardName.Value = ConvertEmptyData(data.BasicUnitPriceStandardName);
            RpUnit.Value = ConvertEmptyData(data.Unit);
            RpUnitPrice.Value = ConvertEmptyData(data.UnitPrice);
            RpIsEstimatedUnitPrice.Value = data.UnitPriceType == UnitPriceType.EstimatedUnitPrice;
            RpBasicUnitPriceType.Value = data.BasicUnitPriceType;
            RpAggregateCategory.Value = ConvertEmptyData(GetAggregateCategoryText(data.AggregateCategoryCode));
            RpDisplaySubCode.Value = INVALID_DISPLAY_STR;
            RpUpdateDate.Value = ConvertEmptyData(data.UpdateDate);
            RpDocument.Value = ConvertEmptyData(data.Document);
            RpSelectionUnitPrice.Value = ConvertEmptyData(data.SelectionUnitPrice);
            RpComment.Value = ConvertEmptyData(data.Remarks);

            var stackManager = App.RpConstructionManager.Value.StackManager;
            var basicUnitPriceStackEntity = new BasicUnitPriceStackEntity(
                data.BasicUnitPriceType,
                StackType.OriginalBasicUnitPrice);
            basicUnitPriceStackEntity.BasicUnitPriceCode.Value = data.BasicUnitPriceCode;
            basicUnitPriceStackEntity.BasicUnitPriceYear.Value = OriginalBasicUnitPriceConstant.Year;
            basicUnitPriceStackEntity.BasicUnitPriceMonth.Value = OriginalBasicUnitPriceConstant.Month;
            basicUnitPriceStackEntity.BasicUnitPriceRevision.Value = OriginalBasicUnitPriceConstant.Revision;
            basicUnitPriceStackEntity.BasicUnitPriceCategoryCode.Value = OriginalBasicUnitPriceConstant.CategoryCode;
            var basicUnitPriceLocation = LocationUtility.GetBasicUnitPriceLocation(stackManager.Construction, basicUnitPriceStackEntity);
            RpLocation.Value = ConvertEmptyData(GetLocationText(basicUnitPriceLocation));

            if (expenseKindAggregates != null)
            {
                var expsenseKindAggregateEntities = stackManager.GetExpenseKindAggregates(expenseKindAggregates, false);
                RpExpenseKindAggregates.Value = ConvertEmptyData(GetExpenseKindAggregatesText(expsenseKindAggregateEntities));
            }
            else
            {
                RpExpenseKindAggregates.Value = INVALID_DISPLAY_STR;
            }

            if (corrections != null)
            {
                var correctionEntities = CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(stackManager.Construction.DynamicMasterData.CorrectionMasterData, corrections, data.BasicUnitPriceType);
                SetCorrectionsText(correctionEntities);
            }
            else
            {
                RpCorrections.Value = INVALID_DISPLAY_STR;
                RpInvalidCorrections.Value = INVALID_DISPLAY_STR;
            }
        }

        /// <summary>
        /// Fills the pop-up for a special price from a material row. The row carries no kana,
        /// alias, document, location, selection price, expense groupings or corrections, so those
        /// always show a dash. The price type is fixed to BasicUnitPrice and the estimated flag to
        /// false. Every property except RpRate is overwritten.
        /// </summary>
        private void SetSpecialBasicUnitFromMaterial(
            PriceTableConditionMaterialSelectionExtensionEntity data)
        {
            if (data == null) return;

            RpDisplayCode.Value = ConvertEmptyData(data.BasicUnitPriceDisplayCode);
            RpName.Value = ConvertEmptyData(data.BasicUnitPriceName);
            RpNameKana.Value = INVALID_DISPLAY_STR;
            RpNameAlias.Value = INVALID_DISPLAY_STR;
            RpStandardName.Value = ConvertEmptyData(data.BasicUnitPriceStandardName);
            RpUnit.Value = ConvertEmptyData(data.Unit);
            RpUnitPrice.Value = ConvertEmptyData(data.UnitPrice.ToString());
            RpIsEstimatedUnitPrice.Value = false;
            RpBasicUnitPriceType.Value = BasicUnitPriceType.BasicUnitPrice;
            RpAggregateCategory.Value = ConvertEmptyData(GetAggregateCategoryText(data.AggregateCategoryCode));
            RpDisplaySubCode.Value = ConvertEmptyData(data.BasicUnitPriceDisplaySubCode);
            RpUpdateDate.Value = ConvertEmptyData(data.UpdateDate);
            RpDocument.Value = INVALID_DISPLAY_STR;
            RpLocation.Value = INVALID_DISPLAY_STR;
            RpSelectionUnitPrice.Value = INVALID_DISPLAY_STR;
            RpComment.Value = ConvertEmptyData(data.Remarks);
            RpExpenseKindAggregates.Value = INVALID_DISPLAY_STR;
            RpCorrections.Value = INVALID_DISPLAY_STR;
            RpInvalidCorrections.Value = INVALID_DISPLAY_STR;
        }

        /// <summary>
        /// Looks the code up in the construction's aggregate master through
        /// BasicUnitPriceAggregateUtility.GetCategory and returns that category's name. The name is
        /// read straight off the result, so callers rely on GetCategory returning a category for
        /// the code given.
        /// </summary>
        private string GetAggregateCategoryText(string basicUnitPriceAggregateCategoryCode)
        {
            return BasicUnitPriceAggregateUtility.GetCategory(basicUnitPriceAggregateCategoryCode, CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData).BasicUnitPriceAggregateCategoryName;
        }

        /// <summary>
        /// Builds a path from the category name followed by each node's name, with a '&gt;' before
        /// every node. For example, category A with nodes B and C gives "A&gt;B&gt;C", and with no
        /// nodes just "A". A null location returns empty, which callers turn into a dash.
        /// </summary>
        private string GetLocationText(BasicUnitPriceLocationEntity basicUnitPriceLocationEntity)
        {
            if (basicUnitPriceLocationEntity == null) return string.Empty;

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(basicUnitPriceLocationEntity.BasicUnitPriceCategoryName.Value);
            foreach (var locationListItemEntity in basicUnitPriceLocationEntity.Nodes)
            {
                stringBuilder.Append($">{locationListItemEntity.LocationName.Value}");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns empty when the list is empty or nothing in it is selected. Otherwise it walks
        /// the master's aggregates in master order and keeps those whose code matches a selected
        /// entity. Names therefore follow master order, not selection order, and a selected code
        /// missing from the master is dropped. For example, selected codes 2 and 1 with master
        /// order 1, 2, 3 give "name1 , name2".
        /// </summary>
        private string GetExpenseKindAggregatesText(IEnumerable<ExpenseKindAggregateEntity> expenseKindAggregates)
        {
            if (!expenseKindAggregates.Any() || !expenseKindAggregates.Any(x => x.IsSelected.Value)) return string.Empty;

            // This is a deferred query, so it is filtered again for each master entry tested
            // below.
            var selectedExpenseKindAggregates = expenseKindAggregates.Where(x => x.IsSelected.Value);
            var texts = App.RpConstructionManager.Value.Construction.DynamicMasterData.ExpenseKindAggregateMasterData.ExpenseKindAggregates
                .ToArray()
                .Where(x => selectedExpenseKindAggregates.Any(y => y.ExpenseKindAggregateCode.Value == x.ExpenseKindAggregateCode.Value))
                .Select(x => x.ExpenseKindAggregateName.Value);

            return string.Join(" , ", texts);
        }

        /// <summary>
        /// Writes both correction fields from one list: entries with IsSelected go to RpCorrections
        /// and entries with IsInvalid go to RpInvalidCorrections. An entry with both flags appears
        /// in both fields. Names come from a snapshot of the correction master taken once at the
        /// start, are listed in master order and are joined by " , ". When nothing matches, the
        /// field shows a dash.
        /// </summary>
        private void SetCorrectionsText(IEnumerable<CorrectionEntity> corrections)
        {
            var correctionsMasterDatas = App.RpConstructionManager.Value.Construction.DynamicMasterData.CorrectionMasterData.Corrections.ToArray();
            RpCorrections.Value = ConvertEmptyData(GetCorrectionsText(corrections.Where(x => x.IsSelected.Value)));
            RpInvalidCorrections.Value = ConvertEmptyData(GetCorrectionsText(corrections.Where(x => x.IsInvalid.Value)));

            // Each master row is tested once, so a code repeated in the input still yields its
            // name only once. An input code absent from the master adds nothing.
            string GetCorrectionsText(IEnumerable<CorrectionEntity> selectedCorrections)
            {
                if (!selectedCorrections.Any()) return string.Empty;
                var texts = correctionsMasterDatas
                    .Where(x => selectedCorrections.Any(y => y.CorrectionCode.Value == x.CorrectionCode.Value))
                    .Select(x => x.CorrectionName.Value)
                    .ToArray();

                return string.Join(" , ", texts);
            }
        }
    }
}
