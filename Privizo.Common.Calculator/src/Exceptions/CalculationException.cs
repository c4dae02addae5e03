/*
 * Exception type with no message or data of its own.
 */
using System;

namespace Privizo.Common.Calculator.Exceptions
{
    public sealed class CalculationException : Exception
    {
        public CalculationException()
        {
        }
    }
}
