namespace Privizo.Types
{
    /// <summary>
    /// 複写種類を定義しています。
    /// </summary>
    public sealed class CopyType
    {
        /// <summary>
        /// 複写種類
        /// </summary>
        public enum EnumCopyType
        {
            /// <summary>
            /// 切り取り
            /// </summary>
            Cut,

            /// <summary>
            /// コピー
            /// </summary>
            Copy
        }
    }
}
