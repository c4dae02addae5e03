/*
 * Builds a fixed, read-only record of one basic unit price from either of two sources, so that it
 * can be searched. The first constructor joins a category row with a price row from the database
 * and the aggregate master. It may attach a per-price rounding setting, and then derives UnitPrice
 * from the stored price. The second constructor turns a user registration stack entry into the
 * same shape: it fills the category fields from registration constants and never attaches a
 * rounding setting. All properties are get-only, so each value is fixed once the constructor
 * returns.
 */
using System;
using Privizo.Core.Interfaces.SearchTargets;
using Privizo.Core.CalculationModels.UnitPrice;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Master.BasicUnitPriceAggregates;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.Util;
using Privizo.SQLite.DBEntities;
using Privizo.Types;

using EnumExtension = Privizo.Types.EnumExtension;
using StackType = Privizo.Types.StackType;

namespace Privizo.Core.StackData
{
    /// <summary>
    /// Entity of BasicUnitPrice
    /// 基本単価情報のエンティティ
    /// </summary>
    public class BasicUnitPriceInformationEntity : ISearchTarget
    {
        #region Properties

        /// <summary>
        /// 基本単価階層分類
        /// </summary>
        /// <summary>Whether the price was registered from a document.</summary>
        public bool IsRegistrated => BasicUnitPriceHierarchyCategoryType == BasicUnitPriceHierarchyCategoryType.RegistrationBasicUnitPrice;

        /// <summary>Whether the price is one of the user's own.</summary>
        public bool IsOriginalBasicUnitPrice => BasicUnitPriceHierarchyCategoryType == BasicUnitPriceHierarchyCategoryType.OriginalBasicUnitPrice;

        public BasicUnitPriceHierarchyCategoryType BasicUnitPriceHierarchyCategoryType
        {
            get;
        }

        /// <summary>
        /// 基本単価年次(全角â桁)
        /// </summary>
        public string BasicUnitPriceYear
        {
            get;
        }

        /// <summary>
        /// 基本単価月(全角â桁)
        /// </summary>
        public string BasicUnitPriceMonth
        {
            get;
        }

        /// <summary>
        /// 基本単価改訂
        /// </summary>
        public short BasicUnitPriceRevision
        {
            get;
        }

        /// <summary>
        /// 基本単価分類コード(半角漊桁)
        /// </summary>
        public string BasicUnitPriceCategoryCode
        {
            get;
        }

        /// <summary>
        /// 基本単価コード(全角1â0桁)
        /// </summary>
        public string BasicUnitPriceCode
        {
            get;
        }

        /// <summary>
        /// 表示コード(全角50桁)
        /// </summary>
        public string DisplayCode
        {
            get;
        }

        /// <summary>
        /// 表示コード補助(全角20桁)
        /// </summary>
        public string DisplaySubCode
        {
            get;
        }

        /// <summary>
        /// 名称(全角50桁)
        /// </summary>
        public string Name
        {
            get;
        }

        /// <summary>
        /// 名称フリガナ(全角50桁)
        /// </summary>
        public string NameKana
        {
            get;
        }

        /// <summary>
        /// 名称別名(全角50桁)
        /// </summary>
        public string NameAlias
        {
            get;
        }

        /// <summary>
        /// 規格名(全角50桁)
        /// </summary>
        public string StandardName
        {
            get;
        }

        /// <summary>
        /// 集計分類コード(半角2桁)
        /// </summary>
        public string AggregateCategoryCode
        {
            get;
        }

        /// <summary>
        /// 基本単価区分
        /// </summary>
        public BasicUnitPriceType BasicUnitPriceType
        {
            get;
        }

        /// <summary>
        /// 現場締め補正対象外フラグ
        /// </summary>
        public bool IsNotSiteClosingCorrectionTarget
        {
            get;
        }

        /// <summary>
        /// 表示順序
        /// </summary>
        public long DisplayOrder
        {
            get;
        }

        /// <summary>
        /// 単位(全角4桁)
        /// </summary>
        public string Unit
        {
            get;
        }

        /// <summary>
        /// 単価
        /// </summary>
        public decimal SourceUnitPrice
        {
            get;
        }

        /// <summary>
        /// 単価
        /// </summary>
        public decimal UnitPrice
        {
            get;
        }

        /// <summary>
        /// 単価区分
        /// </summary>
        public UnitPriceType UnitPriceType
        {
            get;
        }

