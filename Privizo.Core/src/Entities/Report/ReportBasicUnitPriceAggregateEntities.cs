/*
 * The rows of the basic unit price summary report: the items the user checked, and the printable
 * rows made from them with subtotals and page numbers.
 */
namespace Privizo.Core.Entities.Report
{
    /// <summary>An item of the summary, as the panel lists it.</summary>
    public class ReportBasicUnitPriceAggregateItemEntity
    {
        /// <summary>
        /// Set only by the constructor, like every property of both classes here, so an item is
        /// read-only once built and a changed check state needs a new instance.
        /// </summary>
        public bool IsChecked { get; }
        public string AggregateCategoryName { get; }
        public string DisplayCode { get; }
        public string Name { get; }
        public string StandardName { get; }
        public decimal ActualQuantity { get; }
        public string Unit { get; }
        /// <summary>
        /// Nullable, unlike ActualPrice, so an item with no unit price can be told apart from one
        /// priced at zero.
        /// </summary>
        public decimal? UnitPrice { get; }
        public decimal ActualPrice { get; }

        /// <summary>
        /// Newtonsoft.Json builds instances through this constructor because the properties have no
        /// setters. It matches each parameter to a JSON property by name, and a parameter whose
        /// name matches no property gets its default value.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ReportBasicUnitPriceAggregateItemEntity(bool isChecked, string aggregateCategoryName, string displayCode, string name, string standardName, decimal actualQuantity, string unit, decimal? unitPrice, decimal actualPrice)
        {
            IsChecked = isChecked;
            AggregateCategoryName = aggregateCategoryName;
            DisplayCode = displayCode;
            Name = name;
            StandardName = standardName;
            ActualQuantity = actualQuantity;
            Unit = unit;
            UnitPrice = unitPrice;
            ActualPrice = actualPrice;
        }
    }

    /// <summary>A printed row: a detail row or a subtotal.</summary>
    public class ReportBasicUnitPriceAggregateOutputEntity
    {
        /// <summary>
        /// The heading values from Title to IsPrintDate are held on every row, detail or subtotal
        /// alike, so each row carries what its page heading needs.
        /// </summary>
        public string Title { get; }
        public string ConstructionName { get; }
        public string CompanyName { get; }
        public string DepartmentName { get; }
        public string ContactName { get; }
        public string StaffsName { get; }
        public bool IsPrintDate { get; }
        public string AggregateCategory { get; }
        public string DisplayCodeAndTotal { get; }
        public string Name { get; }
        public string StandardName { get; }
        public decimal ActualQuantity { get; }
        public string Unit { get; }
        /// <summary>
        /// Not nullable, unlike the item's UnitPrice, so a missing price has to become a number
        /// before a row can be built.
        /// </summary>
        public decimal BaseUnitPrice { get; }
        public decimal ActualPrice { get; }
        public decimal TotalAmount { get; }
        /// <summary>
        /// The page number and the IsPrintPage flag are held on each row as given. The row neither
        /// numbers itself nor checks the flag.
        /// </summary>
        public int PageNumber { get; }
        public bool IsPrintPage { get; }
        /// <summary>
        /// Marks a subtotal row. A detail row has it false.
        /// </summary>
        public bool IsSubTotal { get; }
        /// <summary>
        /// Has the name of the IsNotPrintUnitPrice option of
        /// ReportSettingBasicUnitPriceAggregateEntity; the row only holds the value it is given.
        /// </summary>
        public bool IsNotPrintUnitPrice { get; }

        /// <summary>
        /// The same JsonConstructor rule as for the item applies: all twenty values come in only
        /// through here, matched by parameter name.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ReportBasicUnitPriceAggregateOutputEntity(string title, string constructionName, string companyName, string departmentName, string contactName, string staffsName, bool isPrintDate, string aggregateCategory, string displayCodeAndTotal, string name, string standardName, decimal actualQuantity, string unit, decimal baseUnitPrice, decimal actualPrice, decimal totalAmount, int pageNumber, bool isPrintPage, bool isSubTotal, bool isNotPrintUnitPrice)
        {
            Title = title;
            ConstructionName = constructionName;
            CompanyName = companyName;
            DepartmentName = departmentName;
            ContactName = contactName;
            StaffsName = staffsName;
            IsPrintDate = isPrintDate;
            AggregateCategory = aggregateCategory;
            DisplayCodeAndTotal = displayCodeAndTotal;
            Name = name;
            StandardName = standardName;
            ActualQuantity = actualQuantity;
            Unit = unit;
            BaseUnitPrice = baseUnitPrice;
            ActualPrice = actualPrice;
            TotalAmount = totalAmount;
            PageNumber = pageNumber;
            IsPrintPage = isPrintPage;
            IsSubTotal = isSubTotal;
            IsNotPrintUnitPrice = isNotPrintUnitPrice;
        }
    }

}
