/*
 * An Exception subclass with no state of its own; both constructors pass their arguments unchanged
 * to the base Exception.
 */
using System;

namespace Privizo.Files
{
    public class PrivizoFileMigrationException : Exception
    {
        public PrivizoFileMigrationException(string message) : base(message)
        {
        }

        public PrivizoFileMigrationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
