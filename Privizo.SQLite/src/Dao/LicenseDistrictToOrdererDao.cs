/*
 * Ensures that a link between a licence district code and an orderer code exists in
 * C_LicenseDistrictsToOrderers. Upsert is the only public entry point. It tries Update and calls
 * Insert only when no row matched, with both statements using the Transaction from BaseDao.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    public sealed class LicenseDistrictToOrdererDao : BaseDao
    {
        public LicenseDistrictToOrdererDao(SQLiteConnection connection) : base(connection)
        {
        }

        public LicenseDistrictToOrdererDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        public void Upsert(LicenseDistrictToOrdererDBEntity entity)
        {
            if (Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        private int Insert(LicenseDistrictToOrdererDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO C_LicenseDistrictsToOrderers");
            sql.Append(" VALUES");
            sql.Append(" (@LicenseDistrictCode,");
            // The values bind by position: district code, then orderer code.
            sql.Append(" @OrdererCode)");

            var param = new
            {
                LicenseDistrictCode = entity.LicenseDistrictCode,
                OrdererCode = entity.OrdererCode,
            };

            return Connection.Execute(sql.ToString(), param, Transaction);
        }

        private int Update(LicenseDistrictToOrdererDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("UPDATE C_LicenseDistrictsToOrderers");
            sql.Append(" SET LicenseDistrictCode = @LicenseDistrictCode,");
            sql.Append(" OrdererCode = @OrdererCode");
            sql.Append(" WHERE LicenseDistrictCode = @LicenseDistrictCode");
            // The WHERE clause matches the full pair that SET writes back unchanged, so the update
            // acts as an existence check. It returns 1 if the pair is present and 0 if not, and a
            // 0 makes Upsert insert the pair.
            sql.Append(" AND OrdererCode = @OrdererCode");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }
    }
}
