/*
 * Holds a fixed snapshot of the material chosen for a condition: codes, name, standard, quantity,
 * unit and unit price as text, plus flags for estimate prices and original materials. It can be
 * built from raw values, where null becomes empty, from a candidate material, or from a candidate
 * plus a condition source. With a condition source, an estimate price takes its name, quantity,
 * unit and price from the source. An instance can also be copied from another. ToString produces a
 * five-line label for display, with a "code - subcode" header whenever a subcode exists.
 */
using Privizo.Core.Entities;
using Privizo.Common;
using Privizo.Types;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections
{
    /// <summary>
    /// 基本単価選択エンティティクラスです。
    /// </summary>
    public class SelectedMaterialEntity
    {
        #region プロパティ

        /// <summary>
        /// 単価の由来となる基本単価コードを取得します。
        /// </summary>
        public string BasicUnitPriceCode {get; } = string.Empty;

        /// <summary>
        /// 単価の由来となる基本単価コード（表記）を取得します。
        /// </summary>
        public string BasicUnitPriceDisplayCode { get; } = string.Empty;

        /// <summary>
        /// 単価の由来となる基本単価サブコード（表記）を取得します。
        /// </summary>
        public string BasicUnitPriceDisplaySubCode { get; } = string.Empty;

        /// <summary>
        /// 単価の由来となる基本単価名称（表記）を取得します。
        /// </summary>
        public string BasicUnitPriceName { get; } = string.Empty;

        /// <summary>
        /// 単価の由来となる基本単価規格(表記）を取得します。
        /// </summary>
        public string BasicUnitPriceStandardName { get; } = string.Empty;

        /// <summary>
        /// 採用数量を取得します。
        /// </summary>
        public string Quantity { get; } = string.Empty;

        /// <summary>
        /// 単価の由来となる基本単価単位（表記）を取得します。
        /// </summary>
        public string Unit { get; } = string.Empty;

        /// <summary>
        /// 積算の結果、採用された単価を取得します。
        /// </summary>
        public string UnitPrice { get; } = string.Empty;

        /// <summary>
        /// 見積単価の場合は、true
        /// </summary>
        public bool IsEstimateUnitPrice { get; }

        /// <summary>
        /// 元資材であるかどうか
        /// </summary>
        public bool IsOriginalMaterial { get; }

        #endregion
        #region パブリック メソッド

        /// <summary>
        /// 選択材コンストラクタ
        /// </summary>
        /// <param name="basicUnitPriceCode">基本単価コード</param>
        /// <param name="basicUnitPriceDisplayCode">基本単価表示コード</param>
        /// <param name="basicUnitPriceDisplaySubCode">基本単価表示サブコード</param>
        /// <param name="basicUnitPriceName">基本単価名称</param>
        /// <param name="basicUnitPriceStandardName">基本単価規格</param>
        /// <param name="quantity">数量</param>
        /// <param name="unit">単位</param>
        /// <param name="unitPrice">単価</param>
        /// <param name="isEstimateUnitPrice">見積単価かどうか</param>
        /// <param name="isOriginalMaterial">元資材かどうか</param>
        public SelectedMaterialEntity(string basicUnitPriceCode, string basicUnitPriceDisplayCode, string basicUnitPriceDisplaySubCode, string basicUnitPriceName, string basicUnitPriceStandardName, string quantity, string unit, string unitPrice, bool isEstimateUnitPrice, bool isOriginalMaterial = false)
        {
            // Every string argument is coalesced to empty, so instances built this way never hold
            // null text and ToString never prints "null".
            this.BasicUnitPriceCode = basicUnitPriceCode ?? string.Empty;
            this.BasicUnitPriceDisplayCode = basicUnitPriceDisplayCode ?? string.Empty;
            this.BasicUnitPriceDisplaySubCode = basicUnitPriceDisplaySubCode ?? string.Empty;
            this.BasicUnitPriceName = basicUnitPriceName ?? string.Empty;
            this.BasicUnitPriceStandardName = basicUnitPriceStandardName ?? string.Empty;
            this.Quantity = quantity ?? string.Empty;
            this.Unit = unit ?? string.Empty;
            this.UnitPrice = unitPrice ?? string.Empty;
            this.IsEstimateUnitPrice = isEstimateUnitPrice;
            this.IsOriginalMaterial = isOriginalMaterial;
        }

        /// <summary>
        /// 「積算価格表、条件単価資材選択エンティティ」からオブジェクトを生成します。
        /// </summary>
        public SelectedMaterialEntity(PriceTableConditionMaterialSelectionExtensionEntity material)
        {
            // The material is not null-checked, so a null argument fails here with
            // NullReferenceException.
            this.BasicUnitPriceCode = material.BasicUnitPriceCode;
            this.BasicUnitPriceDisplayCode = material.BasicUnitPriceDisplayCode;
            this.BasicUnitPriceDisplaySubCode = material.BasicUnitPriceDisplaySubCode;
            this.BasicUnitPriceName = material.BasicUnitPriceName;
            this.BasicUnitPriceStandardName = material.BasicUnitPriceStandardName;
            // A candidate material carries no quantity, so the quantity is always empty on this
            // path.
            this.Quantity = string.Empty;
            this.Unit = material.Unit;
            this.UnitPrice = material.UnitPrice;
            // The estimate flag is derived from the price type: it is true only for
            // UnitPriceType.EstimatedUnitPrice, and false for standard and any other type.
            this.IsEstimateUnitPrice = material.UnitPriceType == UnitPriceType.EstimatedUnitPrice;
            this.IsOriginalMaterial = material.IsOriginalMaterial;
        }

        /// <summary>
        /// 与条件送り、条件単価資材選択エンティティと条件単価出力拡張エンティティからオブジェクトを生成します。
        /// </summary>
        public SelectedMaterialEntity(PriceTableConditionMaterialSelectionExtensionEntity material, PriceTableConditionSource source)
        {
            // The codes always come from the candidate material, whichever branch below runs.
            this.BasicUnitPriceCode = material.BasicUnitPriceCode;
            this.BasicUnitPriceDisplayCode = material.BasicUnitPriceDisplayCode;
            this.BasicUnitPriceDisplaySubCode = material.BasicUnitPriceDisplaySubCode;

            // The price type picks where the descriptive values come from. For example, an
            // EstimatedUnitPrice material takes name, standard, quantity, unit and price from the
            // source, while a StandardUnitPrice material keeps its own values and an empty
            // quantity.
            if (material.UnitPriceType == UnitPriceType.EstimatedUnitPrice)
            {
                // Estimate prices use the values entered for the condition, including the adopted
                // quantity.
                this.BasicUnitPriceName = source.MaterialName;
                this.BasicUnitPriceStandardName = source.MaterialStandardName;
                this.Quantity = source.MaterialQuantity;
                this.Unit = source.MaterialUnit;
                this.UnitPrice = source.MaterialUnitPrice;
                this.IsEstimateUnitPrice = true;
            }
            else
            {
                // On this branch source is never dereferenced, so a null source fails only for
                // estimate materials.
                this.BasicUnitPriceName = material.BasicUnitPriceName;
                this.BasicUnitPriceStandardName = material.BasicUnitPriceStandardName;
                this.Quantity = string.Empty;
                this.Unit = material.Unit;
                this.UnitPrice = material.UnitPrice;
                this.IsEstimateUnitPrice = false;
            }
            // The original-material flag follows the candidate in both branches.
            this.IsOriginalMaterial = material.IsOriginalMaterial;
        }

        /// <summary>
        /// クローンからオブジェクトを生成します。（ディープコピー）
        /// </summary>
        /// <param name="source">基本単価選択エンティティを指定します。</param>
        public SelectedMaterialEntity(SelectedMaterialEntity source)
        {
            // A null source is rejected before anything is copied.
            if(source == null) { throw new System.ArgumentNullException(); }

            // Every field is text or bool, so copying the references gives an independent
            // instance.
            this.BasicUnitPriceCode = source.BasicUnitPriceCode;
            this.BasicUnitPriceDisplayCode = source.BasicUnitPriceDisplayCode;
            this.BasicUnitPriceDisplaySubCode = source.BasicUnitPriceDisplaySubCode;
            this.BasicUnitPriceName = source.BasicUnitPriceName;
            this.BasicUnitPriceStandardName = source.BasicUnitPriceStandardName;
            this.Quantity = source.Quantity;
            this.Unit = source.Unit;
            this.UnitPrice = source.UnitPrice;
            this.IsEstimateUnitPrice = source.IsEstimateUnitPrice;
            this.IsOriginalMaterial = source.IsOriginalMaterial;
        }

        /// <summary>
        /// 文字列表現を取得します。
        /// </summary>
        /// <returns>文字列表現を返します。</returns>
        public override string ToString()
        {
            // An empty or null subcode selects the single-code header. For example, display code
            // "A1" with subcode "02" prints "コード：A1 - 02", while an empty subcode prints "コード：A1".
            if(string.IsNullOrEmpty(this.BasicUnitPriceDisplaySubCode))
            {
                // Labels are padded with the ideographic space U+3000 so that the two-character
                // labels line up with "コード". The unit price is passed through Util.FormatNumeric.
                return "コード：" + this.BasicUnitPriceDisplayCode + System.Environment.NewLine
                     + "名称" + '\u3000' + "：" + this.BasicUnitPriceName + System.Environment.NewLine
                     + "規格" + '\u3000' + "：" + this.BasicUnitPriceStandardName + System.Environment.NewLine
                     + "単位" + '\u3000' + "：" + this.Unit + System.Environment.NewLine
                     + "単価" + '\u3000' + "：" + Util.FormatNumeric(this.UnitPrice);
            }
            else
            {
                // This branch differs only in the " - " joined subcode on the first line.
                return "コード：" + this.BasicUnitPriceDisplayCode + " - " + this.BasicUnitPriceDisplaySubCode + System.Environment.NewLine
                     + "名称" + '\u3000' + "：" + this.BasicUnitPriceName + System.Environment.NewLine
                     + "規格" + '\u3000' + "：" + this.BasicUnitPriceStandardName + System.Environment.NewLine
                     + "単位" + '\u3000' + "：" + this.Unit + System.Environment.NewLine
                     + "単価" + '\u3000' + "：" + Util.FormatNumeric(this.UnitPrice);
            }
        }

        #endregion

    }
}
