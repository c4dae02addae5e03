/*
 * Describes one item of an expense condition, placed in a tree by ParentNode and Node. Json.NET
 * builds it through the marked constructor, whose parameter names must match the JSON property
 * names. Properties have private setters or none, so values are fixed at construction; Clone gives
 * an independent object to modify, and ToString gives a short readable summary.
 */
using Newtonsoft.Json;
using Privizo.Common;
using Privizo.Types;
using System;

namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// 経費区分条件
    /// </summary>
    public class ExpenseKindConditionEntity : ICloneable<ExpenseKindConditionEntity>
    {
        /// <summary>
        /// 経費区分条件コード
        /// </summary>
        public string ConditionCode { get; private set; }

        /// <summary>
        /// 経費区分条件親項目ノード
        /// </summary>
        public long ParentNode { get; private set; }

        /// <summary>
        /// 経費区分条件項目ノード
        /// </summary>
        public long Node { get; private set; }

        /// <summary>
        /// 経費区分条件項目値コード
        /// </summary>
        public string ConditionItemCode { get; private set; }

        /// <summary>
        /// 入力形式
        /// </summary>
        public ConditionInputType InputType { get; private set; }

        /// <summary>
        /// 経費区分条件項目
        /// </summary>
        public string ConditionTitle { get; private set; }

        /// <summary>
        /// 経費区分条件項目値
        /// </summary>
        public string ConditionItemValue { get; private set; }

        /// <summary>
        /// 経費区分条件選択可能先行指標値
        /// </summary>
        public ExpenseKindConditionSelectionFactorType ConditionSelectionFactor { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="conditionCode">経費区分条件コード</param>
        /// <param name="parentNode">経費区分条件親項目ノード</param>
        /// <param name="node">経費区分条件項目ノード</param>
        /// <param name="conditionItemCode">経費区分条件項目値コード</param>
        /// <param name="inputType">入力形式</param>
        /// <param name="conditionTitle">経費区分条件項目</param>
        /// <param name="conditionItemValue">経費区分条件項目値</param>
        /// <param name="conditionSelectionFactor">経費区分条件選択可能先行指標値</param>
        [JsonConstructor]
        public ExpenseKindConditionEntity(string conditionCode, long parentNode, long node, string conditionItemCode, ConditionInputType inputType, string conditionTitle, string conditionItemValue, ExpenseKindConditionSelectionFactorType conditionSelectionFactor)
        {
            // Every value is stored as given; ConditionSelectionFactor has no setter, so only this
            // constructor can set it.
            ConditionCode = conditionCode;
            ParentNode = parentNode;
            Node = node;
            ConditionItemCode = conditionItemCode;
            InputType = inputType;
            ConditionTitle = conditionTitle;
            ConditionItemValue = conditionItemValue;
            ConditionSelectionFactor = conditionSelectionFactor;
        }

        /// <summary>
        /// 生成
        /// </summary>
        /// <returns></returns>
        public ExpenseKindConditionEntity Clone()
        {
            // MemberwiseClone makes a shallow copy: each field is copied as it is, so any
            // reference-type value is shared with the original rather than duplicated.
            return this.MemberwiseClone() as ExpenseKindConditionEntity;
        }

        /// <summary>
        /// 文字列変換
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces text such as "Code=C01, Node=5, Code=Title, Value=1": the second Code label
            // carries ConditionTitle, and ParentNode and ConditionItemCode are left out.
            return string.Format("Code={0}, Node={1}, Code={2}, Value={3}", ConditionCode, Node, ConditionTitle, ConditionItemValue);
        }
    }
}
