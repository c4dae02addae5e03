/*
 * Polyfill: records and init-only setters need this marker type, which .NET Framework 4.8 lacks.
 * The compiler only looks it up by name; it is internal, so every assembly that uses records holds
 * its own.
 */
namespace System.Runtime.CompilerServices
{
    internal static class IsExternalInit
    {
    }
}
