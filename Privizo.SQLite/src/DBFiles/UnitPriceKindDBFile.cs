/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Unlike the other keyed files here, the district code comes first, ahead of year, month and
    /// revision. Callers must keep that argument order.
    /// </summary>
    public class UnitPriceKindDBFile
    {
        public UnitPriceKindDBFile(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            // Arguments are forwarded in the same order to DBFilePath.GetUnitPriceKind.
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetUnitPriceKind(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision));
        }

        public string DatabaseFilePath { get; }
    }
}
