/*
 * Holds the machine operation year, month and revision as one stored row. The parameterless
 * constructor leaves both strings null and the revision 0. The three-argument constructor copies
 * all three at once, and every property stays writable afterwards.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 機械経費年月のデータベースエンティティクラス
	/// </summary>
	public sealed class MachineOperationYearsDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MachineOperationYearsDBEntity()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="machineOperationYear">機械運転年</param>
        /// <param name="machineOperationMonth">機械運転月</param>
        /// <param name="machineOperationRevision">機械運転改訂数</param>
        public MachineOperationYearsDBEntity(string machineOperationYear, string machineOperationMonth, short machineOperationRevision)
        {
            // Year and month are kept as the caller's text, so "5" and "05" are stored as
            // different values; nothing here trims, pads or checks them.
            this.MachineOperationYear = machineOperationYear;
            this.MachineOperationMonth = machineOperationMonth;
            // The revision is a short and is stored as passed, with no sign check.
            this.MachineOperationRevision = machineOperationRevision;
        }

        /// <summary>
        /// 機械運転年
        /// </summary>
        public string MachineOperationYear { get; set; }

        /// <summary>
        /// 機械運転月
        /// </summary>
        public string MachineOperationMonth { get; set; }

        /// <summary>
        /// 機械運転改訂数
        /// </summary>
        public short MachineOperationRevision { get; set; }
    }
}
