using System;

namespace Privizo.Pages.Start.ViewModel
{
    /// <summary>
    /// 起動時の準備に失敗したことを表す (its message is shown on the start screen)
    /// </summary>
    public class InitializeException : Exception
    {
        public InitializeException(string message) : base(message)
        {
        }

        public InitializeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
