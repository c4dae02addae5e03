/*
 * Builds a hierarchy library from the year, month, revision and orderer category code, reads all
 * of its stack area hierarchy records, and hands them back as an array.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.DbModel
{
    public static class MasterDBUtility
    {
        public static IEnumerable<StackAreaHierarchyExtensionDBEntity> GetStackAreaHierarchies(string stackAreaYear, string stackAreaMonth, short stackAreaRevision, string stackAreaOrdererCategoryCode)
        {
            using (var stackAreaHierarchyExtensionDBLibrary = new StackAreaHierarchyExtensionDBLibrary(stackAreaYear, stackAreaMonth, stackAreaRevision, stackAreaOrdererCategoryCode))
            {
                // ToArray fully enumerates Select inside the using block, so every record is read
                // before the library is disposed.
                return stackAreaHierarchyExtensionDBLibrary.Select().ToArray();
            }
        }
    }
}
