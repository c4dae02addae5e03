/*
 * Lists the own basic unit prices under a node; the aggregate categories come from the attached BasicUnitPriceAggregate file.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class OriginalBasicUnitPriceListDBLibrary : BaseDBLibrary
    {
        public OriginalBasicUnitPriceListDBLibrary() : base(OriginalBasicUnitPriceDBFile.DatabaseFilePath) { }

        public IEnumerable<BasicUnitPriceListDBEntity> Select(long parentNode)
        {
            var dao = new OriginalBasicUnitPriceListDao(Connection);
            return dao.Select(new BasicUnitPriceAggregateDBFile().DatabaseFilePath, parentNode);
        }

        public IEnumerable<string> SelectUnitList()
        {
            var dao = new OriginalBasicUnitPriceListDao(Connection);
            return dao.SelectUnitList();
        }
    }
}
