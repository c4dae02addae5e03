/*
 * Holds one requested focus stack id in a static slot shared across the application. Get reads the
 * id; Pop reads it and resets the slot to Empty, so each request is consumed once. Empty marks
 * that no request is pending.
 */
using Privizo.Core.Elements;
using System;

namespace Privizo.Common
{
    /// <summary>
    /// フォーカスするid格納クラス
    /// </summary>
    public static class FocusRequestIdStore
    {
        ///<summary>
        /// 初期化する
        ///</summary>
        public static void Initialize()
        {
            Store = Empty;
        }

        /// <summary>
        /// idを設定する
        /// </summary>
        public static void Set(StackIdElement value)
        {
            Store = value;
        }

        /// <summary>
        /// idを取得する
        /// </summary>
        /// <returns></returns>
        public static StackIdElement Get()
        {
            return Store;
        }

        /// <summary>
        /// idを取得して、クリアする
        /// </summary>
        /// <returns></returns>
        public static StackIdElement Pop()
        {
            var ret = Store;
            Store = Empty;
            return ret;
        }

        /// <summary>
        /// 空のデータ
        /// </summary>
        public static StackIdElement Empty { get; } = new StackIdElement(Guid.Empty);

        /// <summary>
        /// Must stay declared after Empty: static initialisers run in text order, and placing this
        /// field first would leave Store null rather than Empty.
        /// </summary>
        private static StackIdElement Store = Empty;
    }
}
