/*
 * Wraps one base unit price record together with its category and its aggregate, correction,
 * addition-rate, coefficient, standard-price and unit-conversion rows, built from one of five
 * sources. The full constructor takes rows already loaded and marks the record Default; the other
 * constructors build the price entity themselves from a registration stack entity, a user-defined
 * entity plus stack type, a constitution entity, or a material entity, filling the fields those
 * sources lack with zero or empty strings. Collections a constructor does not assign keep their
 * empty defaults. BasicUnitPriceDataType is fixed at construction and is what GetStackType later
 * maps back to a StackType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Utility;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Stack;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.SQLite.DBEntities;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities
{
    /// <summary>
    /// 基礎単価のデータ
    /// </summary>
    public class BasicUnitPriceData
    {
        /// <summary>
        /// 基礎単価分類
        /// </summary>
        public BasicUnitPriceCategoryEntity Category { get; }

        /// <summary>
        /// 基礎単価
        /// </summary>
        public BasicUnitPriceExtensionDBEntity BasicUnitPriceDBEntity { get; }

        /// <summary>
        /// 個別集計情報
        /// </summary>
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> AggregateDBEntities { get; } = Enumerable.Empty<ExpenseKindAggregateSettingDBEntity>();

        /// <summary>
        /// 補正情報
        /// </summary>
        public IEnumerable<BasicUnitPriceToCorrectionDBEntity> CorrectionDBEntities { get; } = Enumerable.Empty<BasicUnitPriceToCorrectionDBEntity>();

        /// <summary>
        /// 加算率情報
        /// </summary>
        public IEnumerable<BasicUnitPriceAdditionRateDBEntity> AddtionRateDBEntities { get; } = Enumerable.Empty<BasicUnitPriceAdditionRateDBEntity>();

        /// <summary>
        /// 補正係数情報
        /// </summary>
        public IEnumerable<BasicUnitPriceCoefficientDBEntity> CoefficientDBEntities { get; } = Enumerable.Empty<BasicUnitPriceCoefficientDBEntity>();

        /// <summary>
        /// 市場単価の閉鎖補正情報
        /// </summary>
        public MarketUnitPriceSiteClosingCorrectionDBEntity MarketUnitPriceSiteClosingCorrectionDBEntity { get; }

        /// <summary>
        /// 標準単価情報
        /// </summary>
        public IEnumerable<StandardUnitPriceDBEntity> StandardUnitPriceDBEntities { get; } = Enumerable.Empty<StandardUnitPriceDBEntity>();

        /// <summary>
        /// 単位換算情報
        /// </summary>
        public IEnumerable<BasicUnitPriceUnitConversionDBEntity> UnitConversions { get; } = Enumerable.Empty<BasicUnitPriceUnitConversionDBEntity>();

        /// <summary>
        /// 基礎単価コード
        /// </summary>
        public string BasicUnitPriceCode => BasicUnitPriceDBEntity.BasicUnitPriceCode;

        /// <summary>
        /// 基礎単価サブ情報
        /// </summary>
        public BasicUnitPriceSubData BasicUnitPriceSubData { get; } = new BasicUnitPriceSubData();

        /// <summary>
        /// 基礎単価データの種類
        /// </summary>
        public BasicUnitPriceDataType BasicUnitPriceDataType { get; }

        /// <summary>
        /// 基礎単価。
        /// </summary>
        /// <param name="category">基礎単価分類。</param>
        /// <param name="basicUnitPrice">基礎単価。</param>
        /// <param name="aggregates">個別集計情報。</param>
        /// <param name="corrections">補正情報。</param>
        /// <param name="additionRates">加算率情報。</param>
        /// <param name="coefficients">補正係数情報。</param>
        /// <param name="marketUnitPriceSiteClosingCorrection">市場単価の閉鎖補正情報。</param>
        /// <param name="standardUnitPrices">標準単価情報。</param>
        /// <param name="unitConversions">単位換算情報。</param>
        public BasicUnitPriceData(
            BasicUnitPriceCategoryEntity category,
            BasicUnitPriceExtensionDBEntity basicUnitPrice,
            IEnumerable<ExpenseKindAggregateSettingDBEntity> aggregates,
            IEnumerable<BasicUnitPriceToCorrectionDBEntity> corrections,
            IEnumerable<BasicUnitPriceAdditionRateDBEntity> additionRates,
            IEnumerable<BasicUnitPriceCoefficientDBEntity> coefficients,
            MarketUnitPriceSiteClosingCorrectionDBEntity marketUnitPriceSiteClosingCorrection,
            IEnumerable<StandardUnitPriceDBEntity> standardUnitPrices,
            IEnumerable<BasicUnitPriceUnitConversionDBEntity> unitConversions)
        {
            // Every argument except the site-closing correction is required. A null throws
            // ArgumentNullException with no parameter name, so only the stack trace shows which
            // argument was missing.
            Category = category ?? throw new ArgumentNullException();
            BasicUnitPriceDBEntity = basicUnitPrice ?? throw new ArgumentNullException();
            // Sequences are stored as given, not copied, so a deferred query passed in is
            // evaluated again each time a caller enumerates it.
            AggregateDBEntities = aggregates ?? throw new ArgumentNullException();
            CorrectionDBEntities = corrections ?? throw new ArgumentNullException();
            AddtionRateDBEntities = additionRates ?? throw new ArgumentNullException();
            CoefficientDBEntities = coefficients ?? throw new ArgumentNullException();
            // The site-closing correction is the one input accepted as null, and the other
            // constructors never set it, so readers of
            // MarketUnitPriceSiteClosingCorrectionDBEntity must expect null.
            MarketUnitPriceSiteClosingCorrectionDBEntity = marketUnitPriceSiteClosingCorrection;
            StandardUnitPriceDBEntities = standardUnitPrices ?? throw new ArgumentNullException();
            UnitConversions = unitConversions ?? throw new ArgumentNullException();
            // Rows loaded through this constructor are the plain kind, so GetStackType reports
            // them as StackType.BasicUnitPrice.
            BasicUnitPriceDataType = BasicUnitPriceDataType.Default;
        }

        /// <summary>
        /// 基礎単価。
        /// </summary>
        /// <param name="basicUnitPriceStackEntity">基礎単価スタックエンティティ。</param>
        public BasicUnitPriceData(BasicUnitPriceStackEntity basicUnitPriceStackEntity)
        {
            // Only registration stack entities can be converted. Any other stack type throws
            // NotSupportedException before any property is set.
            if (basicUnitPriceStackEntity.StackType.Value != StackType.RegistrationBasicUnitPrice)
            {
                throw new NotSupportedException();
            }

            // Fixing the type here makes GetStackType return RegistrationBasicUnitPrice for this
            // record.
            BasicUnitPriceDataType = BasicUnitPriceDataType.Registration;

            // Every registration record shares the same fixed category taken from
            // RegistrationBasicUnitPriceConstant instead of one passed in.
            Category = new BasicUnitPriceCategoryEntity(RegistrationBasicUnitPriceConstant.Year, RegistrationBasicUnitPriceConstant.Month, RegistrationBasicUnitPriceConstant.Revision, RegistrationBasicUnitPriceConstant.CategoryCode);

            // Only the code, display code, names, aggregate category, unit, price, site-closing
            // flag and update date come from the stack entity. Kana, alias, document, selection
            // price and remarks are empty, and the ordering, sequence and category numbers are
            // zero. The price passes through ConvertToRoundDecimal and the update date through
            // ToString before being stored.
            BasicUnitPriceDBEntity = new BasicUnitPriceExtensionDBEntity()
            {
                BasicUnitPriceCode = basicUnitPriceStackEntity.BasicUnitPriceCode.Value,
                BasicUnitPriceDisplayCode = basicUnitPriceStackEntity.DisplayCode.Value,
                BasicUnitPriceName = basicUnitPriceStackEntity.Name.Value,
                BasicUnitPriceNameKana = string.Empty,
                BasicUnitPriceNameAlias = string.Empty,
                BasicUnitPriceStandardName = basicUnitPriceStackEntity.StandardName.Value,
                BasicUnitPriceAggregateCategoryCode = basicUnitPriceStackEntity.AggregateCategoryCode.Value,
                MachineryOperationUnitPriceTableCategoryCode = 0,
                DisplayOrder = 0,
                BasicUnitPriceSequence = 0,
                Unit = basicUnitPriceStackEntity.Unit.Value,
                UnitPrice = basicUnitPriceStackEntity.UnitPrice.Value.ConvertToRoundDecimal(),
                UnitPriceType = 0,
                IsNotSiteClosingCorrectionTarget = basicUnitPriceStackEntity.IsNotSiteClosingCorrectionTarget.Value,
                Document = string.Empty,
                SelectionUnitPrice = string.Empty,
                UpdateDate = basicUnitPriceStackEntity.UpdateDate.Value.ToString(),
                Remarks = string.Empty
            };

            // The display sub-code replaces the empty default sub-data, and a null sub-code throws
            // ArgumentNullException there. All collections stay empty for registration records.
            BasicUnitPriceSubData = new BasicUnitPriceSubData(basicUnitPriceStackEntity.DisplaySubCode.Value);
        }

        /// <summary>
        /// 基礎単価。
        /// </summary>
        /// <param name="basicUnitPriceExtensionDBEntity">基礎単価エンティティ。</param>
        /// <param name="stackType">データの種類。</param>
        /// <param name="aggregates">個別集計情報。</param>
        /// <param name="corrections">補正情報。</param>
        public BasicUnitPriceData(
            BasicUnitPriceExtensionDBEntity basicUnitPriceExtensionDBEntity,
            StackType stackType,
            IEnumerable<ExpenseKindAggregateSettingDBEntity> aggregates,
            IEnumerable<BasicUnitPriceToCorrectionDBEntity> corrections)
        {
            // These three values are stored as given. The coefficient, rate, standard-price and
            // unit-conversion collections keep their empty defaults, and the sub-data keeps its
            // empty sub-code.
            BasicUnitPriceDBEntity = basicUnitPriceExtensionDBEntity;
            AggregateDBEntities = aggregates;
            CorrectionDBEntities = corrections;

            // GetDataType turns the stack type into the data type. For example,
            // StackType.OriginalBasicUnitPrice gives Original, and any type outside the three
            // handled ones gives Default.
            BasicUnitPriceDataType = GetDataType(stackType);

            // Every record made here shares the fixed category from
            // OriginalBasicUnitPriceConstant, whatever stack type was passed in.
            Category = new BasicUnitPriceCategoryEntity(OriginalBasicUnitPriceConstant.Year, OriginalBasicUnitPriceConstant.Month, OriginalBasicUnitPriceConstant.Revision, OriginalBasicUnitPriceConstant.CategoryCode);
        }

        /// <summary>
        /// 構成スタックエンティティの作成から基礎単価を作成する。
        /// </summary>
        /// <param name="basicUnitPriceCode">基礎単価コード。</param>
        /// <param name="basicUnitPriceAggregateCategoryCode">基礎単価集計区分コード。</param>
        /// <param name="basicUnitPriceType">基礎単価タイプ。</param>
        /// <param name="constitution">構成スタックエンティティ。</param>
        public BasicUnitPriceData(
            string basicUnitPriceCode,
            string basicUnitPriceAggregateCategoryCode,
            short basicUnitPriceType,
            OriginalUnitPriceTableConstitutionEntity constitution)
        {
            // Records built from a constitution are Special, so GetStackType reports
            // SpecialBasicUnitPrice for them.
            BasicUnitPriceDataType = BasicUnitPriceDataType.Special;

            // Special records share one fixed category built from literal values, and the material
            // constructor uses the same values.
            Category = new BasicUnitPriceCategoryEntity("0000", "00", 0, "0000");

            // The display code, names, standard name and unit come from the constitution, while
            // the code, aggregate category and type come from the arguments. The short type goes
            // through ToEnum with BasicUnitPrice as its second argument, and the price is the
            // constitution's UnitPriceFormula passed through ConvertToRoundDecimal. The update
            // date is today's date formatted as yyyy/MM/dd, and the sub-data and all collections
            // keep their empty defaults.
            BasicUnitPriceDBEntity = new BasicUnitPriceExtensionDBEntity()
            {
                BasicUnitPriceCode = basicUnitPriceCode,
                BasicUnitPriceDisplayCode = constitution.ConstitutionDisplayCode,
                BasicUnitPriceName = constitution.ConstitutionName,
                BasicUnitPriceNameKana = string.Empty,
                BasicUnitPriceNameAlias = string.Empty,
                BasicUnitPriceStandardName = constitution.ConstitutionStandardName,
                BasicUnitPriceAggregateCategoryCode = basicUnitPriceAggregateCategoryCode,
                MachineryOperationUnitPriceTableCategoryCode = 0,
                DisplayOrder = 0,
                BasicUnitPriceSequence = 0,
                BasicUnitPriceType = (short)basicUnitPriceType.ToEnum(BasicUnitPriceType.BasicUnitPrice),
                Unit = constitution.Unit,
                UnitPrice = constitution.UnitPriceFormula.ConvertToRoundDecimal(),
                UnitPriceType = 0,
                IsNotSiteClosingCorrectionTarget = false,
                Document = string.Empty,
                SelectionUnitPrice = string.Empty,
                UpdateDate = DateTime.Today.ToString("yyyy/MM/dd"),
                Remarks = string.Empty,
            };
        }

        /// <summary>
        /// 特殊材料エンティティの作成から基礎単価を作成する。
        /// </summary>
        /// <param name="materialEntity">材料エンティティ。</param>
        public BasicUnitPriceData(OriginalMaterialDBEntity materialEntity)
        {
            // Material-based records are also Special, matching the constitution constructor.
            BasicUnitPriceDataType = BasicUnitPriceDataType.Special;

            // This is the same fixed category used for constitution-based special records.
            Category = new BasicUnitPriceCategoryEntity("0000", "00", 0, "0000");

            // The code, names, type, aggregate category and unit are copied from the material. The
            // material holds its price as text, which decimal.TryParse converts: "1250.5" becomes
            // 1250.5, while null, empty or non-numeric text such as "abc" becomes 0 instead of
            // throwing.
            BasicUnitPriceDBEntity = new BasicUnitPriceExtensionDBEntity()
            {
                BasicUnitPriceCode = materialEntity.BasicUnitPriceCode,
                BasicUnitPriceDisplayCode = materialEntity.BasicUnitPriceDisplayCode,
                BasicUnitPriceName = materialEntity.BasicUnitPriceName,
                BasicUnitPriceNameKana = string.Empty,
                BasicUnitPriceNameAlias = string.Empty,
                BasicUnitPriceStandardName = materialEntity.BasicUnitPriceStandardName,
                BasicUnitPriceAggregateCategoryCode = materialEntity.BasicUnitPriceAggregateCategoryCode,
                BasicUnitPriceType = (short)materialEntity.BasicUnitPriceType,
                MachineryOperationUnitPriceTableCategoryCode = 0,
                DisplayOrder = 0,
                BasicUnitPriceSequence = 0,
                Unit = materialEntity.Unit,
                UnitPrice = decimal.TryParse(materialEntity.UnitPrice, out decimal result) ? result : 0,
                UnitPriceType = 0,
                IsNotSiteClosingCorrectionTarget = false,
                Document = string.Empty,
                SelectionUnitPrice = string.Empty,
                UpdateDate = DateTime.Today.ToString("yyyy/MM/dd"),
                Remarks = string.Empty,
            };

            // A null display sub-code on the material throws ArgumentNullException here, after the
            // price entity has been built. The collections stay empty.
            BasicUnitPriceSubData = new BasicUnitPriceSubData(materialEntity.BasicUnitPriceDisplaySubCode);
        }

        /// <summary>
        /// スタックの種類。
        /// </summary>
        /// <returns>スタックの種類を返す。</returns>
        public StackType GetStackType()
        {
            // Maps the data type fixed at construction back to a stack type, as the inverse of
            // GetDataType. A round trip keeps the kind: Default gives BasicUnitPrice, and
            // GetDataType(BasicUnitPrice) gives Default again.
            switch (BasicUnitPriceDataType)
            {
                case BasicUnitPriceDataType.Registration:
                    return StackType.RegistrationBasicUnitPrice;

                case BasicUnitPriceDataType.Special:
                    return StackType.SpecialBasicUnitPrice;

                case BasicUnitPriceDataType.Original:
                    return StackType.OriginalBasicUnitPrice;

                // Default and any unlisted value fall back to the plain BasicUnitPrice stack type.
                default:
                    return StackType.BasicUnitPrice;
            }
        }

        /// <summary>
        /// データの種類。
        /// </summary>
        /// <param name="stackType">スタックの種類。</param>
        /// <returns>データの種類を返す。</returns>
        private BasicUnitPriceDataType GetDataType(StackType stackType)
        {
            // Only the constructor that receives a stack type calls this. The three handled types
            // map one to one onto the data types that GetStackType converts back.
            switch (stackType)
            {
                case StackType.RegistrationBasicUnitPrice:
                    return BasicUnitPriceDataType.Registration;

                case StackType.SpecialBasicUnitPrice:
                    return BasicUnitPriceDataType.Special;

                case StackType.OriginalBasicUnitPrice:
                    return BasicUnitPriceDataType.Original;

                // StackType.BasicUnitPrice and every unrelated stack type, such as a
                // construction-package type, yield Default.
                default:
                    return BasicUnitPriceDataType.Default;
            }
        }
    }
}
