namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：項目毎配分率（機械経費）用エンティティ
    /// </summary>
    class MimenixDobokuAdministrativeExpensesClassificationEntity
    {
        
    }
}
