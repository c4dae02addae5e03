/*
 * Writes a cost estimate to an XML file: a header, a block of basic project details, and a body
 * that mirrors the estimate's tree of work items. Save builds the whole tree in memory first and
 * then writes it in one call. The body is built by a recursive walk that starts at the children of
 * the root stack node. Each node becomes a nested 工種分類 element, and the node's stack type decides
 * which fields are written. Leaf nodes also get a numeric 費目 code derived from their price type
 * and name. Every element is placed in one shared namespace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Privizo.Core.Util;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Managers;
using Privizo.Types;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Files {
   public static class JohdekiBestFile {
      /// <summary>
      /// Only the file write sits inside the try block. An exception raised while building the tree
      /// reaches the caller, while a failure during xml.Save makes the method return false.
      /// </summary>
      public static bool Save(StackManager stackManager, string filePath) {
         var xml = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                             ConstructionToJohdekiBest(stackManager));
         try {
            // All elements share one namespace, so with OmitDuplicateNamespaces the declaration is
            // written once on the root rather than repeated on descendants.
            xml.Save(filePath, SaveOptions.OmitDuplicateNamespaces);
            return true;
         } catch (Exception e) {
            return false;
         }
      }

      private static XElement ConstructionToJohdekiBest(StackManager stackManager) {
         XNamespace xNamespace = "JYODEKI";
         // Children are written in this order: the header fields, then the basic details block,
         // then the body holding the item tree.
         return new XElement(xNamespace + "root",
            new XElement(xNamespace + "データバージョン", "1.0"),
            new XElement(xNamespace + "データ出力日時", DateTime.Now.ToString("yyyy/MM/dd/ HH:mm:ss")),
            new XElement(xNamespace + "ソフトウエア名", "Privizo"),
            new XElement(xNamespace + "ソフトウエアバージョン", "1.0"),
            new XElement(xNamespace + "ソフトウエアメーカ名", "Example Software Ltd."),
            ConstructionToXElement(stackManager.Construction, ref xNamespace),
            ConstructionStackTreeToXElement(stackManager, ref xNamespace));
      }

      /// <summary>
      /// 基本情報
      /// </summary>
      private static XElement ConstructionToXElement(Core.Entities.Construction.ConstructionEntity construction, ref XNamespace xNamespace) {
         // The contract amount comes from Expense.GetConstructionPrice(), and the contractor name
         // is read from application settings and cast to string. The orderer value joins
         // Hattyumoto1 and Hattyumoto2 with no separator, so "A" and "B" become "AB".
         return new XElement(xNamespace + "基本情報",
            new XElement(xNamespace + "工事名称", construction.ConstructionName.Value),
            new XElement(xNamespace + "発注年度", construction.PublicationYear.Value),
            new XElement(xNamespace + "工事番号", construction.ConstructionCode.Value),
            new XElement(xNamespace + "工事箇所", construction.ConstructionPlace.Value),
            new XElement(xNamespace + "河川路線名", construction.ConstructionPlaceDetail.Value),
            new XElement(xNamespace + "工事開始日", construction.ConstructionPeriodStart.Value.ToString("yyyy/MM/dd")),
            new XElement(xNamespace + "工事終了日", construction.ConstructionPeriodEnd.Value.ToString("yyyy/MM/dd")),
            new XElement(xNamespace + "請負金額", construction.Expense.GetConstructionPrice().ToString()),
            new XElement(xNamespace + "請負者名", (string)App.SettingsData["ReportSetting_UserCompanyName"]),
            new XElement(xNamespace + "発注者", construction.Hattyumoto1.Value + construction.Hattyumoto2.Value));
      }

      private static XElement ConstructionStackTreeToXElement(StackManager stackManager, ref XNamespace xNamespace) {
         var body = new XElement(xNamespace + "body");
         // The walk starts from the root node's children; the root node itself is never written.
         // OfType drops any child that is not a StackEntity.
         var childrenStack = stackManager.Construction.StackNodes.GetChildStacks(stackManager.Construction.StackNodes.RootStackId).OfType<StackEntity>();

         StackTreeToXElement(body, childrenStack, ref xNamespace, ref stackManager);
         return body;
      }

      /// <summary>
      /// Recurses depth-first. Each child's element is filled in completely, including its own
      /// subtree for branch types, before it is appended to parentXElement. The output order
      /// therefore follows the order that GetChildStacks returns.
      /// </summary>
      private static void StackTreeToXElement(XElement parentXElement, IEnumerable<StackEntity> childrenStack, ref XNamespace xNamespace, ref StackManager stackManager) {
         foreach (var child in childrenStack) {
            // The element is created before the type switch. A stack type with no matching case,
            // or a package detail that fails its cast, still yields an empty 工種分類 element.
            var xElement = new XElement(xNamespace + "工種分類");
            switch (child.StackType.Value) {
               case StackType.Classification:
               case StackType.Yardstick: // 基準
               case StackType.SpecialYardstick: // 特殊 基準
               case StackType.OriginalYardstick: // 独自
               case StackType.MachineOperation: //施工歩掛
               case StackType.SpecialMachineOperation: // 特殊 施工歩掛
               case StackType.OriginalMachineOperation: // 独自
               case StackType.ConstructionPackage: // 施工パッケージ
               case StackType.SpecialConstructionPackage: // 特殊 施工パッケージ
               case StackType.OriginalConstructionPackage: // 独自
                  // These are the only cases that recurse, so the children of leaf types below are
                  // never visited.
                  var branchEntity = child as BranchStackEntity ?? throw new Exception();
                  // 数量 and 金額 are not the entity's stored values. The raw Quantity and Price are
                  // passed to BasicUnitPriceAggregateUtility, and its results are written.
                  xElement.Add(new XElement(xNamespace + "名称", branchEntity.Name.Value),
                    new XElement(xNamespace + "規格寸法", branchEntity.StandardName.Value),
                    new XElement(xNamespace + "単位", branchEntity.Unit.Value),
                    new XElement(xNamespace + "数量", BasicUnitPriceAggregateUtility.CalculateActualQuantity(stackManager, stackManager.Construction.StackNodes, branchEntity, branchEntity.Quantity.ToDecimal())),
                    new XElement(xNamespace + "単価", branchEntity.UnitPrice.Value),
                    new XElement(xNamespace + "金額", BasicUnitPriceAggregateUtility.CalculateActualPrice(stackManager, stackManager.Construction.StackNodes, branchEntity, branchEntity.Price.ToDecimal())),
                    new XElement(xNamespace + "備考", branchEntity.Summary.Value),
                    new XElement(xNamespace + "直間区分", ((branchEntity.StackArea1.StackAreaType.Value == StackAreaType.DirectConstructionCost) ? 0 : 1))
                 );

                  var childrenStack1 = stackManager.Construction.StackNodes.GetChildStacks(child.StackId).OfType<StackEntity>();
                  StackTreeToXElement(xElement, childrenStack1, ref xNamespace, ref stackManager);
                  break;
               case StackType.BasicUnitPrice: // 基準 基本単価
               case StackType.SpecialBasicUnitPrice: // 特殊基本単価
               case StackType.OriginalBasicUnitPrice: // 独自基本単価
               case StackType.RegistrationBasicUnitPrice: // 登録済み
                  var basicUnitPriceEntity = child as IBasicUnitPriceCore ?? throw new Exception();

                  int expenseItem;
                  // Base mapping: labour 1, material 2, rented machines and rented materials both
                  // 3, machine loss 4, and any other type 6.
                  switch (basicUnitPriceEntity.BasicUnitPriceType) {
                     case BasicUnitPriceType.LaborCost: expenseItem = 1; break;
                     case BasicUnitPriceType.Material: expenseItem = 2; break;
                     case BasicUnitPriceType.MachineLoss: expenseItem = 4; break;
                     case BasicUnitPriceType.RentMachine: expenseItem = 3; break;
                     case BasicUnitPriceType.RentMaterial: expenseItem = 3; break;
                     default: expenseItem = 6; break;
                  }

                  // A market unit price, or a name matching any of the listed fuel and energy
                  // words, overrides the type-based code with 2.
                  if (basicUnitPriceEntity.IsMarketUnitPrice.Value || Regex.IsMatch(basicUnitPriceEntity.Name.Value, "軽油|ガソリン|重油|電力量|灯油|プロパン")) {
                     expenseItem = 2;
                  }

                  // This test runs last, so a 諸雑費 name always ends at 5. For example, a
                  // market-priced item named "諸雑費" is first set to 2 and then to 5.
                  if (Regex.IsMatch(basicUnitPriceEntity.Name.Value, "諸雑費")) {
                     expenseItem = 5;
                  }

                  // Unlike branch nodes, this case writes no 規格寸法-independent extras such as 備考 or
                  // 直間区分; it adds 費目 instead.
                  xElement.Add(new XElement(xNamespace + "名称", basicUnitPriceEntity.Name.Value),
                               new XElement(xNamespace + "規格寸法", basicUnitPriceEntity.StandardName.Value),
                               new XElement(xNamespace + "単位", basicUnitPriceEntity.Unit.Value),
                               new XElement(xNamespace + "数量", BasicUnitPriceAggregateUtility.CalculateActualQuantity(stackManager, stackManager.Construction.StackNodes, basicUnitPriceEntity, basicUnitPriceEntity.Quantity.ToDecimal())),
                               new XElement(xNamespace + "単価", basicUnitPriceEntity.UnitPrice.Value),
                               new XElement(xNamespace + "金額", BasicUnitPriceAggregateUtility.CalculateActualPrice(stackManager, stackManager.Construction.StackNodes, basicUnitPriceEntity, basicUnitPriceEntity.Price.ToDecimal())),
                               new XElement(xNamespace + "費目", expenseItem.ToString())
                  );
                  break;

               case StackType.ConstructionPackageDetails:
               case StackType.SpecialConstructionPackageDetails: {
                     // A node of either detail type that does not implement this interface is
                     // skipped, leaving its element empty.
                     var constructionPackageDetail = child as IConstructionPackageDetailEstimateAreaUnitPriceStack;

                     if (constructionPackageDetail is null) {
                        break;
                     }

                     // Fields are written from a child of the detail node, not from the detail
                     // node itself. First() throws when the detail node has no children.
                     var item = stackManager.Construction.StackNodes.GetChildStacks(constructionPackageDetail.StackId).First();
                     // When the first child is a branch, one of its own children is chosen. An
                     // exact name match is used if there is exactly one; otherwise a name that
                     // contains, or is contained in, the branch name, again only if unique;
                     // otherwise the first child. Example: branch "Concrete" with children
                     // "Concrete pump" and "Rebar" has no exact match and one containment match,
                     // so "Concrete pump" is used.
                     if (item is BranchStackEntity branchStackEntity) {
                        var stacks = stackManager.Construction.StackNodes.GetChildStacks(item.StackId).OfType<StackEntity>();
                        var stacks1 = stacks.Where(x => x.Name.Value == branchStackEntity.Name.Value);
                        if (stacks1.Count() == 1) item = stacks1.First();
                        else {
                           var stacks2 = stacks.Where(x => x.Name.Value.Contains(branchStackEntity.Name.Value) || branchStackEntity.Name.Value.Contains(x.Name.Value));
                           if (stacks2.Count() == 1) item = stacks2.First();
                           else item = stacks.First();
                        }
                     }
                     // The chosen node must be a basic unit price. Any other kind throws, and
                     // because this happens outside Save's try block, the exception reaches the
                     // caller.
                     var parent = item as IBasicUnitPriceCore ?? throw new Exception();
                     var lockStackAreaType = (parent as StackEntity).StackArea1.StackAreaType.Value;
                     int packageExpenseItem;
                     // Same mapping as the basic unit price case, except that unlisted types get 0
                     // here.
                     switch (parent.BasicUnitPriceType) {
                        case BasicUnitPriceType.LaborCost: packageExpenseItem = 1; break;
                        case BasicUnitPriceType.Material: packageExpenseItem = 2; break;
                        case BasicUnitPriceType.MachineLoss: packageExpenseItem = 4; break;
                        case BasicUnitPriceType.RentMachine: packageExpenseItem = 3; break;
                        case BasicUnitPriceType.RentMaterial: packageExpenseItem = 3; break;
                        default: packageExpenseItem = 0; break;
                     }

                     // The same overrides as above apply in the same order, so 諸雑費 again wins over
                     // the fuel and market-price rule.
                     if (parent.IsMarketUnitPrice.Value || Regex.IsMatch(parent.Name.Value, "軽油|ガソリン|重油|電力量|灯油|プロパン")) {
                        packageExpenseItem = 2;
                     }

                     if (Regex.IsMatch(parent.Name.Value, "諸雑費")) {
                        packageExpenseItem = 5;
                     }

                     // 数量 and 金額 are computed for the chosen child. The quantity of the detail
                     // node is not used.
                     xElement.Add(new XElement(xNamespace + "名称", parent.Name.Value),
                    new XElement(xNamespace + "規格寸法", parent.StandardName.Value),
                    new XElement(xNamespace + "単位", parent.Unit.Value),
                    new XElement(xNamespace + "数量", BasicUnitPriceAggregateUtility.CalculateActualQuantity(stackManager, stackManager.Construction.StackNodes, parent, parent.Quantity.ToDecimal())),
                    new XElement(xNamespace + "単価", parent.UnitPrice.Value),
                    new XElement(xNamespace + "金額", BasicUnitPriceAggregateUtility.CalculateActualPrice(stackManager, stackManager.Construction.StackNodes, parent, parent.Price.ToDecimal())),
                    new XElement(xNamespace + "費目", packageExpenseItem.ToString()));

                     break;
                  }
               case StackType.SundryExpense:
               case StackType.RateDetail:
                  // Sundry expense and rate detail rows always get 費目 5, whatever their name.
                  var sundryExpense = child as ISystemUnitPriceCalculateStack ?? throw new Exception();
                  xElement.Add(new XElement(xNamespace + "名称", sundryExpense.Name.Value),
                    new XElement(xNamespace + "規格寸法", sundryExpense.StandardName.Value),
                    new XElement(xNamespace + "単位", sundryExpense.Unit.Value),
                    new XElement(xNamespace + "数量", BasicUnitPriceAggregateUtility.CalculateActualQuantity(stackManager, stackManager.Construction.StackNodes, sundryExpense, sundryExpense.Quantity.ToDecimal())),
                    new XElement(xNamespace + "単価", sundryExpense.UnitPrice.Value),
                    new XElement(xNamespace + "金額", BasicUnitPriceAggregateUtility.CalculateActualPrice(stackManager, stackManager.Construction.StackNodes, sundryExpense, sundryExpense.Price.ToDecimal())),
                    new XElement(xNamespace + "費目", "5")
                 );
                  break;
               case StackType.Unknown:
                  var unknownStackEntity = child as Privizo.Core.Entities.Stack.UnknownStackEntity ?? throw new Exception();

                  // Unknown nodes have no price type or market flag to test, so they start at 6
                  // and only the two name tests can change the code.
                  int unknownExpenseItem = 6;

                  // A matching fuel or energy name gives 2, and a 諸雑費 name then overrides that
                  // with 5.
                  if (Regex.IsMatch(unknownStackEntity.Name.Value, "軽油|ガソリン|重油|電力量|灯油|プロパン")) {
                     unknownExpenseItem = 2;
                  }

                  if (Regex.IsMatch(unknownStackEntity.Name.Value, "諸雑費")) {
                     unknownExpenseItem = 5;
                  }

                  xElement.Add(new XElement(xNamespace + "名称", unknownStackEntity.Name.Value),
                               new XElement(xNamespace + "規格寸法", unknownStackEntity.StandardName.Value),
                               new XElement(xNamespace + "単位", unknownStackEntity.Unit.Value),
                               new XElement(xNamespace + "数量", BasicUnitPriceAggregateUtility.CalculateActualQuantity(stackManager, stackManager.Construction.StackNodes, unknownStackEntity, unknownStackEntity.Quantity.ToDecimal())),
                               new XElement(xNamespace + "単価", unknownStackEntity.UnitPrice.Value),
                               new XElement(xNamespace + "金額", BasicUnitPriceAggregateUtility.CalculateActualPrice(stackManager, stackManager.Construction.StackNodes, unknownStackEntity, unknownStackEntity.Price.ToDecimal())),
                               new XElement(xNamespace + "費目", unknownExpenseItem.ToString())
                  );

                  break;
            }
            // Appended for every child, whichever case ran, so the XML keeps one element per child
            // stack, including empty ones.
            parentXElement.Add(xElement);
         }
      }
   }
}
