/*
 * Pairs a product key with a license district code, both kept as strings.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class LicenseToLicenseDistrictDBEntity : BaseDBEntity
    {
        public String ProductKey { get; set; }
        public String LicenseDistrictCode { get; set; }

        public LicenseToLicenseDistrictDBEntity() : base() { }
    }
}
