/*
 * Holds an attachment flag and its information text, both set once in the constructor.
 */
namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// 添付-監理系情報エンティティクラス
    /// </summary>
    public class AttachKanrikuInformationEntity
    {
        /// <summary>
        /// 添付-監理系情報エンティティクラスのインスタンス化
        /// </summary>
        /// <param name="isExist">添付ありかどうか</param>
        /// <param name="information">情報</param>
        public AttachKanrikuInformationEntity(bool isExist, string information)
        {
            // Values are stored as given. IsExist is not derived from Information, so it can be
            // true while the text is empty.
            IsExist = isExist;
            Information = information;
        }

        /// <summary>
        /// 添付あり
        /// </summary>
        public bool IsExist { get; private set; }

        /// <summary>
        /// 情報
        /// </summary>
        public string Information { get; private set; }
    }
}
