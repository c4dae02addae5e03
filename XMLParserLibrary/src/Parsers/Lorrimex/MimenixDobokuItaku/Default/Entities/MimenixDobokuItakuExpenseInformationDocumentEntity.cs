/*
 * Wraps the conditions read from expense-information pages; the sequence passed in is kept as it
 * is, with no copying, filtering or null check.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities
{
    internal class MimenixDobokuITakuExpenseInformationDocumentEntity
    {
        internal MimenixDobokuITakuExpenseInformationDocumentEntity(IEnumerable<ExpenseGridConditionEntity>expenseGridConditions)
        {
            ExpenseGridConditions = expenseGridConditions;
        }
        internal IEnumerable<ExpenseGridConditionEntity>ExpenseGridConditions { get; private set; }
    }
}
