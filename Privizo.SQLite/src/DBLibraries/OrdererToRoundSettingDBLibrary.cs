/*
 * Looks up the rounding settings of one orderer code in the round setting database file, through
 * OrdererToRoundSettingDao on the shared Connection.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{
    public class OrdererToRoundSettingDBLibrary : BaseDBLibrary
    {
        public OrdererToRoundSettingDBLibrary() : base(new RoundSettingDBFile().DatabaseFilePath) { }

        public OrdererToRoundSettingDBEntity Select(string ordererCode)
        {
            var dao = new OrdererToRoundSettingDao(Connection);
            return dao.Select(ordererCode);
        }
    }
}
