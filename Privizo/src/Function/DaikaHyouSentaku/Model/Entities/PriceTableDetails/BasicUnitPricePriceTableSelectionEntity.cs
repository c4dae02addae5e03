/*
 * Turns one row of basic unit price data into an editable price-table selection, and later into a
 * stack entry for the estimate. The main constructor copies the row's fields into observable
 * elements. It then branches on the data type to choose the stack type, the expense kind
 * aggregates and the correction rows. ResolveSiteClosingCorrection sets the selection state and
 * input values of the price-table corrections from the construction's site-closing accessor.
 * ResolveReferenceUnitPriceByStandardUnitPriceState reads the selection states and sequences that
 * step writes, so its result depends on it having run first. ResolveAsStackEntity copies the
 * selection through the copy constructor, gives only the copy its locations, and wraps it in a
 * basic or special stack entity.
 */
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Location;
using Privizo.Core.Entities.Master.SiteClosingCorrections;
using Privizo.Core.Entities.SiteClosingCorrections;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Util;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Corrections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Model.Corrections.Utilities;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.Location.Utilities;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using PDFSource = Privizo.Core.Interfaces.PDFSource;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails
{
    /// <summary>
    /// A price-table selection that also implements IBasicUnitPriceStack, so the same values serve
    /// both the selection screen and the stack built from it.
    /// </summary>
    public class BasicUnitPricePriceTableSelectionEntity : PriceTableSelectionEntity, IBasicUnitPriceStack
    {
        /// <summary>
        /// 基準単価の年
        /// </summary>
        public BasicUnitPriceYearElement BasicUnitPriceYear { get; } = new BasicUnitPriceYearElement();

        /// <summary>
        /// 基準単価の月
        /// </summary>
        public BasicUnitPriceMonthElement BasicUnitPriceMonth { get; } = new BasicUnitPriceMonthElement();

        /// <summary>
        /// 基準単価の版
        /// </summary>
        public BasicUnitPriceRevisionElement BasicUnitPriceRevision { get; } = new BasicUnitPriceRevisionElement();

        /// <summary>
        /// Category code of the price table, taken from the row's category in the main constructor
        /// and copied as-is by the copy constructor.
        /// </summary>
        public BasicUnitPriceCategoryCodeElement BasicUnitPriceCategoryCode { get; } = new BasicUnitPriceCategoryCodeElement();

        /// <summary>
        /// 基準単価コード
        /// </summary>
        public BasicUnitPriceCodeElement BasicUnitPriceCode { get; } = new BasicUnitPriceCodeElement();

        /// <summary>
        /// 単価の種類
        /// </summary>
        public UnitPriceTypeElement UnitPriceType { get; } = new UnitPriceTypeElement(Privizo.Types.UnitPriceType.StandardUnitPrice);

        /// <summary>
        /// サイトクローズ補正の対象外
        /// </summary>
        public Element<bool> IsNotSiteClosingCorrectionTarget { get; private set; } = new Element<bool>(false);

        /// <summary>
        /// 単価集計区分
        /// </summary>
        public AggregateCategoryCodeElement AggregateCategoryCode { get; } = new AggregateCategoryCodeElement(string.Empty);

        /// <summary>
        /// 更新日時
        /// </summary>
        public UpdateDateElement UpdateDate { get; } = new UpdateDateElement();

        /// <summary>
        /// Starts as the row's document; ResolveReferenceUnitPriceByStandardUnitPriceState replaces
        /// it with the document of the matched standard price row.
        /// </summary>
        public DocumentElement Document { get; } = new DocumentElement(string.Empty);

        /// <summary>
        /// 選択単価
        /// </summary>
        public SelectionUnitPriceElement SelectionUnitPrice { get; } = new SelectionUnitPriceElement(string.Empty);
        /// <summary>
        /// 産廃運搬極別内訳書入力に登録された値
        /// </summary>
        public UnitPriceNullableElement InputUnitPrice { get; } = new UnitPriceNullableElement(null);

        /// <summary>
        /// 基本単価/端数処理設定 (a price-table selection carries none of its own)
        /// </summary>
        public Privizo.Core.Entities.StackRoundSetting.BasicUnitPriceStackRoundSettingEntity RoundSetting { get; }

        public PDFSource.IPDFSource PDFSource { get; set; }
        public PDFSource.IPDFSource RegistrationUnitPricePDFSource { get; set; }
        public BasicUnitPriceType BasicUnitPriceType { get; set; }
        /// <summary>
        /// Null after the main constructor; only the copy made in ResolveAsStackEntity receives
        /// locations.
        /// </summary>
        public BasicUnitPriceLocationEntity Locations { get; set; }
        /// <summary>
        /// 単価証明書上の単価
        /// </summary>
        public decimal ReferenceUnitPrice { get; private set; }
        /// <summary>
        /// 市場単価に登録されているサイトクローズ係数
        /// </summary>
        public IEnumerable<MarketUnitPriceSiteClosingCoefficientEntity> MarketUnitPriceSiteClosingCoefficients { get; } = Enumerable.Empty<MarketUnitPriceSiteClosingCoefficientEntity>();
        /// <summary>
        /// 標準単価か
        /// </summary>
        public Element<bool> IsStandardUnitPrice { get; } = new Element<bool>(false);
        /// <summary>
        /// 市場単価か
        /// </summary>
        public Element<bool> IsMarketUnitPrice { get; } = new Element<bool>(false);
        /// <summary>
        /// サイトクローズ補正に紐づく補正の一覧
        /// </summary>
        public IEnumerable<BasicUnitPriceToCorrectionDBEntity> CorrectionDBEntities { get; private set; } = Enumerable.Empty<BasicUnitPriceToCorrectionDBEntity>();
        /// <summary>
        /// Shared by reference with every copy made by the copy constructor, not duplicated.
        /// </summary>
        public IEnumerable<BasicUnitPriceCodeElement> UsedRegistrationBasicUnitPriceCodes { get; set; }

        #region DBの基準単価に登録されている情報

        /// <summary>
        /// 登録された補正の一覧
        /// </summary>
        public IEnumerable<BasicUnitPriceAdditionRateDBEntity> AdditionRateDBEntities { get; } = Enumerable.Empty<BasicUnitPriceAdditionRateDBEntity>();
        /// <summary>
        /// 登録された係数の一覧
        /// </summary>
        public IEnumerable<BasicUnitPriceCoefficientDBEntity> CoefficientDBEntities { get; } = Enumerable.Empty<BasicUnitPriceCoefficientDBEntity>();
        /// <summary>
        /// 標準単価の情報の一覧
        /// </summary>
        public IEnumerable<StandardUnitPriceDBEntity> StandardUnitPriceDBEntities { get; } = Enumerable.Empty<StandardUnitPriceDBEntity>();

        #endregion

        /// <summary>
        /// 単価表選択コンストラクタ
        /// </summary>
        /// <param name="priceTableSelectionManager"></param>
        /// <param name="basicUnitPriceData"></param>
        /// <param name="resolvedReference"></param>
        /// <param name="unitPriceTableConstitution"></param>
        /// <param name="isExistsUpperConstructionPackageDetail"></param>
        public BasicUnitPricePriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, BasicUnitPriceData basicUnitPriceData, Entities.ResolvedReferenceCodeEntity resolvedReference, UnitPriceTableConstitutionEntity unitPriceTableConstitution, bool isExistsUpperConstructionPackageDetail) : base(priceTableSelectionManager, unitPriceTableConstitution)
        {
            // Checked first because every later step reads from the data; its nested members
            // (category, row, sub data) are used without checks.
            if (basicUnitPriceData is null)
            {
                throw new ArgumentNullException();
            }

            var category = basicUnitPriceData.Category;
            var basicUnitPrice = basicUnitPriceData.BasicUnitPriceDBEntity;
            var aggregateList = basicUnitPriceData.AggregateDBEntities;

            var subData = basicUnitPriceData.BasicUnitPriceSubData;

            BasicUnitPriceYear.Value = category.BasicUnitPriceYear;
            BasicUnitPriceMonth.Value = category.BasicUnitPriceMonth;
            BasicUnitPriceRevision.Value = category.BasicUnitPriceRevision;
            BasicUnitPriceCategoryCode.Value = category.BasicUnitPriceCategoryCode;
            BasicUnitPriceCode.Value = basicUnitPrice.BasicUnitPriceCode;
            DisplayCode.Value = basicUnitPrice.BasicUnitPriceDisplayCode ?? string.Empty;
            DisplaySubCode.Value = subData.BasicUnitPriceDisplaySubCode;
            Remarks.Value = basicUnitPrice.Remarks;
            AggregateCategoryCode.Value = basicUnitPrice.BasicUnitPriceAggregateCategoryCode;
            // Parsed with the current culture; text that does not parse throws a FormatException
            // and the entity is not created.
            UpdateDate.Value = DateTime.Parse(basicUnitPrice.UpdateDate);
            Document.Value = basicUnitPrice.Document;
            Locations = null;
            SelectionUnitPrice.Value = basicUnitPrice.SelectionUnitPrice;
            // Any unit conversion in the data allows converting; the selection always starts
            // unconverted.
            HasConvertibleUnits.Value = basicUnitPriceData.UnitConversions.Any();
            IsUnitConverted.Value = false;

            #region 見積内訳書に表示される内容

            // Registration and special data share the type and stack type lookup and the way
            // corrections are built; they differ only in where the expense kind aggregates come
            // from.
            if (basicUnitPriceData.BasicUnitPriceDataType == BasicUnitPriceDataType.Registration || basicUnitPriceData.BasicUnitPriceDataType == BasicUnitPriceDataType.Special)
            {
                BasicUnitPriceType = BasicUnitPriceAggregateUtility.GetBasicUnitPriceType(basicUnitPrice.BasicUnitPriceAggregateCategoryCode, basicUnitPrice.BasicUnitPriceType, priceTableSelectionManager.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData);
                stackType = new StackTypeElement(basicUnitPriceData.GetStackType());

                IEnumerable<ExpenseKindAggregateEntity> aggregate;
                if (basicUnitPriceData.BasicUnitPriceDataType == BasicUnitPriceDataType.Registration)
                {
                    // Registration data takes the aggregates registered under this basic unit
                    // price code.
                    aggregate = PriceTableSelectionManager.StackManager.GetRegistrationBasicUnitPriceExpenseKindAggregates(BasicUnitPriceCode.Value);
                }
                else // (basicUnitPriceData.BasicUnitPriceDataType == BasicUnitPriceDataType.Special)
                {
                    // Special data is given every expense kind aggregate, filtered by whether an
                    // upper construction package detail exists.
                    aggregate = PriceTableSelectionManager.StackManager.GetAllExpenseKindAggregates(isExistsUpperConstructionPackageDetail);
                }

                ExpenseKindAggregates = aggregate;

                // One correction row per correction defined for the resolved basic unit price
                // type, keyed by this row's code; numbers are zero and text empty, and only the
                // characteristic-correction flag is carried over.
                CorrectionDBEntities = CorrectionCreationUtility.GetBasicUnitPriceTypeCorrections(priceTableSelectionManager.Construction, BasicUnitPriceType)
                                          .Select(x =>
                                          {
                                              var dbEntity = new BasicUnitPriceToCorrectionDBEntity();
                                              dbEntity.SetBasicUnitPriceToCorrectionDBEntityProperties(basicUnitPrice.BasicUnitPriceCode, x.CorrectionCode.Value, 0, string.Empty, 0, x.IsCharacteristicCorrection.Value);
                                              return dbEntity;
                                          });
            }
            else if (basicUnitPriceData.BasicUnitPriceDataType == BasicUnitPriceDataType.Original)
            {
                // Original data keeps its own correction rows and builds aggregates from the row's
                // aggregate list.
                BasicUnitPriceType = BasicUnitPriceAggregateUtility.GetBasicUnitPriceType(basicUnitPrice.BasicUnitPriceAggregateCategoryCode, basicUnitPrice.BasicUnitPriceType, priceTableSelectionManager.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData);
                stackType = new StackTypeElement(basicUnitPriceData.GetStackType());

                ExpenseKindAggregates = PriceTableSelectionManager.StackManager.GetExpenseKindAggregates(aggregateList, isExistsUpperConstructionPackageDetail);

                CorrectionDBEntities = basicUnitPriceData.CorrectionDBEntities.Select(x => x.ShallowCopy()).ToArray();
            }
            else
            {
                BasicUnitPriceType = BasicUnitPriceAggregateUtility.GetBasicUnitPriceType(basicUnitPrice.BasicUnitPriceAggregateCategoryCode, basicUnitPrice.BasicUnitPriceType, priceTableSelectionManager.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData);

                // Unlike the other branches, the stack type is fixed to BasicUnitPrice instead of
                // being asked from the data.
                stackType = new StackTypeElement(Privizo.Types.StackType.BasicUnitPrice);

                ExpenseKindAggregates = PriceTableSelectionManager.StackManager.GetExpenseKindAggregates(aggregateList, isExistsUpperConstructionPackageDetail);
                CorrectionDBEntities = basicUnitPriceData.CorrectionDBEntities.Select(x => x.ShallowCopy()).ToArray();

                // Each list is copied row by row with ShallowCopy and materialised by ToArray, so
                // its contents are fixed at construction.
                AdditionRateDBEntities = basicUnitPriceData.AddtionRateDBEntities.Select(x => x.ShallowCopy()).ToArray();
                CoefficientDBEntities = basicUnitPriceData.CoefficientDBEntities.Select(x => x.ShallowCopy()).ToArray();

                // Coefficients are built from the construction, the category and the market-price
                // site-closing row, for later lookup by accomplish code.
                MarketUnitPriceSiteClosingCoefficients = DocumentRegistrationUtility.CreateMarketUnitPriceSiteClosingCoefficients(PriceTableSelectionManager.Construction, category, basicUnitPriceData.MarketUnitPriceSiteClosingCorrectionDBEntity);

                StandardUnitPriceDBEntities = basicUnitPriceData.StandardUnitPriceDBEntities.Select(x => x.ShallowCopy()).ToArray();
                IsStandardUnitPrice.Value = StandardUnitPriceDBEntities.Any();
                // Example: with no standard rows and one coefficient row, the market flag is true;
                // with any standard row, it is false even when coefficients exist.
                IsMarketUnitPrice.Value = !IsStandardUnitPrice.Value && (AdditionRateDBEntities.Any() || CoefficientDBEntities.Any());
            }
            #endregion

            // Must run before the next four lines, which copy the defaults it sets into the
            // editable name, standard name, unit and summary.
            SetDefaultNames(basicUnitPrice, resolvedReference);

            Name.Value = DefaultName;
            StandardName.Value = DefaultStandardName;
            Unit.Value = DefaultUnit;
            Summary.Value = DefaultSummary;

            UnitPriceType.Value = basicUnitPrice.UnitPriceType.ToEnum<UnitPriceType>(Privizo.Types.UnitPriceType.StandardUnitPrice);
            IsNotSiteClosingCorrectionTarget.Value = basicUnitPrice.IsNotSiteClosingCorrectionTarget;
            // Set last, so the row's unit price is the reference price until a standard price row
            // replaces it.
            ReferenceUnitPrice = basicUnitPrice.UnitPrice;
        }

        /// <summary>
        /// Copies values into this entity's own elements, so editing the copy does not change the
        /// source's elements; locations are rebuilt from the source and the market coefficients are
        /// cloned.
        /// </summary>
        public BasicUnitPricePriceTableSelectionEntity(BasicUnitPricePriceTableSelectionEntity source, RegistrationInheritence inheritItem) : base(source, inheritItem)
        {
            BasicUnitPriceYear.Value = source.BasicUnitPriceYear.Value;
            BasicUnitPriceMonth.Value = source.BasicUnitPriceMonth.Value;
            BasicUnitPriceRevision.Value = source.BasicUnitPriceRevision.Value;
            BasicUnitPriceCategoryCode.Value = source.BasicUnitPriceCategoryCode.Value;
            BasicUnitPriceCode.Value = source.BasicUnitPriceCode.Value;

            BasicUnitPriceType = source.BasicUnitPriceType;
            UnitPriceType.Value = source.UnitPriceType.Value;
            IsNotSiteClosingCorrectionTarget.Value = source.IsNotSiteClosingCorrectionTarget.Value;
            AggregateCategoryCode.Value = source.AggregateCategoryCode.Value;
            UpdateDate.Value = source.UpdateDate.Value;
            Document.Value = source.Document.Value;
            Locations = source.Locations is null ? null : new BasicUnitPriceLocationEntity(source.Locations);
            SelectionUnitPrice.Value = source.SelectionUnitPrice.Value;
            Remarks.Value = source.Remarks.Value;
            Memo.Value = source.Memo.Value;
            InputUnitPrice.Value = source.InputUnitPrice.Value;
            ReferenceUnitPrice = source.ReferenceUnitPrice;

            MarketUnitPriceSiteClosingCoefficients = source.MarketUnitPriceSiteClosingCoefficients.Clone();
            IsStandardUnitPrice.Value = source.IsStandardUnitPrice.Value;
            IsMarketUnitPrice.Value = source.IsMarketUnitPrice.Value;
            UsedRegistrationBasicUnitPriceCodes = source.UsedRegistrationBasicUnitPriceCodes;
        }

        /// <summary>
        /// Picks the single standard price row matching the current night, snow, time-constraint
        /// and accomplish state, and takes its price and document.
        /// </summary>
        public void ResolveReferenceUnitPriceByStandardUnitPriceState()
        {
            // Nothing to resolve for a price that is not a standard price or has no price-table
            // corrections; the reference price then stays as it is.
            if (!IsStandardUnitPrice.Value || !PriceTableCorrections.Any())
            {
                return;
            }

            var standardUnitPrices = PriceTableSelectionManager.Construction.DynamicMasterData.StandardUnitPriceMasterData.Get(this);
            var siteClosingCorrectionAccesser = PriceTableSelectionManager.Construction.SiteClosingCorrectionAccesser;

            // The three correction codes that select among standard price rows; each is looked up
            // among this entity's corrections below.
            var (nightCode, snowCode, timeCode) = siteClosingCorrectionAccesser.GetStandardUnitPriceCorrectionCodes();
            // 1 when the correction exists and is selected, 0 when it is missing or unselected;
            // SingleOrDefault throws if two corrections share the code.
            var nightState = (short)(PriceTableCorrections.SingleOrDefault(x => x.CorrectionCode == nightCode)?.IsSelected ?? false ? 1 : 0);
            var snowState = (short)(PriceTableCorrections.SingleOrDefault(x => x.CorrectionCode == snowCode)?.IsSelected ?? false ? 1 : 0);
            // The time state is the selection sequence rather than a flag, e.g. selected with
            // sequence 2 gives 2; unselected or missing gives 0.
            var timeState = (short)(PriceTableCorrections.SingleOrDefault(x => x.CorrectionCode == timeCode)?.IsSelected == true ? PriceTableCorrections.SingleOrDefault(x => x.CorrectionCode == timeCode).SelectionSequence : 0);
            var accomplishCode = string.Empty;

            // The current accomplish code is used only when some standard row carries it;
            // otherwise rows with an empty accomplish code are matched.
            var accomplish = siteClosingCorrectionAccesser.GetCurrentAccomplish();
            if (accomplish != null)
            {
                if (standardUnitPrices.Any(x => x.AccomplishCode == accomplish.AccomplishCode)) accomplishCode = accomplish.AccomplishCode;
            }

            // Single throws when no row or several rows match, e.g. night selected, snow not, time
            // sequence 2 and code "A" need exactly one row (1, 0, 2, "A").
            var standardUnitPrice = standardUnitPrices
                 .Single(x => x.NightCorrectionState == nightState
                            && x.SnowCorrectionState == snowState
                            && x.TimeConstraintCorrectionState == timeState
                            && x.AccomplishCode == accomplishCode);

            ReferenceUnitPrice = standardUnitPrice.UnitPrice;
            Document.Value = standardUnitPrice.Document;
        }

        /// <summary>
        /// Sets which site-closing corrections are selected and their input values, with a selected
        /// basic-unit-price correction forcing the coefficient and standard-price ones off.
        /// </summary>
        public void ResolveSiteClosingCorrection()
        {
            var target = PriceTableSelectionManager?.Construction;
            // A selection with no manager or construction cannot be resolved and throws.
            if (target is null) throw new Exception();
            var construction = target;

            // When the estimate area is disabled, selections under a construction package stack
            // are left unchanged.
            if (!construction.SiteClosingCorrectionState.EstimateAreaEnabled.Value)
            {
                if (PriceTableSelectionManager.GetAncestors(this).Any(x => x is IConstructionPackageStackCore))
                {
                    return;
                }
            }

            var siteClosingCorrectionAccesser = construction.SiteClosingCorrectionAccesser;

            var isForceUnselected = false;
            // Keeps corrections that have the site-closing flag set, alone or together with other
            // flags; null corrections become an empty sequence.
            PriceTableCorrectionEntity[] priceTableSiteClosingCorrectionCorrections = PriceTableCorrections?.Where(x => (x.CorrectionOrigin & CorrectionOriginType.SiteClosingCorrection) == CorrectionOriginType.SiteClosingCorrection).ToArray();
            var each = priceTableSiteClosingCorrectionCorrections ?? Enumerable.Empty<PriceTableCorrectionEntity>();

            // This loop takes only corrections whose origin is exactly the site-closing flag;
            // entries with combined flags are handled by the loops below.
            foreach (var priceTableCorrectionEntity in each.Where(x => x.CorrectionOrigin == CorrectionOriginType.SiteClosingCorrection).ToArray())
            {
                var isSelected = siteClosingCorrectionAccesser.GetToBeBasicUnitPriceSelected(priceTableCorrectionEntity.CorrectionCode, this);
                priceTableCorrectionEntity.IsSelected = isSelected;
                // Any one selected entry here turns the flag on for the rest of the method; it is
                // never turned back off.
                if (isSelected) isForceUnselected = true;

                // Select-type corrections get the accomplish order as their sequence and the rate
                // as input value; Input-type ones get only the rate.
                if (priceTableCorrectionEntity.CorrectionType == CorrectionType.Select)
                {
                    priceTableCorrectionEntity.SelectionSequence = siteClosingCorrectionAccesser.GetAccomplishOrder();
                    priceTableCorrectionEntity.InputValue = siteClosingCorrectionAccesser.GetBasicUnitPriceRate(priceTableCorrectionEntity.CorrectionCode);
                }
                if (priceTableCorrectionEntity.CorrectionType == CorrectionType.Input)
                {
                    priceTableCorrectionEntity.InputValue = siteClosingCorrectionAccesser.GetBasicUnitPriceRate(priceTableCorrectionEntity.CorrectionCode);
                }
            }

            // Special basic unit prices skip the coefficient step, so those entries keep their
            // earlier state.
            if (StackType.Value != Privizo.Types.StackType.SpecialBasicUnitPrice)
            {
                foreach (var priceTableCorrectionEntity in each.Where(x => (x.CorrectionOrigin & CorrectionOriginType.Coefficient) == CorrectionOriginType.Coefficient).ToArray())
                {
                    // Selected only when the accessor asks for it and no basic-unit-price
                    // correction was selected above.
                    priceTableCorrectionEntity.IsSelected = siteClosingCorrectionAccesser.GetToBeMarketUnitPriceSelected(priceTableCorrectionEntity.CorrectionCode) && !isForceUnselected;

                    if(priceTableCorrectionEntity.CorrectionType == CorrectionType.Input)
                    {
                        var accomplishCode = siteClosingCorrectionAccesser.GetAccomplishCode();
                        // The coefficient for the current accomplish code, or 1 when there is
                        // none; SingleOrDefault throws if two coefficients share the code.
                        var coefficient = MarketUnitPriceSiteClosingCoefficients.SingleOrDefault(x => x.AccomplishCode == accomplishCode)?.Coefficient ?? 1;

                        priceTableCorrectionEntity.InputValue = coefficient;
                    }
                }
            }

            // Standard-price corrections follow the same forced-off rule; their input values are
            // not changed here.
            foreach (var priceTableCorrectionEntity in each.Where(x => (x.CorrectionOrigin & CorrectionOriginType.StandardUnitPrice) == CorrectionOriginType.StandardUnitPrice).ToArray())
            {
                priceTableCorrectionEntity.IsSelected = siteClosingCorrectionAccesser.GetToBeStandardUnitPriceSelected(priceTableCorrectionEntity.CorrectionCode) && !isForceUnselected;
            }
        }

        /// <summary>
        /// A document is the same stack entity that ResolveAsStackEntity builds.
        /// </summary>
        public override IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem)
        {
            return ResolveAsStackEntity(inheritItem);
        }

        public override BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem)
        {
            // Works on a copy, so the locations set below and the returned stack do not change
            // this selection.
            var entity = new BasicUnitPricePriceTableSelectionEntity(this, inheritItem);
            var construction = PriceTableSelectionManager?.Construction;
            if (construction is null) throw new Exception();

            entity.Locations = LocationUtility.GetBasicUnitPriceLocation(construction, entity);
            // The stack type chosen in the constructor decides the wrapper: special basic unit
            // prices get their own stack entity, all others the basic one.
            if (StackType.Value == Privizo.Types.StackType.SpecialBasicUnitPrice) return new SpecialBasicUnitPriceStackEntity(entity);
            return new BasicUnitPriceStackEntity(entity);
        }
    }
}
