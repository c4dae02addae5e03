/*
 * Links a breakdown code to the code of the aggregate group it belongs to; both codes are required
 * and fixed after construction.
 */
using Privizo.Common;
using System;

namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// 内訳が属する内訳集計名を返すクラスです。
    /// </summary>
    public class ExpenseKindToExpenseKindAggregateEntity : ICloneable<ExpenseKindToExpenseKindAggregateEntity>
    {
        /// <summary>内訳コードを取得します。</summary>
        public string ExpenseKindCode { get; }
        /// <summary>内訳集計コードを取得します。</summary>
        public string ExpenseKindAggregateCode { get; }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="expenseKindCode">内訳コードです。</param>
        /// <param name="expenseKindAggregateCode">内訳集計コードです。</param>
        public ExpenseKindToExpenseKindAggregateEntity(string expenseKindCode, string expenseKindAggregateCode)
        {
            // Both codes throw ArgumentNullException when they are null; empty strings are
            // accepted.
            this.ExpenseKindCode = expenseKindCode ?? throw new ArgumentNullException();
            this.ExpenseKindAggregateCode = expenseKindAggregateCode ?? throw new ArgumentNullException();
        }
        /// <summary>
        /// Clone passes the current codes back through the public constructor, whose null checks
        /// cannot fail here because both values were already checked.
        /// </summary>
        public ExpenseKindToExpenseKindAggregateEntity Clone() => new ExpenseKindToExpenseKindAggregateEntity(this.ExpenseKindCode, this.ExpenseKindAggregateCode);
    }
}
