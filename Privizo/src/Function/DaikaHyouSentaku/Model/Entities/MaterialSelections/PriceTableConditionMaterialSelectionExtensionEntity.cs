/*
 * Builds a read-only view of one candidate material for a price-table condition, so that screens
 * can list, compare and pick materials. Five constructors cover the inputs: a condition material
 * row plus its basic-unit-price info, a yardstick row, a stack item chosen in a dialog, an
 * original-material row, or an existing instance overlaid with a condition's own material values.
 * Every constructor rejects null input with ArgumentNullException, fills the get-only properties
 * once, and turns a stack type into an icon type through GetStackIconType. A property that a
 * constructor leaves unset keeps its initializer: an empty string, the BasicUnitPrice icon, or the
 * current time as text for UpdateDate. RpIsUnusedRegistrationBasicUnitPrice is the only value that
 * can change after construction, and it starts as false.
 */
using System;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Stack;
using Privizo.Core.StackData;
using Privizo.Function.Common.Interface;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using Reactive.Bindings;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections
{
    /// <summary>
    /// 積算価格表、条件単価資材選択強化エンティティクラスです。
    /// </summary>
    public class PriceTableConditionMaterialSelectionExtensionEntity : IDisplayCodeData
    {
        #region 列属性プロパティ

        /// <summary>
        /// 与条件送りコード(ENT)を取得します。
        /// </summary>
        public string PriceTableCode { get; } = string.Empty;

        /// <summary>
        /// 条件コード(ENT)を取得します。
        /// </summary>
        public string ConditionCode { get; } = string.Empty;

        /// <summary>
        /// 条件項目コード(ENT)を取得します。
        /// </summary>
        public string ConditionItemCode { get; } = string.Empty;

        /// <summary>
        /// 基本単価／見積単価コード(ENT)を取得します。
        /// </summary>
        public string BasicUnitPriceCode { get; } = string.Empty;

        /// <summary>
        /// 推奨計算式を取得します。
        /// </summary>
        public string RecommendFormula { get; } = string.Empty;

        /// <summary>
        /// 備考を取得します。
        /// </summary>
        public string Remarks { get; } = string.Empty;

        /// <summary>
        /// 表示順(計算式の表示順)(ENT)を取得します。
        /// </summary>
        public long DisplayOrder { get; }

        /// <summary>
        /// 基本単価_コード(CHAR16)を取得します。
        /// </summary>
        public string BasicUnitPriceDisplayCode { get; } = string.Empty;

        /// <summary>
        /// 基本単価_サブコードを取得します。
        /// </summary>
        public string BasicUnitPriceDisplaySubCode { get; } = string.Empty;

        /// <summary>
        /// 基本単価_名称(BPR40)を取得します。
        /// </summary>
        public string BasicUnitPriceName { get; } = string.Empty;

        /// <summary>
        /// 基本単価_よみがな(BPR40)を取得します。
        /// </summary>
        public string BasicUnitPriceNameKana { get; } = string.Empty;

        /// <summary>
        /// 基本単価_別名(BPR40)を取得します。
        /// </summary>
        public string BasicUnitPriceNameAlias { get; } = string.Empty;

        /// <summary>
        /// 基本単価_規格(CHAR20)を取得します。
        /// </summary>
        public string BasicUnitPriceStandardName { get; } = string.Empty;

        /// <summary>
        /// 基本単価_行種別(ENT☆)を取得します。
        /// </summary>
        public StackIconType StackIconType { get; } = StackIconType.BasicUnitPrice;

        /// <summary>
        /// 基本単価_単位(単価単位)(CHAR4)を取得します。
        /// </summary>
        public BasicUnitPriceType BasicUnitPriceType { get; }

        /// <summary>
        /// 基本単価_単位(CHAR4)を取得します。
        /// </summary>
        public string Unit { get; } = string.Empty;

        /// <summary>
        /// 基本単価_単価(基本単価)(NUM10.3)を取得します。
        /// </summary>
        public string UnitPrice { get; } = string.Empty;

        /// <summary>
        /// 基本単価単価区分(UnitPriceType)を取得します。
        /// </summary>
        public UnitPriceType UnitPriceType { get; }

        /// <summary>
        /// 基本単価_更新日を取得します。
        /// </summary>
        public string UpdateDate { get; } = DateTime.Now.ToString();

        /// <summary>
        /// 基本単価_集計区分コード(CHAR6)を取得します。
        /// </summary>
        public string AggregateCategoryCode { get; } = string.Empty;

        /// <summary>
        /// 基本単価_資料(価格表参照)(Document)を取得します。
        /// </summary>
        public string Document { get; } = string.Empty;

        /// <summary>
        /// 基本単価_選択単価(CHAR100)を取得します。
        /// </summary>
        public string SelectionUnitPrice { get; } = string.Empty;

        /// <summary>
        /// 登録済み資材の基本単価フラグ（使用禁止資材の基本単価に対してのフラグ）
        /// </summary>
        public ReactivePropertySlim<bool> RpIsUnusedRegistrationBasicUnitPrice { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// 元資材であるかどうか
        /// </summary>
        public bool IsOriginalMaterial { get; }
        #endregion

        #region IDisplayCodeData
        /// <summary>
        /// Code displays through IDisplayCodeData show the basic unit price's own code, not the
        /// price table or condition codes.
        /// </summary>
        public string DisplayCode => this.BasicUnitPriceDisplayCode;
        /// <summary>
        /// This is empty for instances made by the first two constructors, because they never set
        /// BasicUnitPriceDisplaySubCode.
        /// </summary>
        public string DisplaySubCode => this.BasicUnitPriceDisplaySubCode;
        #endregion

        #region パブリック メソッド

        /// <summary>
        /// 「積算価格表、条件単価資材選択エンティティ」と「基本単価情報エンティティ」からオブジェクトを生成します。
        /// </summary>
        /// <param name="material">積算価格表、条件単価資材選択エンティティを指定します。</param>
        /// <param name="info">基本単価情報エンティティを指定します。</param>
        /// <exception cref="ArgumentNullException">引数がNULLの場合に例外が発生します。</exception>
        public PriceTableConditionMaterialSelectionExtensionEntity(PriceTableConditionMaterialSelectionEntity material, BasicUnitPriceInformationEntity info)
        {
            //引数チェック
            if (material == null) { throw new ArgumentNullException(); }
            // Both arguments are checked before any property is assigned, so a failed call never
            // yields a half-filled object.
            if (info == null) { throw new ArgumentNullException(); }

            //プロパティへの格納
            this.PriceTableCode = material.PriceTableCode;
            // The key and the ordering fields (table, condition, item, unit price code, formula,
            // remarks, display order) come from the condition material row.
            this.ConditionCode = material.ConditionCode;
            this.ConditionItemCode = material.ConditionItemCode;
            this.BasicUnitPriceCode = material.BasicUnitPriceCode;
            this.RecommendFormula = material.RecommendFormula;
            this.Remarks = material.Remarks;
            this.DisplayOrder = material.DisplayOrder;
            // The display and pricing fields come from the basic-unit-price info, so name,
            // standard and price follow that record rather than the material row.
            this.BasicUnitPriceDisplayCode = info.DisplayCode;
            this.BasicUnitPriceName = info.Name;
            this.BasicUnitPriceNameKana = info.NameKana;
            this.BasicUnitPriceNameAlias = info.NameAlias;
            this.BasicUnitPriceStandardName = info.StandardName;

            //「行種別」は特別処理
            this.StackIconType = this.GetStackIconType(StackType.BasicUnitPrice);

            // The kind of row is always StackType.BasicUnitPrice for this source, so the icon
            // assigned just above is always the BasicUnitPrice icon.
            this.BasicUnitPriceType = info.BasicUnitPriceType;
            this.Unit = info.Unit;
            // The price is kept as text produced by the default ToString, which uses the current
            // culture's number format.
            this.UnitPrice = info.UnitPrice.ToString();
            this.UnitPriceType = info.UnitPriceType;
            // The date is reduced to the day in the pattern "yyyy/MM/dd". The "/" marks take the
            // current culture's date separator.
            this.UpdateDate = info.UpdateDate.ToString("yyyy/MM/dd");
            this.AggregateCategoryCode = info.AggregateCategoryCode;
            this.Document = info.Document;
            this.SelectionUnitPrice = info.SelectionUnitPrice;
        }

        /// <summary>
        /// 目地材を元にPriceTableConditionMaterialSelectionExtensionEntityオブジェクトのインスタンスを生成します。
        /// </summary>
        /// <param name="yardstick">目地材</param>
        /// <param name="stackType">スタックの種別</param>
        public PriceTableConditionMaterialSelectionExtensionEntity(YardstickConditionMaterialSelectionExtensionDBEntity yardstick, StackType stackType)
        {
            //目地材がnullの場合は例外
            if(yardstick == null) { throw new ArgumentNullException(); }

            // The yardstick code goes into PriceTableCode, so callers read every source through
            // the same key property.
            this.PriceTableCode = yardstick.YardstickCode;
            this.ConditionCode = yardstick.ConditionCode;
            this.ConditionItemCode = yardstick.ConditionItemCode;
            this.BasicUnitPriceCode = yardstick.BasicUnitPriceCode;
            this.RecommendFormula = yardstick.RecommendFormula;
            this.Remarks = yardstick.Remarks;
            this.DisplayOrder = yardstick.DisplayOrder;
            this.BasicUnitPriceDisplayCode = yardstick.BasicUnitPriceDisplayCode;
            this.BasicUnitPriceName = yardstick.BasicUnitPriceName;
            this.BasicUnitPriceNameKana = yardstick.BasicUnitPriceNameKana;
            this.BasicUnitPriceNameAlias = yardstick.BasicUnitPriceNameAlias;
            this.BasicUnitPriceStandardName = yardstick.BasicUnitPriceStandardName;
            // The icon depends on the stackType the caller passes, not on any column of the
            // yardstick row.
            this.StackIconType = this.GetStackIconType(stackType);
            this.BasicUnitPriceType = yardstick.BasicUnitPriceType;
            this.Unit = yardstick.Unit;
            // The unit price text is taken as stored, with no reformatting.
            this.UnitPrice = yardstick.UnitPrice;
            // The stored unit-price type is converted to the enum, with StandardUnitPrice given as
            // the default value.
            this.UnitPriceType = yardstick.UnitPriceType.ToEnum<UnitPriceType>(UnitPriceType.StandardUnitPrice);
            // UpdateDate is copied as text exactly as stored, so its format depends on the row
            // rather than the "yyyy/MM/dd" pattern used by the other constructors.
            this.UpdateDate = yardstick.UpdateDate;
            this.Document = yardstick.Document;
            this.SelectionUnitPrice = yardstick.SelectionUnitPrice;
        }

        /// <summary>
        /// StackSelectDialogから渡された「基本単価スタックエンティティ」から「積算価格表、条件単価資材選択拡張エンティティ」へ変換するコンストラクタです。
        /// </summary>
        /// <param name="basicUnitPriceStackEntity">StackSelectDialogから渡された「基本単価スタックエンティティ」</param>
        public PriceTableConditionMaterialSelectionExtensionEntity(BasicUnitPriceStackEntity basicUnitPriceStackEntity)
        {
            // Only the stack entity itself is null-checked. Each nested reactive property below is
            // dereferenced through .Value without a check.
            if (basicUnitPriceStackEntity == null) { throw new ArgumentNullException(); }

            // Each .Value is read once, so later edits to the stack entity do not reach this
            // instance. PriceTableCode, ConditionCode, ConditionItemCode, RecommendFormula and
            // Remarks stay empty, and DisplayOrder stays 0.
            this.BasicUnitPriceCode = basicUnitPriceStackEntity.BasicUnitPriceCode.Value;
            this.BasicUnitPriceDisplayCode = basicUnitPriceStackEntity.DisplayCode.Value;
            this.BasicUnitPriceDisplaySubCode = basicUnitPriceStackEntity.DisplaySubCode.Value;
            this.BasicUnitPriceName = basicUnitPriceStackEntity.Name.Value;
            this.BasicUnitPriceStandardName = basicUnitPriceStackEntity.StandardName.Value;
            // The icon follows the stack item's current type. For example, a
            // RegistrationBasicUnitPrice item gets the RegistrationBasicUnitPrice icon.
            this.StackIconType = this.GetStackIconType(basicUnitPriceStackEntity.StackType.Value);
            this.BasicUnitPriceType = basicUnitPriceStackEntity.BasicUnitPriceType;
            this.Unit = basicUnitPriceStackEntity.Unit.Value;
            this.UnitPrice = basicUnitPriceStackEntity.UnitPrice.Value;
            // The unit-price type is always standard here. A SelectedMaterialEntity built from
            // this instance therefore has IsEstimateUnitPrice set to false.
            this.UnitPriceType = UnitPriceType.StandardUnitPrice;
            // The stack's date value is formatted as "yyyy/MM/dd" to match the first constructor.
            this.UpdateDate = basicUnitPriceStackEntity.UpdateDate.Value.ToString("yyyy/MM/dd");
            this.AggregateCategoryCode = basicUnitPriceStackEntity.AggregateCategoryCode.Value;
            this.Document = basicUnitPriceStackEntity.Document.Value;
            this.SelectionUnitPrice = basicUnitPriceStackEntity.SelectionUnitPrice.Value;
        }

        /// <summary>
        /// 元資材を元にPriceTableConditionMaterialSelectionExtensionEntityオブジェクトのインスタンスを生成します。
        /// </summary>
        /// <param name="entity">元資材</param>
        /// <param name="stackType">スタックの種別</param>
        /// <param name="basicUnitPriceType">基本単価区分</param>
        /// <param name="unitPriceType">単価区分</param>
        public PriceTableConditionMaterialSelectionExtensionEntity(OriginalMaterialDBEntity entity, StackType stackType, BasicUnitPriceType basicUnitPriceType, UnitPriceType unitPriceType)
        {
            // 元資材がnullの場合は例外
            if (entity == null) { throw new ArgumentNullException(); }

            // Codes and descriptive fields come from the original-material row, and the two price
            // types come from the caller.
            this.PriceTableCode = entity.PriceTableCode;
            this.ConditionCode = entity.ConditionCode;
            this.ConditionItemCode = entity.ConditionItemCode;
            this.BasicUnitPriceCode = entity.BasicUnitPriceCode;
            this.BasicUnitPriceDisplayCode = entity.BasicUnitPriceDisplayCode;
            this.BasicUnitPriceDisplaySubCode = entity.BasicUnitPriceDisplaySubCode;
            this.BasicUnitPriceName = entity.BasicUnitPriceName;
            // The original-material row supplies no reading or alias, so both are set to empty.
            this.BasicUnitPriceNameKana = string.Empty;
            this.BasicUnitPriceNameAlias = string.Empty;
            this.BasicUnitPriceStandardName = entity.BasicUnitPriceStandardName;
            // The icon follows the caller's stackType.
            this.StackIconType = this.GetStackIconType(stackType);
            this.BasicUnitPriceType = basicUnitPriceType;
            this.Unit = entity.Unit;
            // The numeric unit price becomes text with the current culture's default format.
            this.UnitPrice = entity.UnitPrice.ToString();
            this.UnitPriceType = unitPriceType;
            this.UpdateDate = entity.UpdateDate.ToString("yyyy/MM/dd");
            this.Remarks = entity.Remarks;
            // Original materials never carry a recommended formula. Document and
            // SelectionUnitPrice are also left unset and stay empty.
            this.RecommendFormula = string.Empty;
            this.DisplayOrder = entity.DisplayOrder;

            // The aggregate category comes from the row's BasicUnitPriceAggregateCategoryCode
            // column.
            this.AggregateCategoryCode = entity.BasicUnitPriceAggregateCategoryCode;

            // This is the only constructor that sets IsOriginalMaterial to true. Every other
            // constructor leaves it false, including the overlay constructor that copies from an
            // original material.
            this.IsOriginalMaterial = true;
        }

        /// <summary>
        /// 積算価格表データを拡張エンティティに変換する。
        /// </summary>
        /// <param name="source">積算価格表、条件単価資材選択拡張エンティティ</param>
        /// <param name="materialCondition">条件</param>
        public PriceTableConditionMaterialSelectionExtensionEntity(PriceTableConditionMaterialSelectionExtensionEntity source, ConditionEntity materialCondition)
        {
            // One combined check throws if either argument is null.
            if (source == null || materialCondition == null) { throw new ArgumentNullException(); }

            // The identity and ordering fields are kept from the source instance.
            this.PriceTableCode = source.PriceTableCode;
            this.ConditionCode = source.ConditionCode;
            this.ConditionItemCode = source.ConditionItemCode;
            this.BasicUnitPriceCode = source.BasicUnitPriceCode;
            this.RecommendFormula = source.RecommendFormula;
            this.Remarks = source.Remarks;
            this.DisplayOrder = source.DisplayOrder;

            // The code, name, standard, unit and price shown for the condition's material replace
            // the source's values. The condition's reactive properties are read once through
            // .Value.
            this.BasicUnitPriceDisplayCode = materialCondition.MaterialDisplayCode.Value;
            this.BasicUnitPriceDisplaySubCode = materialCondition.MaterialDisplaySubCode.Value;
            this.BasicUnitPriceName = materialCondition.MaterialName.Value;
            // Reading and alias are cleared, because the condition's material does not carry them.
            this.BasicUnitPriceNameKana = string.Empty;
            this.BasicUnitPriceNameAlias = string.Empty;
            this.BasicUnitPriceStandardName = materialCondition.MaterialStandardName.Value;
            // The icon is copied from the source, not recomputed, so it still reflects the
            // source's stack type.
            this.StackIconType = source.StackIconType;
            this.BasicUnitPriceType = source.BasicUnitPriceType;
            this.Unit = materialCondition.MaterialUnit.Value;
            // The unit price comes from the condition. The unit-price type below still comes from
            // the source, so estimate detection follows the source.
            this.UnitPrice = materialCondition.MaterialUnitPrice.Value;
            this.UnitPriceType = source.UnitPriceType;
            // UpdateDate, Document, the aggregate category and the selection price are kept from
            // the source. The reactive flag is new and starts false rather than copying the
            // source's value.
            this.UpdateDate = source.UpdateDate;
            this.Document = source.Document;
            this.AggregateCategoryCode = source.AggregateCategoryCode;
            this.SelectionUnitPrice = source.SelectionUnitPrice;
        }

        #endregion

        #region プライベート メソッド

        /// <summary>
        /// 行種別からアイコンのタイプを返す。
        /// </summary>
        /// <param name="stackType">行種別</param>
        /// <returns>アイコンのタイプ</returns>
        private StackIconType GetStackIconType(StackType stackType)
        {
            // Maps each stack type to the icon a row shows. For example,
            // DomesticEstimateUnitPrice, OverseasEstimateUnitPrice and NegotiateEstimateUnitPrice
            // all give SystemUnitPrice.
            switch (stackType)
            {
                case StackType.BasicUnitPrice:
                    return StackIconType.BasicUnitPrice;
                case StackType.RegistrationBasicUnitPrice:
                    return StackIconType.RegistrationBasicUnitPrice;
                case StackType.SpecialBasicUnitPrice:
                    return StackIconType.SpecialBasicUnitPrice;
                case StackType.DomesticEstimateUnitPrice:
                case StackType.OverseasEstimateUnitPrice:
                case StackType.NegotiateEstimateUnitPrice:
                    return StackIconType.SystemUnitPrice;
                case StackType.OriginalBasicUnitPrice:
                    return StackIconType.OriginalBasicUnitPrice;
                // Any other stack type falls back to the BasicUnitPrice icon, the same value as
                // the property's initializer.
                default:
                    return StackIconType.BasicUnitPrice;
            }
        }

        #endregion

    }
}
