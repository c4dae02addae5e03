/*
 * Row of M_ProductKeys in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;
using Privizo.Types;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps a row of M_ProductKeys that pairs each product key string with its LicenseKind.
    /// </summary>
    [Table("M_ProductKeys")]
    public class ProductKeyDBEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string ProductKey { get; set; }

        /// <summary>
        /// Entity Framework stores the enum as its underlying number.
        /// </summary>
        public LicenseKind LicenseKind { get; set; }

        /// <summary>
        /// This parameterless constructor leaves Entity Framework a way to create instances when it
        /// materializes rows.
        /// </summary>
        public ProductKeyDBEntity()
        {
        }

        /// <summary>
        /// Assigns both columns as given, with no checks on either argument.
        /// </summary>
        public ProductKeyDBEntity(string productKey, LicenseKind licenseKind)
        {
            this.ProductKey = productKey;
            this.LicenseKind = licenseKind;
        }
    }
}
