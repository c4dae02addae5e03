/*
 * Returns the machine loss headers, hierarchy nodes and detail rows as three flat lists, each null
 * until set.
 */
using System.Collections.Generic;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineLosses;

// MachineLossResult
// 機械損料検索結果
public class MachineLossResultEntity
{
	public IList<MachineLossEntity> MachineLosses { get; set; } = null!;
	public IList<MachineLossHierarchyEntity> MachineLossHierarchies { get; set; } = null!;
	public IList<MachineLossDetailEntity> MachineLossDetails { get; set; } = null!;
}
