/*
 * Holds one site-closing coefficient row for market unit prices as read-only values copied from
 * its database entity.
 */
using System;
using Privizo.SQLite.DBEntities;

namespace Privizo.Core.StackData
{
    public class MarketUnitPriceSiteClosingCoefficientInfo
    {
        /// <summary>
        /// 歩掛係数コード(半桁数字8桁)
        /// </summary>
        public string CoefficientCode { get; }

        /// <summary>
        /// 完成形態コード
        /// </summary>
        public string AccomplishCode { get; }

        /// <summary>
        /// 歩掛係数名称
        /// </summary>
        public string CoefficientName { get; }

        /// <summary>
        /// 係数区分
        /// </summary>
        public string CoefficientSection { get; }

        /// <summary>
        /// 歩掛係数
        /// </summary>
        public decimal Coefficient { get; }

        /// <summary>
        /// The entity and both key codes are required; the name, section and coefficient are copied
        /// as they are, with no check.
        /// </summary>
        public MarketUnitPriceSiteClosingCoefficientInfo(MarketUnitPriceSiteClosingCoefficientDBEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException();
            }

            // A null or empty CoefficientCode or AccomplishCode throws ArgumentNullException, so
            // every instance has both codes set.
            if (string.IsNullOrEmpty(entity.CoefficientCode))
            {
                throw new ArgumentNullException();
            }

            if (string.IsNullOrEmpty(entity.AccomplishCode))
            {
                throw new ArgumentNullException();
            }

            // The values are copied once, and the object keeps no reference to the database
            // entity.
            this.CoefficientCode = entity.CoefficientCode;
            this.AccomplishCode = entity.AccomplishCode;
            this.CoefficientName = entity.CoefficientName;
            this.CoefficientSection = entity.CoefficientSection;
            this.Coefficient = entity.Coefficient;
        }
    }
}
