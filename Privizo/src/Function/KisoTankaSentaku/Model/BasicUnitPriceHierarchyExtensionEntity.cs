/*
 * Turns one hierarchy database row into an immutable node of the catalogue tree and adds a child
 * flag that the caller supplies. Node and ParentNode link the entries into a tree, and ElementType
 * tells a category entry apart from a basic unit price entry.
 */
using Privizo.SQLite.DBEntities;
using System;

namespace Privizo.Function.KisoTankaSentaku.Model
{
	public class BasicUnitPriceHierarchyExtensionEntity
	{
		public long Node { get; }
		public long ParentNode { get; }
		public EnumElementType ElementType { get; }
		public string CategoryCode { get; }
		public string CategoryName { get; }
		public string BasicUnitPriceCode { get; }
		public long DisplayOrder { get; }
		public bool HasChild { get; }

		public BasicUnitPriceHierarchyExtensionEntity(BasicUnitPriceHierarchyDBEntity source, bool hasChild)
		{
			if (source is null)
			{
				throw new ArgumentNullException();
			}

			this.Node = source.Node;
			this.ParentNode = source.ParentNode;
			// The stored integer is cast without a range check, so it maps onto None, Category or
			// BasicUnitPrice only when it is 0, 1 or 2.
			this.ElementType = (EnumElementType)source.ElementType;
			this.CategoryCode = source.CategoryCode;
			this.CategoryName = source.CategoryName;
			this.BasicUnitPriceCode = source.BasicUnitPriceCode;
			this.DisplayOrder = source.DisplayOrder;
			// Whether a node has children can't be read from a single row, so the constructor
			// takes it as an argument.
			this.HasChild = hasChild;
		}


		/// <summary>
		/// 要素種別
		/// </summary>
		public enum EnumElementType : int
		{
			/// <summary>
			/// なし
			/// </summary>
			None = 0,

			/// <summary>
			/// 区分
			/// </summary>
			Category = 1,

			/// <summary>
			/// 基礎単価
			/// </summary>
			BasicUnitPrice = 2
		}
	}
}
