/*
 * Holds one standard category of a price table, which sits under an orderer category through
 * PriceTableOrdererCategoryCode, and converts it into the standard category record of three
 * related domains. Each converter builds a new object from current values without changing this
 * one. Every result keeps both the orderer and the standard category codes. The derived standard
 * category therefore still points at the orderer category that the orderer category converter
 * produces for the same year, month and revision.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 取引額テーブルカテゴリテーブルデータエンティティ
    /// </summary>
    public class PriceTableStandardCategoryDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 取引額テーブル年
        /// </summary>
        public string PriceTableYear { get; set; }

        /// <summary>
        /// 取引額テーブル月
        /// </summary>
        public string PriceTableMonth { get; set; }

        /// <summary>
        /// 取引額テーブル版
        /// </summary>
        public short PriceTableRevision { get; set; }

        /// <summary>
        /// 取引額テーブル発注者別選択肢カテゴリコード
        /// </summary>
        public string PriceTableOrdererCategoryCode { get; set; }

        /// <summary>
        /// 取引額テーブルカテゴリコード
        /// </summary>
        public string PriceTableStandardCategoryCode { get; set; }

        /// <summary>
        /// 取引額テーブルカテゴリ名
        /// </summary>
        public string PriceTableStandardCategoryName { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; set; }

        #endregion プロパティ

        /// <summary>
        /// 物差しの規格カテゴリのエンティティに変換する
        /// </summary>
        /// <returns>物差し規格カテゴリエンティティ</returns>
        public YardstickStandardCategoryDBEntity ToYardstickStandardCategoryEntity()
        {
            // Both codes pass through unchanged. For example, a row whose
            // PriceTableOrdererCategoryCode is "A" and whose PriceTableStandardCategoryCode is "B"
            // gives a yardstick standard category with orderer code "A" and standard code "B".
            // Year, month, revision, name, display order and the inherited Enabled, UpdateUserCode
            // and UpdateTimestamp columns are copied one-to-one as well.
            return new YardstickStandardCategoryDBEntity
            {
                YardstickYear = this.PriceTableYear,
                YardstickMonth = this.PriceTableMonth,
                YardstickRevision = this.PriceTableRevision,
                YardstickOrdererCategoryCode = this.PriceTableOrdererCategoryCode,
                YardstickStandardCategoryCode = this.PriceTableStandardCategoryCode,
                YardstickStandardCategoryName = this.PriceTableStandardCategoryName,
                DisplayOrder = this.DisplayOrder,
                Enabled = this.Enabled,
                UpdateUserCode = this.UpdateUserCode,
                UpdateTimestamp = this.UpdateTimestamp
            };
        }

        /// <summary>
        /// 機械経費の規格カテゴリのエンティティに変換する
        /// </summary>
        /// <returns>機械経費規格カテゴリエンティティ</returns>
        public MachineOperationStandardCategoryDBEntity ToMachineOperationStandardCategoryEntity()
        {
            // Same mapping into MachineOperation-prefixed properties. Dropping the orderer
            // category code here would leave the derived standard category without its link to the
            // parent orderer category, so the code must stay alongside the standard category code.
            return new MachineOperationStandardCategoryDBEntity
            {
                MachineOperationYear = this.PriceTableYear,
                MachineOperationMonth = this.PriceTableMonth,
                MachineOperationRevision = this.PriceTableRevision,
                MachineOperationOrdererCategoryCode = this.PriceTableOrdererCategoryCode,
                MachineOperationStandardCategoryCode = this.PriceTableStandardCategoryCode,
                MachineOperationStandardCategoryName = this.PriceTableStandardCategoryName,
                DisplayOrder = this.DisplayOrder,
                Enabled = this.Enabled,
                UpdateUserCode = this.UpdateUserCode,
                UpdateTimestamp = this.UpdateTimestamp
            };
        }

        /// <summary>
        /// 工事パッケージの規格カテゴリのエンティティに変換する
        /// </summary>
        /// <returns>工事パッケージ規格カテゴリエンティティ</returns>
        public ConstructionPackageStandardCategoryDBEntity ToConstructionPackageStandardCategoryEntity()
        {
            // Construction package variant of the same mapping. A property added to this class has
            // to be assigned in all three converters, or it silently keeps the target type's
            // default value in the missing result.
            return new ConstructionPackageStandardCategoryDBEntity
            {
                ConstructionPackageYear = this.PriceTableYear,
                ConstructionPackageMonth = this.PriceTableMonth,
                ConstructionPackageRevision = this.PriceTableRevision,
                ConstructionPackageOrdererCategoryCode = this.PriceTableOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = this.PriceTableStandardCategoryCode,
                ConstructionPackageStandardCategoryName = this.PriceTableStandardCategoryName,
                DisplayOrder = this.DisplayOrder,
                Enabled = this.Enabled,
                UpdateUserCode = this.UpdateUserCode,
                UpdateTimestamp = this.UpdateTimestamp
            };
        }
    }
}
