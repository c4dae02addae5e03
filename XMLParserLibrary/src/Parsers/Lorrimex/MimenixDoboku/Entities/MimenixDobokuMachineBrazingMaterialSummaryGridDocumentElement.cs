namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：機械器具重さ計算用エンティティ
    /// </summary>
    class MimenixDobokuMachineBrazingMaterialSummaryGridDocumentElement
    {
        
    }
}
