/*
 * Ensures that a link between a licence product key and a licence district code exists in
 * C_LicensesToLicenseDistricts. Upsert runs Update and calls Insert only when Update touched no
 * row, with both statements using the Transaction from BaseDao.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    public sealed class LicenseToLicenseDistrictDao : BaseDao
    {
        public LicenseToLicenseDistrictDao(SQLiteConnection connection) : base(connection)
        {
        }

        public LicenseToLicenseDistrictDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        public void Upsert(LicenseToLicenseDistrictDBEntity entity)
        {
            if (Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        private int Insert(LicenseToLicenseDistrictDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO C_LicensesToLicenseDistricts");
            sql.Append(" VALUES");
            // The values bind by position: product key, then district code.
            sql.Append(" (@ProductKey,");
            sql.Append(" @LicenseDistrictCode)");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }

        private int Update(LicenseToLicenseDistrictDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("UPDATE C_LicensesToLicenseDistricts");
            sql.Append(" SET ProductKey = @ProductKey,");
            sql.Append(" LicenseDistrictCode = @LicenseDistrictCode");
            sql.Append(" WHERE ProductKey = @ProductKey");
            // Matching on both ProductKey and LicenseDistrictCode while setting them to the same
            // values changes nothing. The affected count of 1 or 0 only tells Upsert whether the
            // pair already exists.
            sql.Append(" AND LicenseDistrictCode = @LicenseDistrictCode");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }
    }
}
