/*
 * Immutable record of one registered unit price. The constructor takes the code, sub-code, name,
 * standard name and quantity unit, and the private setters keep these values fixed after creation.
 */
namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// XMLParse_UsedTourokutankaInformation および XMLParse_DataaggregationDrugRecords より取得した登録単価仕様情報及びアップロード済み薬品情報エンティティ
    /// </summary>
    public class UsedTourokutankaInformationEntity
    {
        /// <summary>
        /// Values are stored exactly as given, with no null or empty checks.
        /// </summary>
        public UsedTourokutankaInformationEntity(string code, string subCode, string name, string standardName, string quantityUnit)
        {
            Code = code;
            SubCode = subCode;
            Name = name;
            StandardName = standardName;
            QuantityUnit = quantityUnit;
        }
        public string Code { get; private set; }
        public string SubCode { get; private set; }
        public string Name { get; private set; }
        public string StandardName { get; private set; }
        public string QuantityUnit { get; private set; }
    }
}