        /// <summary>
        /// 更新日
        /// </summary>
        public DateTime UpdateDate
        {
            get;
        }

        /// <summary>
        /// 備考
        /// </summary>
        public string Remarks
        {
            get;
        }

        /// <summary>
        /// 資料
        /// </summary>
        public string Document
        {
            get;
        }

        /// <summary>
        /// 歩掛(直工)
        /// </summary>
        public decimal Rate
        {
            get;
        }

        /// <summary>
        /// 直工転送フラグ
        /// </summary>
        public string SelectionUnitPrice
        {
            get;
        }

        /// <summary>
        /// 基本単価/端数処理設定
        /// </summary>
        public BasicUnitPriceStackRoundSettingEntity RoundSetting
        {
            get;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Builds from database rows: type is copied as given, category and basicUnitPrice are
        /// required, and master is only passed on to the price type lookup.
        /// </summary>
        public BasicUnitPriceInformationEntity(BasicUnitPriceHierarchyCategoryType type,BasicUnitPriceCategoryEntity category, BasicUnitPriceExtensionDBEntity basicUnitPrice,BasicUnitPriceAggregateMasterData master)
        {
            // A null category or price row throws ArgumentNullException before any property is
            // set.
            if (category == null)
            {
                throw new ArgumentNullException();
            }

            if (basicUnitPrice == null)
            {
                throw new ArgumentNullException();
            }

            BasicUnitPriceHierarchyCategoryType = type;
            // Year, month, revision and category code come from the category row, so every price
            // built with the same category shares these four values.
            BasicUnitPriceYear = category.BasicUnitPriceYear;
            BasicUnitPriceMonth = category.BasicUnitPriceMonth;
            BasicUnitPriceRevision = category.BasicUnitPriceRevision;
            BasicUnitPriceCategoryCode = category.BasicUnitPriceCategoryCode;
            BasicUnitPriceCode = basicUnitPrice.BasicUnitPriceCode;
            DisplayCode = basicUnitPrice.BasicUnitPriceDisplayCode;
            // Database prices have no display sub-code, so it is set to the empty string rather
            // than left null.
            DisplaySubCode = string.Empty;
            Name = basicUnitPrice.BasicUnitPriceName;
            NameKana = basicUnitPrice.BasicUnitPriceNameKana;
            NameAlias = basicUnitPrice.BasicUnitPriceNameAlias;
            StandardName = basicUnitPrice.BasicUnitPriceStandardName;
            AggregateCategoryCode = basicUnitPrice.BasicUnitPriceAggregateCategoryCode;
            // The price type is not copied directly; it is resolved from the aggregate category
            // code and the stored type together with the master.
            BasicUnitPriceType = BasicUnitPriceAggregateUtility.GetBasicUnitPriceType(basicUnitPrice.BasicUnitPriceAggregateCategoryCode, (BasicUnitPriceType)basicUnitPrice.BasicUnitPriceType, master);
            IsNotSiteClosingCorrectionTarget = basicUnitPrice.IsNotSiteClosingCorrectionTarget;
            DisplayOrder = basicUnitPrice.DisplayOrder;
            Unit = basicUnitPrice.Unit;
            // SourceUnitPrice keeps the stored price unchanged; UnitPrice, set at the end, can
            // differ from it only when individual rounding applies.
            SourceUnitPrice = basicUnitPrice.UnitPrice;
            UnitPriceType = basicUnitPrice.UnitPriceType.ToEnum<UnitPriceType>();
            // The update date is held as text in the row, and DateTime.Parse throws
            // FormatException from this constructor when that text is not a readable date.
            UpdateDate = DateTime.Parse(basicUnitPrice.UpdateDate);
            Remarks = basicUnitPrice.Remarks;
            Document = basicUnitPrice.Document;
            SelectionUnitPrice = basicUnitPrice.SelectionUnitPrice;
            Rate = basicUnitPrice.Rate;
            // A rounding setting is built only when all eight rounding columns are non-null; if
            // even one, such as RoundMethod, is null, RoundSetting stays null and no individual
            // rounding happens.
            if (basicUnitPrice.IsYenStop != null &&
                   basicUnitPrice.YenStopLength != null &&
                   basicUnitPrice.YenStopMethod != null &&
                   basicUnitPrice.IsSignificantDigits != null &&
                   basicUnitPrice.SignificantDigitsLength != null &&
                   basicUnitPrice.SignificantDigitsMethod != null &&
                   basicUnitPrice.RoundLength != null &&
                   basicUnitPrice.RoundMethod != null)
            {
                // The eight values are passed in the same order in which they are checked above.
                RoundSetting = new BasicUnitPriceStackRoundSettingEntity(
                    basicUnitPrice.IsYenStop,
                    basicUnitPrice.YenStopLength,
                    basicUnitPrice.YenStopMethod,
                    basicUnitPrice.IsSignificantDigits,
                    basicUnitPrice.SignificantDigitsLength,
                    basicUnitPrice.SignificantDigitsMethod,
                    basicUnitPrice.RoundLength,
                    basicUnitPrice.RoundMethod
                );
            }
            else
            {
                RoundSetting = null;
            }

            // Rounding needs both a setting and its IsIndividualRoundSettingUnitPrice flag; the
            // setting's UnitPriceRoundSetting is passed as text to the calculation model, and the
            // model's rounded value becomes UnitPrice.
            if (this.RoundSetting != null && this.RoundSetting.IsIndividualRoundSettingUnitPrice.Value)
            {
                this.UnitPrice = new BasicUnitPriceRoundUnitPriceCalculationModel(basicUnitPrice.UnitPrice, this.RoundSetting.UnitPriceRoundSetting.ToString()).UnitPriceResult.RoundedValue;
            }
            else
            {
                // Without individual rounding, UnitPrice equals SourceUnitPrice, so both report
                // the stored price.
                this.UnitPrice = basicUnitPrice.UnitPrice;
            }
        }

        /// <summary>
        /// Builds from a user registration, taking displayOrder from the caller; a null
        /// registration throws ArgumentNullException, and any stack type other than
        /// RegistrationBasicUnitPrice throws NotSupportedException.
        /// </summary>
        public BasicUnitPriceInformationEntity(BasicUnitPriceStackEntity registration, long displayOrder)
        {
            if (registration == null)
            {
                throw new ArgumentNullException();
            }

            // The stack type check runs after the null check, so StackType is never read from a
            // null registration.
            if (registration.StackType.Value != StackType.RegistrationBasicUnitPrice)
            {
                throw new NotSupportedException();
            }

            // The hierarchy type is fixed, and year, month, revision and category code come from
            // RegistrationBasicUnitPriceConstant, so all registered prices share one category key.
            BasicUnitPriceHierarchyCategoryType = BasicUnitPriceHierarchyCategoryType.RegistrationBasicUnitPrice;
            BasicUnitPriceYear = RegistrationBasicUnitPriceConstant.Year;
            BasicUnitPriceMonth = RegistrationBasicUnitPriceConstant.Month;
            BasicUnitPriceRevision = RegistrationBasicUnitPriceConstant.Revision;
            BasicUnitPriceCategoryCode = RegistrationBasicUnitPriceConstant.CategoryCode;
            BasicUnitPriceCode = registration.BasicUnitPriceCode.Value;
            DisplayCode = registration.DisplayCode.Value;
            DisplaySubCode = registration.DisplaySubCode.Value;
            Name = registration.Name.Value;
            // Registrations have no kana or alias name, so both are set to empty strings.
            NameKana = string.Empty;
            NameAlias = string.Empty;
            StandardName = registration.StandardName.Value;
            AggregateCategoryCode = registration.AggregateCategoryCode.Value;
            BasicUnitPriceType = registration.BasicUnitPriceType;
            // Registered prices are always treated as site-closing correction targets.
            IsNotSiteClosingCorrectionTarget = false;
            DisplayOrder = displayOrder;
            Unit = registration.Unit.Value;
            // The registered price is converted with ToDecimal and used as UnitPrice with no
            // rounding step.
            SourceUnitPrice = registration.UnitPrice.ToDecimal();
            UnitPrice = registration.UnitPrice.ToDecimal();
            UnitPriceType = registration.UnitPriceType.Value;
            UpdateDate = registration.UpdateDate.Value;
            Remarks = registration.Remarks.Value;
            Document = registration.Document.Value;
            SelectionUnitPrice = registration.SelectionUnitPrice.Value;
            // RoundSetting is always null here, so a registered price never has individual
            // rounding.
            RoundSetting = null;
        }

        #endregion
    }
}
