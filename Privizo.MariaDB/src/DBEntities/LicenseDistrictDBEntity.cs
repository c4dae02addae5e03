/*
 * Describes a license district by string code and name, with a 16-bit project kind code and a
 * 64-bit display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class LicenseDistrictDBEntity : CommonColumnDBEntity
    {
        public String LicenseDistrictCode { get; set; }
        public String LicenseDistrictName { get; set; }
        /// <summary>
        /// A numeric Int16, unlike the string district code, so a value such as "01" cannot be kept
        /// here.
        /// </summary>
        public Int16 ProjectKindCode { get; set; }
        public Int64 DisplayOrder { get; set; }

        public LicenseDistrictDBEntity() : base() { }
    }
}
