/*
 * Brings hierarchy rows from three sources (a basic unit price database row, price table hierarchy
 * information and basic unit price hierarchy information) into one shape. That shape holds node,
 * parent node, a category flag, an element type, category code and name, code and display order.
 * The location helpers link rows by comparing ParentNode with Node. Each constructor throws on a
 * null source and maps its source's element type, throwing NotSupportedException for any value it
 * does not handle.
 */
using Privizo.Core.StackData;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;

namespace Privizo.Model.Location.Entities
{
    public class HierarchyItemEntity
    {
        /// <summary>
        /// ロケーション項目種別
        /// </summary>
        public enum HierarcyElementType
        {
            /// <summary>
            /// Used for category rows, which always have IsCategory set and carry no item kind.
            /// </summary>
            None,
            BasicUnitPrice, 
            /// <summary>
            /// Yardstick, MachineOperation and ConstructionPackage each also cover the special and
            /// original variants of that price table kind, so the variant is not kept here.
            /// </summary>
            Yardstick, 
            MachineOperation, 
            ConstructionPackage, 
        }


        /// <summary>
        /// ノード番号
        /// </summary>
        public Int64 Node { get; private set; }


        /// <summary>
        /// 親ノード番号
        /// </summary>
        public Int64 ParentNode { get; private set; }


        /// <summary>
        /// カテゴリ
        /// </summary>
        public Boolean IsCategory { get; private set; }


        /// <summary>
        /// ロケーション項目種別
        /// </summary>
        public HierarcyElementType ElementType { get; private set; }


        /// <summary>
        /// 区分コード
        /// </summary>
        public string CategoryCode { get; private set; }


        /// <summary>
        /// 区分名称
        /// </summary>
        public string CategoryName { get; private set; }


        /// <summary>
        /// コード（基本単価コード・価格表コード）
        /// </summary>
        public string Code { get; private set; }


        /// <summary>
        /// 表示順
        /// </summary>
        public Int64 DisplayOrder { get; private set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HierarchyItemEntity(BasicUnitPriceHierarchyDBEntity hierarchy)
        {
            // The same null check guards every constructor, so a constructed item always has its
            // fields copied from a real row.
            if (hierarchy is null) throw new ArgumentNullException();

            this.Node = hierarchy.Node;
            this.ParentNode = hierarchy.ParentNode;
            this.CategoryCode = hierarchy.CategoryCode;
            this.CategoryName = hierarchy.CategoryName;
            this.Code = hierarchy.BasicUnitPriceCode;
            this.DisplayOrder = hierarchy.DisplayOrder;
            // The database row stores the element type as a number: 1 becomes a category and 2 a
            // basic unit price, and any other number throws.
            switch (hierarchy.ElementType)
            {
                case 1:
                    this.IsCategory = true;
                    this.ElementType = HierarcyElementType.None;
                    break;
                case 2:
                    this.IsCategory = false;
                    this.ElementType = HierarcyElementType.BasicUnitPrice;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Price table rows keep the price table code in Code and fold each kind's variants into
        /// one element type.
        /// </summary>
        public HierarchyItemEntity(PriceTableHierarchyInformationEntity hierarchy)
        {
            if (hierarchy is null) throw new ArgumentNullException();

            this.Node = hierarchy.Node;
            this.ParentNode = hierarchy.ParentNode;
            this.CategoryCode = hierarchy.CategoryCode;
            this.CategoryName = hierarchy.CategoryName;
            this.Code = hierarchy.PriceTableCode;
            this.DisplayOrder = hierarchy.DisplayOrder;
            // For example, a SpecialYardstick row becomes a non-category Yardstick item, while a
            // Category row becomes a category with element type None; kinds not listed here throw.
            switch (hierarchy.ElementType)
            {
                case PriceTableElementType.Category:
                    (this.IsCategory, this.ElementType) = (true, HierarcyElementType.None);
                    break;
                case PriceTableElementType.Yardstick:
                case PriceTableElementType.SpecialYardstick:
                case PriceTableElementType.OriginalYardstick:
                    (this.IsCategory, this.ElementType) = (false, HierarcyElementType.Yardstick);
                    break;
                case PriceTableElementType.MachineOperation:
                case PriceTableElementType.SpecialMachineOperation:
                case PriceTableElementType.OriginalMachineOperation:
                    (this.IsCategory, this.ElementType) = (false, HierarcyElementType.MachineOperation);
                    break;
                case PriceTableElementType.ConstructionPackage:
                case PriceTableElementType.SpecialConstructionPackage:
                case PriceTableElementType.OriginalConstructionPackage:
                    (this.IsCategory, this.ElementType) = (false, HierarcyElementType.ConstructionPackage);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Same mapping as the database row constructor, but the element type is read from the
        /// BasicUnitPriceElementType enum instead of a number.
        /// </summary>
        public HierarchyItemEntity(BasicUnitPriceHierarchyInformationEntity hierarchy)
        {
            if (hierarchy is null) throw new ArgumentNullException();

            this.Node = hierarchy.Node;
            this.ParentNode = hierarchy.ParentNode;
            this.CategoryCode = hierarchy.CategoryCode;
            this.CategoryName = hierarchy.CategoryName;
            this.Code = hierarchy.BasicUnitPriceCode;
            this.DisplayOrder = hierarchy.DisplayOrder;
            switch (hierarchy.ElementType)
            {
                case BasicUnitPriceElementType.Category:
                    (this.IsCategory, this.ElementType) = (true, HierarcyElementType.None);
                    break;
                case BasicUnitPriceElementType.BasicUnitPrice:
                    (this.IsCategory, this.ElementType) = (false, HierarcyElementType.BasicUnitPrice);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
