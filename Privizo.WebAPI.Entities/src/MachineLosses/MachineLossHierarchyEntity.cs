/*
 * Places one element, described by a category code and name or by a MachineLossCode, in a tree
 * where ParentNode holds the Node of the parent row. Nothing here checks that the parent exists or
 * that the links form no cycle.
 */
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineLosses;

/// <summary>
/// 機械損料階層
/// </summary>
public class MachineLossHierarchyEntity : CommonColumnEntity
{
	public string MachineLossYear { get; set; } = null!;
	public string MachineLossMonth { get; set; } = null!;
	public short MachineLossRevision { get; set; }
	public string MachineLossCategoryCode { get; set; } = null!;
	public long Node { get; set; }
	public long ParentNode { get; set; }
	public short ElementType { get; set; }
	public string CategoryCode { get; set; } = null!;
	public string CategoryName { get; set; } = null!;
	public string MachineLossCode { get; set; } = null!;
	public long DisplayOrder { get; set; }
}
