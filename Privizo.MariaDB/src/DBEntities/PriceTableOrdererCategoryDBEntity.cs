/*
 * Holds one orderer-specific choice category of a price table and turns it into the matching
 * orderer category record of three related domains. The row is keyed by the price table's year and
 * month strings, its revision number and a category code. Each converter builds a fresh object
 * from this instance's current values and leaves this instance unchanged, so a caller can derive
 * all three records from one row read, in any order.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 取引額テーブル発注者別選択肢カテゴリテーブルデータエンティティ
    /// </summary>
    public class PriceTableOrdererCategoryDBEntity : CommonColumnDBEntity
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
        /// 取引額テーブル発注者別選択肢カテゴリ名
        /// </summary>
        public string PriceTableOrdererCategoryName { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; set; }

        #endregion プロパティ

        /// <summary>
        /// 物差しの発注者カテゴリのエンティティに変換する
        /// </summary>
        /// <returns>物差し発注者カテゴリエンティティ</returns>
        public YardstickOrdererCategoryDBEntity ToYardstickOrdererCategoryEntity()
        {
            // Copies the price table key straight into the yardstick key: year, month, revision,
            // category code and name keep their values. For example, a row with revision 3 and
            // display order 10 yields a yardstick category with revision 3 and display order 10.
            // Enabled, UpdateUserCode and UpdateTimestamp are inherited common columns and are
            // copied too, so the derived record carries the same enabled state and last-update
            // stamp as this row.
            return new YardstickOrdererCategoryDBEntity
            {
                YardstickYear = this.PriceTableYear,
                YardstickMonth = this.PriceTableMonth,
                YardstickRevision = this.PriceTableRevision,
                YardstickOrdererCategoryCode = this.PriceTableOrdererCategoryCode,
                YardstickOrdererCategoryName = this.PriceTableOrdererCategoryName,
                DisplayOrder = this.DisplayOrder,
                Enabled = this.Enabled,
                UpdateUserCode = this.UpdateUserCode,
                UpdateTimestamp = this.UpdateTimestamp
            };
        }

        /// <summary>
        /// 機械経費の発注者カテゴリのエンティティに変換する
        /// </summary>
        /// <returns>機械経費発注者カテゴリエンティティ</returns>
        public MachineOperationOrdererCategoryDBEntity ToMachineOperationOrdererCategoryEntity()
        {
            // Uses the same field-for-field mapping as the yardstick converter, with
            // MachineOperation-prefixed targets. A property added to this class reaches none of
            // the three results unless it is also assigned here and in the other two converters.
            return new MachineOperationOrdererCategoryDBEntity
            {
                MachineOperationYear = this.PriceTableYear,
                MachineOperationMonth = this.PriceTableMonth,
                MachineOperationRevision = this.PriceTableRevision,
                MachineOperationOrdererCategoryCode = this.PriceTableOrdererCategoryCode,
                MachineOperationOrdererCategoryName = this.PriceTableOrdererCategoryName,
                DisplayOrder = this.DisplayOrder,
                Enabled = this.Enabled,
                UpdateUserCode = this.UpdateUserCode,
                UpdateTimestamp = this.UpdateTimestamp
            };
        }

        /// <summary>
        /// 工事パッケージの発注者カテゴリのエンティティに変換する
        /// </summary>
        /// <returns>工事パッケージ発注者カテゴリエンティティ</returns>
        public ConstructionPackageOrdererCategoryDBEntity ToConstructionPackageOrdererCategoryEntity()
        {
            // Construction package variant of the same mapping. Like the others, it reads this
            // instance only at call time, so later changes to this row do not flow into a record
            // that has already been returned.
            return new ConstructionPackageOrdererCategoryDBEntity
            {
                ConstructionPackageYear = this.PriceTableYear,
                ConstructionPackageMonth = this.PriceTableMonth,
                ConstructionPackageRevision = this.PriceTableRevision,
                ConstructionPackageOrdererCategoryCode = this.PriceTableOrdererCategoryCode,
                ConstructionPackageOrdererCategoryName = this.PriceTableOrdererCategoryName,
                DisplayOrder = this.DisplayOrder,
                Enabled = this.Enabled,
                UpdateUserCode = this.UpdateUserCode,
                UpdateTimestamp = this.UpdateTimestamp
            };
        }
    }
}
