/*
 * Carries one data-list row with its place in the document, its construction context and level. It
 * also holds the item columns, conditions, sundry expense details, individual unit prices and
 * remarks. Every value is stored as passed, without parsing or checks, and the private setters
 * leave the constructor as the only writer.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities
{
    class RentarixDobokuDataList
    {
        internal RentarixDobokuDataList(int page,  int totalLineNumber,  int pageLineNumber,  string keihitaisyouryouikiWord
            ,  string constructionName,  string businessClassificationType,  string constructionKind,  int level,  string name
            ,  string subCode,  string standardName,  string quantityUnit,  string quantity,  string unitPrice,  string price
            ,  IEnumerable<(string conditions, string conditionsDetail, string conditionsValue)> conditions
            ,  string sundryExpenseNumberAndCoefficient,  string sundryExpenseTargetInformation
            ,  IEnumerable<(string name, string nameDetail, string unitPrice, string priceValue)> individualUnitPrices 
            ,  IEnumerable<string> summaries)
        {
            Page = page;
            TotalLineNumber = totalLineNumber;
            PageLineNumber = pageLineNumber;
            KeihitaisyouryouikiWord = keihitaisyouryouikiWord;
            ConstructionName = constructionName;
            BusinessClassificationType = businessClassificationType;
            ConstructionKind = constructionKind;
            Level = level;
            Name = name;
            SubCode = subCode;
            StandardName = standardName;
            QuantityUnit = quantityUnit;
            Quantity = quantity;
            UnitPrice = unitPrice;
            Price = price;
            Conditions = conditions;
            SundryExpenseNumberAndCoefficient = sundryExpenseNumberAndCoefficient;
            SundryExpenseTargetInformation = sundryExpenseTargetInformation;
            IndividualUnitPrices = individualUnitPrices;
            Summaries = summaries;
        }

        internal int Page { get; private set; }

        internal int TotalLineNumber { get; private set; }

        internal int PageLineNumber { get; private set; }

        internal string KeihitaisyouryouikiWord { get; private set; }

        internal string ConstructionName { get; private set; }

        internal string BusinessClassificationType { get; private set; }

        internal string ConstructionKind { get; private set; }

        internal int Level { get; private set; }

        internal string Name { get; private set; }

        internal string SubCode { get; private set; }

        internal string StandardName { get; private set; }

        internal string QuantityUnit { get; private set; }

        internal string Quantity { get; private set; }

        internal string UnitPrice { get; private set; }

        internal string Price { get; private set; }

        /// <summary>
        /// Tuple element names are not part of the type, so values move by position. The element
        /// passed as conditionsDetail is read here as conditionValue, and conditionsValue is read
        /// as conditionDetail.
        /// </summary>
        internal IEnumerable<(string conditions, string conditionValue, string conditionDetail)> Conditions { get; private set; }

        internal string SundryExpenseNumberAndCoefficient { get; private set; }

        internal string SundryExpenseTargetInformation { get; private set; }

        /// <summary>
        /// This is also positional: name, nameDetail, unitPrice and priceValue come out as
        /// individualUnitPriceCode, individualUnitPriceName, constructUnitPrice and
        /// constructUnitPriceValue.
        /// </summary>
        internal IEnumerable<(string individualUnitPriceCode, string individualUnitPriceName, string constructUnitPrice, string constructUnitPriceValue)> IndividualUnitPrices { get; private set; }

        /// <summary>
        /// The sequence is kept as given, so a deferred query passed in runs again on each
        /// enumeration.
        /// </summary>
        internal IEnumerable<string> Summaries { get; private set; }
    }
}
