/*
 * Exports the open estimate's work-breakdown tree as an XML document and then encrypts the written
 * file. Save builds a root 工種データ element carrying the estimate name and total price.
 * StackNodeToDekispart starts from the children of the root stack, and StackNodesToDekispart
 * recurses: branch items become nested 工種データ elements, while unit-price, package-detail, sundry,
 * rate and unknown items become 山積みデータ leaves with a type code and a calculated quantity. Node
 * types not handled by its switch are left out together with their subtrees. CryptFile then reads
 * the saved file, encrypts it in memory with an RC4 key derived from an MD5 hash of a password,
 * and overwrites it.
 */
using Privizo.Core.Entities.Stack;
using Privizo.Core.Managers;
using Privizo.Core.Util;
using Privizo.Types;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Privizo.Files
{
    public static class DekispartFile
    {
        /// <summary>
        /// Only the file write and the encryption are inside the try, where exceptions become
        /// false; the XML tree is built before it.
        /// </summary>
        public static bool Save(StackManager stackManager, string filePath)
        {
            // XDocument.Save to a path writes in the encoding named by the declaration, so the
            // file bytes are Shift_JIS.
            var sourceConstructionXElement = new XDocument(new XDeclaration("1.0", "Shift_JIS", string.Empty), ConstructionToDekispart(stackManager));
            try
            {
                sourceConstructionXElement.Save(filePath);
                // The plain XML must be on disk first because CryptFile reads its input from the
                // file; input and output are the same path, so the encrypted bytes replace the
                // plain file.
                if (!CryptFile(filePath, filePath, "EXPORT_FILE_PASSWORD_PLACEHOLDER", false))
                {
                    File.Delete(filePath);
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The root element has type 0, the estimate name and the total construction price as text,
        /// and every tree item is added beneath it.
        /// </summary>
        private static XElement ConstructionToDekispart(StackManager stackManager)
        {
            // Type="0" = 工種
            var constructionXElement = new XElement("工種データ",
                                                    new XAttribute("Type", 0),
                                                    new XAttribute("Name", stackManager.Construction.ConstructionName.Value),
                                                    new XElement("金額", stackManager.Construction.Expense.GetConstructionPrice().ToString()));
            StackNodeToDekispart(constructionXElement, stackManager);
            return constructionXElement;
        }

        /// <summary>
        /// 任意のファイルの暗号化・復号化処理
        /// </summary>
        /// <param name="filename">入力元ファイル名</param>
        /// <param name="outFileName">出力先ファイル(暗号化以外の場合は filename と同じでいい)</param>
        /// <param name="password">暗号化用パスワード</param>
        /// <param name="bDecrypt">true の場合 復号化 / false の場合 暗号化</param>
        internal static bool CryptFile(string filename, string outFileName, string password, bool bDecrypt)
        {
            // The whole input is read before any key is made, which lets filename and outFileName
            // be the same path; a read failure throws instead of returning false.
            byte[] data = File.ReadAllBytes(filename);
            //処理を実現させるために必要な変数
            IntPtr hCryptProv = IntPtr.Zero;
            // Handles start as IntPtr.Zero so the finally block can tell which ones were actually
            // created.
            IntPtr hKey = IntPtr.Zero;
            IntPtr hHash = IntPtr.Zero;

            try
            {
                // If the first acquisition of the named provider fails, it is retried once with
                // flags 8u, and a second failure returns false before any other handle exists.
                if (!advAPI32.CryptAcquireContext(ref hCryptProv, null, "Microsoft Enhanced Cryptographic Provider v1.0", 1, 0))
                {
                    if (!advAPI32.CryptAcquireContext(ref hCryptProv, null, "Microsoft Enhanced Cryptographic Provider v1.0", 1, 8u))
                    {
                        return false;
                    }
                }
                // No key is stored: the password's Shift_JIS bytes are hashed with MD5 and
                // CryptDeriveKey turns the hash into an RC4 key. The same password therefore
                // always gives the same key, and encrypting and decrypting with it undo each
                // other.
                if (!advAPI32.CryptCreateHash(hCryptProv, advAPI32.ALG_ID.CALG_MD5, IntPtr.Zero, 0, out hHash))
                {
                    return false;
                }
                byte[] bytePass = Encoding.GetEncoding("Shift_JIS").GetBytes(password);
                if (!advAPI32.CryptHashData(hHash, bytePass, bytePass.Length, 0))
                {
                    return false;
                }
                if (!advAPI32.CryptDeriveKey(hCryptProv, advAPI32.ALG_ID.CALG_RC4, hHash, 0, ref hKey))
                {
                    return false;
                }

                // cnt passes the number of bytes to process in and the number produced out. RC4 is
                // a stream cipher, so the output is as long as the input, which is why a buffer of
                // data.Length is enough and data is written whole afterward.
                int cnt = 0;
                cnt = data.Length;
                // With the final flag set to true, the whole file is processed as one block, in
                // place inside data.
                if (bDecrypt) //復号化の場合
                {
                    if (!advAPI32.CryptDecrypt(hKey, IntPtr.Zero, true, 0, data, ref cnt))
                    {
                        return false;
                    }
                }
                else//暗号化の場合
                {
                    if (!advAPI32.CryptEncrypt(hKey, IntPtr.Zero, true, 0, data, ref cnt, data.Length))
                    {
                        return false;
                    }
                }

                // Reached only when every call succeeded; any earlier false return leaves
                // outFileName unwritten.
                File.WriteAllBytes(outFileName, data);
            }
            finally
            {
                // Handles are released in reverse order of creation and only if created, so early
                // returns free exactly what was acquired.
                if (hHash != IntPtr.Zero)
                {
                    advAPI32.CryptDestroyHash(hHash);
                }
                if (hKey != IntPtr.Zero)
                {
                    advAPI32.CryptDestroyKey(hKey);
                }
                if (hCryptProv != IntPtr.Zero)
                {
                    advAPI32.CryptReleaseContext(hCryptProv, 0);
                }
            }

            return true;
        }

        /// <summary>
        /// The root stack itself is represented by the element ConstructionToDekispart made, so
        /// only its children are walked.
        /// </summary>
        internal static void StackNodeToDekispart(XElement constructionXElement, StackManager stackManager)
        {
            var rootStackNode = stackManager.Construction.StackNodes.GetChildStackNodes(stackManager.Construction.StackNodes.RootStackId).OfType<StackNodeEntity>();
            StackNodesToDekispart(constructionXElement, rootStackNode, stackManager);
        }

        /// <summary>
        /// Elements are appended to parentXElement in the order GetChildStackNodes yields them, so
        /// document order follows the tree.
        /// </summary>
        internal static void StackNodesToDekispart(XElement parentXElement, IEnumerable<StackNodeEntity> childrenStackNodes, StackManager stackManager)
        {
            foreach (var stackNode in childrenStackNodes)
            {
                // A type with no case falls through the switch, so that node and everything
                // beneath it are left out of the export.
                switch (stackNode.Stack.StackType.Value)
                {
                    case Types.StackType.Classification:
                    case Types.StackType.Yardstick:
                    case Types.StackType.SpecialYardstick:
                    case Types.StackType.OriginalYardstick:
                    case Types.StackType.MachineOperation:
                    case Types.StackType.SpecialMachineOperation:
                    case Types.StackType.OriginalMachineOperation:
                    case Types.StackType.ConstructionPackage:
                    case Types.StackType.SpecialConstructionPackage:
                    case Types.StackType.OriginalConstructionPackage:
                        // The type is 0 for a Classification node or for any listed branch node
                        // whose parent is a Classification, and 1 otherwise; for example, a
                        // Yardstick directly under a Classification gets 0, and a Yardstick under
                        // a ConstructionPackage gets 1.
                        var kindOfKakuran = stackNode.Stack.StackType.Value == Types.StackType.Classification ||
                                            (stackNode.Stack.StackType.Value != Types.StackType.Classification && stackManager.Construction.StackNodes.GetStack(stackNode.ParentStackId).StackType.Value == Types.StackType.Classification) ? 0 : 1;
                        // A branch-type node whose stack is not a BranchStackEntity throws, which
                        // ends the whole export instead of skipping the node.
                        var targetStack = stackNode.Stack as Core.Entities.Stack.BranchStackEntity ?? throw new System.Exception();
                        // XElement ignores null content, so 規格 and 摘要 appear only when their
                        // values are non-empty. 数量 and 金額 come from BasicUnitPriceAggregateUtility
                        // applied to the stored quantity and price, while 単価 is written as stored.
                        var workTypeXElement = new XElement("工種データ",
                                                            new XAttribute("Type", kindOfKakuran),
                                                            new XAttribute("Name", targetStack.Name.Value),
                                                            string.IsNullOrEmpty(targetStack.StandardName.Value) ? null : new XElement("規格", targetStack.StandardName.Value),
                                                            new XElement("単位", targetStack.Unit.Value),
                                                            new XElement("数量", BasicUnitPriceAggregateUtility.CalculateActualQuantity(stackManager, stackManager.Construction.StackNodes, targetStack, targetStack.Quantity.ToDecimal())),
                                                            new XElement("単価", targetStack.UnitPrice.Value),
                                                            new XElement("金額", BasicUnitPriceAggregateUtility.CalculateActualPrice(stackManager, stackManager.Construction.StackNodes, targetStack, targetStack.Price.ToDecimal())),
                                                            string.IsNullOrEmpty(targetStack.Summary.Value) ? null : new XElement("摘要", targetStack.Summary.Value));
                        parentXElement.Add(workTypeXElement);
                        var childrenStackNode = stackManager.Construction.StackNodes.GetChildStackNodes(stackNode.Stack.StackId).OfType<StackNodeEntity>();
                        // The recursion places the children's elements inside this element.
                        StackNodesToDekispart(workTypeXElement, childrenStackNode, stackManager);
                        break;
                    case Types.StackType.BasicUnitPrice:
                    case Types.StackType.SpecialBasicUnitPrice:
                    case Types.StackType.OriginalBasicUnitPrice:
                    case Types.StackType.RegistrationBasicUnitPrice:
                        var basic = stackNode.Stack as Core.Interfaces.Stack.IBasicUnitPriceCore ?? throw new System.Exception();
                        // Type codes: LaborCost gives 0, MachineLoss and RentMachine give 1,
                        // Material and RentMaterial give 2, and anything else gives 9. The same
                        // mapping is repeated for package details below, so both must change
                        // together.
                        var sanzumiKubun = basic.BasicUnitPriceType switch
                        {
                            BasicUnitPriceType.LaborCost => 0,
                            BasicUnitPriceType.Material => 2,
                            BasicUnitPriceType.MachineLoss => 1,
                            BasicUnitPriceType.RentMachine => 1,
                            BasicUnitPriceType.RentMaterial => 2,
                            _ => 9,
                        }; ;
                        var sanzumiXElement = new XElement("山積みデータ",
                                                           new XAttribute("Type", sanzumiKubun),
                                                           new XAttribute("Name", basic.Name.Value),
                                                           string.IsNullOrEmpty(basic.StandardName.Value) ? null : new XElement("規格", basic.StandardName.Value),
                                                           new XElement("単位", basic.Unit.Value),
                                                           new XElement("数量", BasicUnitPriceAggregateUtility.CalculateActualQuantity(stackManager, stackManager.Construction.StackNodes, basic, basic.Quantity.ToDecimal())));
                        // Unit-price leaves carry quantity but no price, and their children are
                        // not visited.
                        parentXElement.Add(sanzumiXElement);
                        break;
                    case Types.StackType.ConstructionPackageDetails:
                    case Types.StackType.SpecialConstructionPackageDetails:
                        // Stacks of these types that do not implement the interface produce no
                        // element, and their children are never visited.
                        if (stackNode.Stack is Core.Interfaces.Stack.IConstructionPackageDetailEstimateAreaUnitPriceStack constructionPackageDetailEstimateAreaUnitPriceStack)
                        {
                            // 子を見てしまうと「作業区分」まで見てしまうので、今後のために直下を見る
                            var btemp = stackManager.Construction.StackNodes.GetChildStacks(constructionPackageDetailEstimateAreaUnitPriceStack.StackId).First();
                            // When that child is a branch, one of its StackEntity children is
                            // chosen: the only exact name match, else the only one whose name
                            // contains or is contained in the branch's name, else the first. With
                            // a branch "Pave", children "Pave" and "Base" pick "Pave"; "Pave A"
                            // and "Base" pick "Pave A"; "Pave A" and "Pave B" pick the first.
                            if (btemp is Core.Entities.Stack.BranchStackEntity branchStackEntityTemp)
                            {
                                var bbtemps = stackManager.Construction.StackNodes.GetChildStacks(btemp.StackId).OfType<Core.Entities.Stack.StackEntity>();
                                var bbtempSames = bbtemps.Where(x => x.Name.Value == branchStackEntityTemp.Name.Value);
                                if (bbtempSames.Count() == 1)
                                {
                                    btemp = bbtempSames.First();
                                }
                                else
                                {
                                    var bbtempLikes = bbtemps.Where(x => x.Name.Value.Contains(branchStackEntityTemp.Name.Value) || branchStackEntityTemp.Name.Value.Contains(x.Name.Value));
                                    if (bbtempLikes.Count() == 1)
                                    {
                                        btemp = bbtempLikes.First();
                                    }
                                    else
                                    {
                                        // First throws when the branch has no StackEntity
                                        // children.
                                        btemp = bbtemps.First();
                                    }
                                }
                            }
                            // The chosen stack must be a unit-price item; otherwise the export
                            // throws.
                            var detailBasic = btemp as Core.Interfaces.Stack.IBasicUnitPriceCore ?? throw new System.Exception();
                            var detailSanzumiKubun = detailBasic.BasicUnitPriceType switch
                            {
                                BasicUnitPriceType.LaborCost => 0,
                                BasicUnitPriceType.Material => 2,
                                BasicUnitPriceType.MachineLoss => 1,
                                BasicUnitPriceType.RentMachine => 1,
                                BasicUnitPriceType.RentMaterial => 2,
                                _ => 9,
                            }; ;
                            var detailSanzumiXElement = new XElement("山積みデータ",
                                                               new XAttribute("Type", detailSanzumiKubun),
                                                               new XAttribute("Name", detailBasic.Name.Value),
                                                               string.IsNullOrEmpty(detailBasic.StandardName.Value) ? null : new XElement("規格", detailBasic.StandardName.Value),
                                                               new XElement("単位", detailBasic.Unit.Value),
                                                               new XElement("数量", BasicUnitPriceAggregateUtility.CalculateActualQuantity(stackManager, stackManager.Construction.StackNodes, detailBasic, detailBasic.Quantity.ToDecimal())));
                            parentXElement.Add(detailSanzumiXElement);
                        }
                        break;
                    case Types.StackType.SundryExpense:
                    case Types.StackType.RateDetail:
                        // A stack of these types that is not an ISystemUnitPriceCalculateStack
                        // throws; the type code is fixed at 9 whatever the item is.
                        var calculateStack = stackNode.Stack as Core.Interfaces.Stack.ISystemUnitPriceCalculateStack ?? throw new System.Exception();
                        // 雑費と率をその他経費のままにしておくと、DekiSPARTでオブジェクトタイプ：その他経費になってしまい、数量の再計算が出来ない。
                        var sundryXElement = new XElement("山積みデータ",
                                                           new XAttribute("Type", 9),
                                                           new XAttribute("Name", calculateStack.Name.Value),
                                                           string.IsNullOrEmpty(calculateStack.StandardName.Value) ? null : new XElement("規格", calculateStack.StandardName.Value),
                                                           new XElement("単位", calculateStack.Unit.Value),
                                                           new XElement("数量", BasicUnitPriceAggregateUtility.CalculateActualQuantity(stackManager, stackManager.Construction.StackNodes, calculateStack, calculateStack.Quantity.ToDecimal())));
                        parentXElement.Add(sundryXElement);
                        break;
                    case Types.StackType.Unknown:
                        // Unknown nodes are written as type 9 leaves in the same way, and their
                        // children are not visited.
                        var unknownStack = stackNode.Stack as Core.Entities.Stack.UnknownStackEntity ?? throw new System.Exception();
                        var unknownXElement = new XElement("山積みデータ",
                                                           new XAttribute("Type", 9),
                                                           new XAttribute("Name", unknownStack.Name.Value),
                                                           string.IsNullOrEmpty(unknownStack.StandardName.Value) ? null : new XElement("規格", unknownStack.StandardName.Value),
                                                           new XElement("単位", unknownStack.Unit.Value),
                                                           new XElement("数量", BasicUnitPriceAggregateUtility.CalculateActualQuantity(stackManager, stackManager.Construction.StackNodes, unknownStack, unknownStack.Quantity.ToDecimal())));
                        parentXElement.Add(unknownXElement);
                        break;
                }
            }
        }
    }
}
