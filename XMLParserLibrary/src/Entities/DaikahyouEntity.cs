/*
 * Pairs a price table heading with its grid contents. [JsonConstructor] makes Newtonsoft.Json
 * build it through the constructor, matching JSON property names to its parameters.
 */
using Newtonsoft.Json;

namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// 代価表エンティティクラス
    /// </summary>
    public class DaikahyouEntity
    {
        /// <summary>
        /// 代価表エンティティクラスのインスタンス化
        /// </summary>
        /// <param name="priceTableTitleEntity">代価表見出し</param>
        /// <param name="gridContentsEntity">グリッド</param>
        [JsonConstructor]
        public DaikahyouEntity(PriceTableTitleEntity priceTableTitleEntity, GridContentsEntity gridContentsEntity)
        {
            // GridContentsEntity is set only here because its setter is private;
            // PriceTableTitleEntity can also be replaced later through its public setter.
            this.PriceTableTitleEntity = priceTableTitleEntity;
            this.GridContentsEntity = gridContentsEntity;
        }

        /// <summary>
        /// 代価表見出し
        /// </summary>        
        public PriceTableTitleEntity PriceTableTitleEntity { get; set; }

        /// <summary>
        /// グリッド
        /// </summary>            
        public GridContentsEntity GridContentsEntity { get; private set; }
    }
}
