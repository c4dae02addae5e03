namespace Privizo.Types
{
    /// <summary>
    /// ステータス種別クラスです。
    /// </summary>
    public sealed class StatusType
    {
        /// <summary>
        /// ステータス種別の列挙型です。
        /// </summary>
        public enum EnumStatusType
        {
            /// <summary>
            /// 正常
            /// </summary>
            Normal = 0,

            /// <summary>
            /// 判定中
            /// </summary>
            Warning = 1,

            /// <summary>
            /// エラー
            /// </summary>
            Error = 2,
        }
    }
}
