/*
 * Defines one CSV row for checking the breakdown amounts of the expense statement. Every column,
 * including the prices and bounds, is held as a string, so any number formatting must happen
 * before the constructor is called.
 */
namespace Privizo.Model.ExpenseOutput.Entities
{
    /// <summary>
    /// 支出明細書の内訳金データ検算表示用CSV
    /// </summary>
    public class InverseCalculationDataTableColumns
    {
        // CSV Column: Construction Name
        public string ConstructionName { get; set; }

        // CSV Column: Planned Price
        public string PlannedPrice { get; set; }

        // CSV Column: Combine Type
        public string CombineType { get; set; }

        // CSV Column: CD Name
        public string CD_Name { get; set; }

        // CSV Column: CD User Price
        public string CD_UserPrice { get; set; }

        // CSV Column: CD Low
        public string CD_Low { get; set; }

        // CSV Column: CD High
        public string CD_High { get; set; }

        // CSV Column: Page Group
        public string PageGroup { get; set; }

        /// <summary>
        /// Arguments map one-to-one, in order, onto the properties, with name, userPrice, low and
        /// high filling the CD_ columns. Nothing is parsed or validated.
        /// </summary>
        public InverseCalculationDataTableColumns(string constructionName, string plannedPrice, string combineType, string name, string userPrice, string low, string high, string pageGroup)
        {
            ConstructionName = constructionName;
            PlannedPrice = plannedPrice;
            CombineType = combineType;
            CD_Name = name;
            CD_UserPrice = userPrice;
            CD_Low = low;
            CD_High = high;
            PageGroup = pageGroup;
        }
    }
}
