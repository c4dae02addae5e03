namespace Privizo.Types
{
    /// <summary>
    /// セルの種類を定義した列挙型です。
    /// </summary>
    public class CellType
    {
        /// <summary>
        /// セルの種類の列挙型です。
        /// </summary>
        public enum EnumCellType
        {
            /// <summary>
            /// 空
            /// </summary>
            None,

            /// <summary>
            /// 行ヘッダ
            /// </summary>
            RowHeader,

            /// <summary>
            /// 列ヘッダ
            /// </summary>
            ColumnHeader,

            /// <summary>
            /// セル
            /// </summary>
            Cell,

        }
    }
}
