/*
 * Describes one calculation error by position, failing formula and message; each constructor
 * chains to the shorter one and adds a single part.
 */
using Privizo.Elements;

namespace Privizo.Entities
{
    /// <summary>
    /// 計算のエラー（位置、式、メッセージ）です。
    /// </summary>
    public class ErrorEntity
    {
        public ErrorPositionElement ErrorPosition { get; private set; }
        public ErrorElement Error { get; private set; }
        public ErrorMessageElement ErrorMessage { get; private set; }

        /// <summary>
        /// Only ErrorMessage is set here, so ErrorPosition and Error stay null unless a longer
        /// overload supplies them.
        /// </summary>
        public ErrorEntity(ErrorMessageElement errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public ErrorEntity(ErrorElement error, ErrorMessageElement errorMessage) : this(errorMessage)
        {
            Error = error;
        }

        public ErrorEntity(ErrorPositionElement errorPosition, ErrorElement error, ErrorMessageElement errorMessage) : this(error, errorMessage)
        {
            ErrorPosition = errorPosition;
        }
    }
}
