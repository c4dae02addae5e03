/*
 * SQLite collation that compares text ignoring letter case and full/half width, for the exact-word
 * searches of the basic unit price lists. The caller binds it to its connection and puts
 * FunctionAttribute.Name after COLLATE.
 */
using System;
using System.Data.SQLite;
using System.Globalization;

namespace Privizo.SQLite.SQLiteFuction
{
    public sealed class CollationIgnoreCaseWidth : SQLiteFunction
    {
        public SQLiteFunctionAttribute FunctionAttribute { get; } = new SQLiteFunctionAttribute("IGNORECASEWIDTH", 2, FunctionType.Collation);

        public override int Compare(string param1, string param2)
        {
            return CultureInfo.InvariantCulture.CompareInfo.Compare(param1, param2, CompareOptions.IgnoreCase | CompareOptions.IgnoreWidth);
        }
    }
}
