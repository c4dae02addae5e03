/*
 * Holds the year, month and revision that identify one price table edition and converts them into
 * the edition records of three related domains. Only those three key values and the inherited
 * Enabled, UpdateUserCode and UpdateTimestamp columns are carried over. Each call returns a new
 * object and leaves this one unchanged.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 取引額テーブル年テーブルデータエンティティ
    /// </summary>
    public class PriceTableYearsDBEntity : CommonColumnDBEntity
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

        #endregion プロパティ

        /// <summary>
        /// 物差しの年のエンティティに変換する
        /// </summary>
        /// <returns>物差し年エンティティ</returns>
        public YardstickYearsDBEntity ToYardstickYearsEntity()
        {
            // Maps the edition key one-to-one, so revision 2 with a given year and month becomes a
            // yardstick edition with that same year, month and revision 2.
            return new YardstickYearsDBEntity
            {
                YardstickYear = this.PriceTableYear,
                YardstickMonth = this.PriceTableMonth,
                YardstickRevision = this.PriceTableRevision,
                Enabled = this.Enabled,
                UpdateUserCode = this.UpdateUserCode,
                UpdateTimestamp = this.UpdateTimestamp
            };
        }

        /// <summary>
        /// 機械経費の年のエンティティに変換する
        /// </summary>
        /// <returns>機械経費年エンティティ</returns>
        public MachineOperationYearsDBEntity ToMachineOperationYearsEntity()
        {
            // Same key-for-key copy into the MachineOperation-prefixed properties, along with the
            // enabled state and the update stamp.
            return new MachineOperationYearsDBEntity
            {
                MachineOperationYear = this.PriceTableYear,
                MachineOperationMonth = this.PriceTableMonth,
                MachineOperationRevision = this.PriceTableRevision,
                Enabled = this.Enabled,
                UpdateUserCode = this.UpdateUserCode,
                UpdateTimestamp = this.UpdateTimestamp
            };
        }

        /// <summary>
        /// 工事パッケージの年のエンティティに変換する
        /// </summary>
        /// <returns>工事パッケージ年エンティティ</returns>
        public ConstructionPackageYearsDBEntity ToConstructionPackageYearsEntity()
        {
            // Construction package variant of the same copy; its key matches the edition that the
            // other two converters produce from this row.
            return new ConstructionPackageYearsDBEntity
            {
                ConstructionPackageYear = this.PriceTableYear,
                ConstructionPackageMonth = this.PriceTableMonth,
                ConstructionPackageRevision = this.PriceTableRevision,
                Enabled = this.Enabled,
                UpdateUserCode = this.UpdateUserCode,
                UpdateTimestamp = this.UpdateTimestamp
            };
        }
    }
}
