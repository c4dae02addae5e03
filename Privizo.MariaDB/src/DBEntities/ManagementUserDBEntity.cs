/*
 * Describes one management user by numeric code, string ID, name, hashed password string and
 * display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class ManagementUserDBEntity : CommonColumnDBEntity
    {
        public Int32 ManagementUserCode { get; set; }
        public String ManagementUserId { get; set; }
        public String ManagementUserName { get; set; }
        /// <summary>
        /// Holds whatever string is assigned; nothing in this class hashes or compares it.
        /// </summary>
        public String HashedPassword { get; set; }
        public Int64 DisplayOrder { get; set; }

        public ManagementUserDBEntity() : base() { }
    }
}
