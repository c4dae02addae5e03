/*
 * Orders hierarchy rows for original basic unit prices. Rows whose category code is one of the
 * loaded construction's original aggregate categories come first and are sorted by category name.
 * Ties, and all other rows, fall back to display order.
 */
using Privizo.SQLite.DBEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.KisoTankaSentaku.Model
{
	/// <summary>
	/// 独自基礎単価の階層一覧アイテムエンティティ比較クラス
	/// </summary>
	public class OriginalBasicUnitPriceHierarchyComparer : IComparer<BasicUnitPriceHierarchyDBEntity>
	{
		/// <summary>
		/// 比較
		/// </summary>
		/// <param name="x">比較対象のオブジェクト</param>
		/// <param name="y">比較対象のオブジェクト</param>
		public int Compare(BasicUnitPriceHierarchyDBEntity x, BasicUnitPriceHierarchyDBEntity y)
		{
			// The code list is rebuilt from master data on every comparison, so each call to
			// Compare reads the master data again.
			var originalBasicUnitPriceCategories = Core.CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.OriginalBasicUnitPriceAggregates
				.Select(d => d.BasicUnitPriceAggregateCategoryCode)
				.ToArray();

			var xIsCategoryCode = originalBasicUnitPriceCategories.Contains(x.CategoryCode);
			var yIsCategoryCode = originalBasicUnitPriceCategories.Contains(y.CategoryCode);

			// Exactly one row belongs to an original category. For example, x inside and y outside
			// gives -1, so x sorts first.
			if (xIsCategoryCode != yIsCategoryCode)
			{
				if (!xIsCategoryCode)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
			else if (xIsCategoryCode && yIsCategoryCode && x.CategoryName != y.CategoryName)
			{
				// This string.Compare overload compares using the current culture.
				return (string.Compare(x.CategoryName, y.CategoryName));
			}
			else if (x.DisplayOrder != y.DisplayOrder)
			{
				// Since equal orders were handled above, this branch is reached only when x's
				// order is strictly greater, which gives 1.
				if (x.DisplayOrder >= y.DisplayOrder)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
			else
			{
				// Returning 0 leaves the relative order of these rows to the sort algorithm that
				// calls the comparer.
				return 0;
			}
		}
	}
}
