/*
 * Keeps the ordered list of expense condition items: Add appends an item, Modify records an
 * entered value on a matching item, and Clear empties the list for refilling.
 */
using System.Collections.Generic;

namespace Privizo.MasterMaintenance.DataStore.Models.Components
{
    public class ExpenseKindConditionListModel
    {
        public List<ExpenseKindConditionModel> ExpenseKindConditions { get; private set; } = new List<ExpenseKindConditionModel>();

        public ExpenseKindConditionListModel() { }
        ~ExpenseKindConditionListModel() { }

        public void Add(string expenseKindConditionCode, long node, string expenseKindConditionItemCode, string expenseKindCondition)
        {
            ExpenseKindConditions.Add(new ExpenseKindConditionModel(expenseKindConditionCode, node, expenseKindConditionItemCode, expenseKindCondition));
        }

        public void Modify(string expenseKindConditionCode, long node, string inputValue) 
        {
            foreach (ExpenseKindConditionModel model in ExpenseKindConditions)
            {
                // Both code and node must match; with duplicate pairs only the first is updated,
                // and when none matches the call does nothing.
                if (expenseKindConditionCode == model.ExpenseKindConditionCode && node == model.Node)
                {
                    model.Update(inputValue);
                    break;
                }
            }
        }

        public void Clear()
        {
            ExpenseKindConditions.Clear();
        }
    }
}
