/*
 * Defines an exception for Excel-related failures, holding a message and, optionally, the
 * exception that caused it.
 */
using System;

namespace Privizo.MasterMaintenance.Excels {
    /// <summary>
    /// エクセル関連の例外
    /// </summary>
    public class ExcelException : Exception {
        public ExcelException(string message) : base(message) { }

        public ExcelException(string message, Exception innerException) : base(message, innerException) { }
    }
}
