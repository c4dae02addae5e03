/*
 * Records the value learned for one condition node of a price table, keyed by year, month,
 * revision, orderer and standard categories, table code, condition code and node. An instance is
 * built either from a stored database row or from a primary key plus a live condition. From a
 * condition, selection and input conditions store their text value and reference conditions store
 * the chosen material's fields. Calculation conditions are rejected. The ToDecimal extension turns
 * text prices into decimals and yields zero when parsing fails.
 */
using System;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Core.StackData;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Types;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.Learnings
{
    /// <summary>
    /// The key fields have no initializers, while the value fields start empty or at zero. Only the
    /// fields that fit the condition's kind are filled.
    /// </summary>
    public class PriceTableLearningConditionEntity
    {
        public string Year { get; }
        public string Month { get; }
        public short Revision { get; }
        public string OrdererCategoryCode { get; }
        public string StandardCategoryCode { get; }
        public string PriceTableCode { get; }
        public string ConditionCode { get; }
        public long Node { get; }

        /// <summary>
        /// For selection and input conditions, the material fields below stay empty and UnitPrice
        /// stays 0.
        /// </summary>
        public string TextInputValue { get; } = string.Empty;
        public string BasicUnitPriceCode { get; } = string.Empty;
        public string Name { get; } = string.Empty;
        public string StandardName { get; } = string.Empty;
        public string Unit { get; } = string.Empty;
        public string Quantity { get; } = string.Empty;
        /// <summary>
        /// The default is 0, which also stands for an unparsable or missing price.
        /// </summary>
        public decimal UnitPrice { get; }

        /// <summary>
        /// ＤＢから取得したオブジェクトを変換して、積算価格表、条件単価学習条件エンティティのオブジェクトのインスタンスを生成します。
        /// </summary>
        /// <param name="learningCondition">ＤＢから取得したオブジェクトを指定します。</param>
        /// <exception cref="ArgumentNullException">learningConditionがNULLの場合に例外が発生します。</exception>
        public PriceTableLearningConditionEntity(PriceTableLearningConditionDBEntity learningCondition)
        {
            //引数チェック
            if (learningCondition == null) { throw new ArgumentNullException(); }

            // Every column is copied as stored, so null text in the row stays null here.
            this.Year = learningCondition.Year;
            this.Month = learningCondition.Month;
            this.Revision = learningCondition.Revision;
            this.OrdererCategoryCode = learningCondition.OrdererCategoryCode;
            this.StandardCategoryCode = learningCondition.StandardCategoryCode;
            this.PriceTableCode = learningCondition.PriceTableCode;
            this.ConditionCode = learningCondition.ConditionCode;
            this.Node = learningCondition.Node;
            this.TextInputValue = learningCondition.TextInputValue;
            this.BasicUnitPriceCode = learningCondition.BasicUnitPriceCode;
            this.Name = learningCondition.Name;
            this.StandardName = learningCondition.StandardName;
            this.Unit = learningCondition.Unit;
            this.Quantity = learningCondition.Quantity;
            this.UnitPrice = learningCondition.UnitPrice;
        }

        /// <summary>
        /// list(PriceTablePrimaryKeyEntity, PriceTableConditionEntity) からのコンストラクタです。
        /// </summary>
        /// <param name="primaryKey">一次キー</param>
        /// <param name="condition">条件</param>
        public PriceTableLearningConditionEntity(PriceTablePrimaryKeyEntity primaryKey, PriceTableConditionEntity condition)
        {
            //引数チェック
            if (primaryKey == null) { throw new ArgumentNullException(); }
            if (condition == null) { throw new ArgumentNullException(); }

            // The key comes entirely from the primary key entity. The condition contributes only
            // its code and node.
            this.Year = primaryKey.Year;
            this.Month = primaryKey.Month;
            this.Revision = primaryKey.Revision;
            this.OrdererCategoryCode = primaryKey.OrdererCategoryCode;
            this.StandardCategoryCode = primaryKey.StandardCategoryCode;
            this.PriceTableCode = primaryKey.PriceTableCode;
            // The condition's reactive values are read once, so later edits to the condition do
            // not change this record.
            this.ConditionCode = condition.ConditionCode.Value;
            this.Node = condition.Node.Value;
            
            // Which fields get filled depends on the condition's input type.
            switch(condition.InputType)
            {
                // Selection and input conditions keep only the text item value and return, so
                // BasicUnitPriceCode stays empty and UnitPrice stays 0.
                case ConditionInputType.Selection:  //選択
                case ConditionInputType.Input:      //入力
                    this.TextInputValue = condition.ConditionItemValue.Value;
                    return;
                
                case ConditionInputType.Reference:  //参照
                    // A reference condition learns from the material selected for it.
                    SelectedMaterialEntity selectedMaterial = condition.SelectedMaterial;

                    // With no selected material the switch breaks, and the instance is still
                    // created with only its key and node set.
                    if (selectedMaterial != null)
                    {
                        this.BasicUnitPriceCode = selectedMaterial.BasicUnitPriceCode;
                        this.Unit = selectedMaterial.Unit;
                        // The quantity is empty unless the material came from an estimate price
                        // with a condition source.
                        this.Quantity = selectedMaterial.Quantity;
                        // The text price is parsed with ToDecimal, so "abc" becomes 0. The tuple
                        // assignment on the following line keeps name and standard only for
                        // estimate prices and empties them otherwise.
                        this.UnitPrice = selectedMaterial.UnitPrice.ToDecimal();

                        (this.Name, this.StandardName) = selectedMaterial.IsEstimateUnitPrice ? (selectedMaterial.BasicUnitPriceName, selectedMaterial.BasicUnitPriceStandardName) : (string.Empty, string.Empty);

                        return;
                    }
                    break;

                // Calculation conditions and any unlisted input type throw NotSupportedException,
                // so callers must leave them out.
                case ConditionInputType.Calculation:  //計算
                default:
                    throw new NotSupportedException();
            }
        }

    }

    /// <summary>
    /// 文字列のUnitPriceのextend関数
    /// </summary>
    static class PriceTableLearningConditionEntityExtension
    {
        /// <summary>
        /// Parses with decimal.TryParse in its default Number style and the current culture. Null,
        /// blank or malformed text returns 0 instead of throwing.
        /// </summary>
        public static decimal ToDecimal(this string value)
        {
            decimal returnDecimal;
            if (decimal.TryParse(value, out returnDecimal)) {
                return returnDecimal;
            }
            return decimal.Zero;
        }
    }

}
