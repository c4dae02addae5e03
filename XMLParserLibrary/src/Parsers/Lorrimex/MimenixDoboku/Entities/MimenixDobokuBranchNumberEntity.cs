/*
 * Wraps one branch-number string, set once through the constructor and kept as the text given.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：枝版用エンティティ
    /// </summary>
    class MimenixDobokuBranchNumberEntity
    {
        /// <summary>
        /// 枝番
        /// </summary>
        internal string BranchNumber { get; private set; }

        internal MimenixDobokuBranchNumberEntity(string branchNumber)
        {
            this.BranchNumber = branchNumber;
        }
    }
}
