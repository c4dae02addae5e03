/*
 * Pairs one license district code with one orderer code and adds no other columns of its own.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class LicenseDistrictToOrdererDBEntity : BaseDBEntity
    {
        public String LicenseDistrictCode { get; set; }
        public String OrdererCode { get; set; }

        public LicenseDistrictToOrdererDBEntity() : base() { }
    }
}
