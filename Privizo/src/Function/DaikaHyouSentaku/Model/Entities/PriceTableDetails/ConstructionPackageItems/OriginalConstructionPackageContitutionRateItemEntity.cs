/*
 * Extends the rate item with the year, month, revision and category codes of an original price
 * table, read from an optional constitution-year row. The base constructor maps the item row
 * first, so a null item row already throws there. Items built here always report IsOriginal as
 * true.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.ConstructionPackageItems
{
    public class OriginalConstructionPackageContitutionRateItemEntity : ConstructionPackageContitutionRateItemEntity
    {
        public string Year { get; private set; } = string.Empty;
        public string Month { get; private set; } = string.Empty;
        public short Revision { get; private set; }
        public string OrdererCategoryCode { get; private set; } = string.Empty;
        public string StandardCategoryCode { get; private set; } = string.Empty;
        public string BasicUnitPriceCategoryCode { get; private set; } = string.Empty;
        /// <summary>
        /// Set only in the constructor, and always to true.
        /// </summary>
        public bool IsOriginal { get; }

        public OriginalConstructionPackageContitutionRateItemEntity(OriginalConstructionPackageContitutionRateItemDBEntity constructionPackageDetail, OriginalUnitPriceTableConstitutionYearDBEntity constitutionYear)
            : base(constructionPackageDetail)
        {
            if (null == constructionPackageDetail)
                throw new ArgumentNullException();

            // Without a year row the strings stay empty and Revision stays 0, so the item still
            // builds.
            if(null != constitutionYear)
            {
                this.Year = constitutionYear.Year;
                this.Month = constitutionYear.Month;
                this.Revision = constitutionYear.Revision;
                this.BasicUnitPriceCategoryCode = constitutionYear.BasicUnitPriceCategoryCode;
                // The row's OrderCategoryCode is stored as OrdererCategoryCode.
                this.OrdererCategoryCode = constitutionYear.OrderCategoryCode;
                this.StandardCategoryCode = constitutionYear.StandardCategoryCode;
            }
            this.IsOriginal = true; //オリジナル複合単価表品は強制オリジナル扱い.
        }
    }
}
