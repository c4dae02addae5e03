/*
 * Holds a branch number as text, fixed at construction.
 */
namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// 添付-枝番情報エンティティクラス
    /// </summary>
    public class BranchNumberEntity
    {
        /// <summary>
        /// 添付-枝番情報エンティティクラスのインスタンス化
        /// </summary>
        /// <param name="branchNumber">枝番</param>
        public BranchNumberEntity(string branchNumber)
        {
            // Kept as a string and not converted, so leading zeros or letters survive.
            BranchNumber = branchNumber;
        }

        /// <summary>
        /// 枝番
        /// </summary>
        public string BranchNumber { get; private set; }
    }
}
