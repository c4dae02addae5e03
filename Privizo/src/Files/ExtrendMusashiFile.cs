/*
 * Builds a password-protected ZIP export of the estimate held by a StackManager. Save clears and
 * creates a scratch directory named after the target path without its extension, then writes five
 * Shift_JIS CSV files into it from the Create builders. It zips that directory to filePath and
 * deletes the directory. Only TomParam1 and TomParam2 read the estimate; the other builders write
 * fixed rows. TomParam2 walks the stack tree depth-first from the root, so each parent row is
 * followed by its descendants. Every free-text cell passes through ReplaceCommaFormating, and Save
 * reports the outcome as a bool instead of throwing.
 */
namespace Privizo.Files
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;

    using Ionic.Zip;
    using Ionic.Zlib;

    using Privizo.Core.Entities.Stack;
    using Privizo.Core.Interfaces.Stack;
    using Privizo.Core.Managers;

    /// <summary>
    /// Holds no state, so the builders can run in any order. Save must still write every CSV before
    /// zipping, because AddDirectory takes whatever the directory holds at that moment.
    /// </summary>
    public static class ExtrendMusashiFile
    {
        /// <summary>
        /// エクストレンドムサシファイルを保存します。
        /// </summary>
        /// <param name="stackManager">スタックマネージャー</param>
        /// <param name="filePath">保存先ファイルパス</param>
        /// <returns></returns>
        public static bool Save(StackManager stackManager, string filePath)
        {
            // Any exception from directory work, encoding lookup, a builder or the ZIP library
            // ends in the catch below, which returns false without passing on the cause.
            try
            {
                // テンポラリファイルパス作成
                string tmpPath = Path.ChangeExtension(filePath, string.Empty);

                // テンポラリファイルパスに同じディレクトリ名が存在する場合は削除
                if (Directory.Exists(tmpPath)) Directory.Delete(tmpPath, true);

                // テンポラリファイルディレクトリ作成
                Directory.CreateDirectory(tmpPath);

                // Header.csv 作成
                var headerText = CreateHeader(stackManager);
                // WriteAllLines ends every row with a line break, including the last. Because the
                // scratch directory was deleted and recreated just before, only files from this
                // run can end up in the archive.
                File.WriteAllLines(Path.Combine(tmpPath, "Header.csv"), headerText, Encoding.GetEncoding("Shift_JIS"));

                // TomParam1.csv 作成
                var tempParam1Text = CreateTomParam1(stackManager);
                // TomParam1 holds the project details as name,value pairs, with a header row in
                // the same layout as Header.csv.
                File.WriteAllLines(Path.Combine(tmpPath, "TomParam1.csv"), tempParam1Text, Encoding.GetEncoding("Shift_JIS"));

                // TomParam2.csv 作成
                var tempParam2Text = CreateTomParam2(stackManager);
                // TomParam2 is the hierarchical cost breakdown, one row per exported stack with
                // its depth in the first column.
                File.WriteAllLines(Path.Combine(tmpPath, "TomParam2.csv"), tempParam2Text, Encoding.GetEncoding("Shift_JIS"));

                // TomParam3.csv 作成
                var tempParam3Text = CreateTomParam3(stackManager);
                // TomParam3 and TomParam4 are written with their header rows only, so the package
                // always holds all five files even though these two tables stay empty.
                File.WriteAllLines(Path.Combine(tmpPath, "TomParam3.csv"), tempParam3Text, Encoding.GetEncoding("Shift_JIS"));

                // TomParam4.csv 作成
                var tempParam4Text = CreateTomParam4(stackManager);
                File.WriteAllLines(Path.Combine(tmpPath, "TomParam4.csv"), tempParam4Text, Encoding.GetEncoding("Shift_JIS"));

                // パスワードを付けて圧縮する
                using (var zip = new ZipFile(Encoding.GetEncoding("Shift_JIS")))
                {
                    // The ZipFile is constructed with Shift_JIS so entry names use the same
                    // encoding as the CSV contents. Password is set before any entry is added, so
                    // the entries added by AddDirectory are encrypted with it.
                    zip.Password = "<ZIP_PASSWORD>";
                    zip.CompressionLevel = CompressionLevel.BestCompression;
                    // No in-archive path is given, so the five CSV files are stored at the root of
                    // the archive rather than under the scratch directory's name.
                    zip.AddDirectory(tmpPath);
                    zip.Save(filePath);
                }

                // テンポラリファイルを削除
                Directory.Delete(tmpPath, true);

                // true is reached only after the archive is saved and the scratch directory is
                // removed.
                return true;
            }
            catch (Exception ex)
            {
                // エラー時
                return false;
            }
        }

        /// <summary>
        /// Header.csv を作成します。
        /// </summary>
        /// <param name="stackManager"></param>
        /// <returns></returns>
        private static IEnumerable<string> CreateHeader(StackManager stackManager)
        {
            // Header.csv is a two-column name,value table; the first row is its column header.
            var lines = new List<string>();

            // Only the major and build parts of the running assembly's file version are exported
            // below; the minor and revision parts are not written.
            var fv = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            lines.Add("名称,内容");
            lines.Add("データバージョン,2");
            // The export time comes from the local clock and is formatted with the literal pattern
            // shown, including the slash after the day.
            lines.Add("データ出力日時," + DateTime.Now.ToString("yyyy/MM/dd/ HH:mm"));
            lines.Add("ソフトウェア名,Privizo");
            lines.Add("ソフトウェアバージョン," + fv.FileMajorPart.ToString());
            lines.Add("ソフトウェアビルドNo," + fv.FileBuildPart.ToString());
            lines.Add("ソフトウェアメーカ名,株式会社evlevel");
            // The ten free fields are left blank. Each row keeps its trailing comma so it still
            // has two cells.
            lines.Add("自由記入欄1,");
            lines.Add("自由記入欄2,");
            lines.Add("自由記入欄3,");
            lines.Add("自由記入欄4,");
            lines.Add("自由記入欄5,");
            lines.Add("自由記入欄6,");
            lines.Add("自由記入欄7,");
            lines.Add("自由記入欄8,");
            lines.Add("自由記入欄9,");
            lines.Add("自由記入欄10,");

            return lines;
        }

        /// <summary>
        /// TomParam1.csv を作成します。
        /// </summary>
        /// <param name="stackManager"></param>
        /// <returns></returns>
        private static IEnumerable<string> CreateTomParam1(StackManager stackManager)
        {
            // Builds rows in the same name,value layout as Header.csv, taking each value from the
            // Construction entity of the StackManager.
            List<string> lines = new List<string>();

            lines.Add("名称,内容");
            // Free text goes through ReplaceCommaFormating, so a comma inside, for example, the
            // project name becomes a slash instead of opening an extra column.
            lines.Add("工事名称," + ReplaceCommaFormating(stackManager.Construction.ConstructionName.Value));
            lines.Add("発注年度," + ReplaceCommaFormating(stackManager.Construction.PublicationYear.Value));
            lines.Add("工事番号," + ReplaceCommaFormating(stackManager.Construction.ConstructionCode.Value));
            lines.Add("工事箇所," + ReplaceCommaFormating(stackManager.Construction.ConstructionPlace.Value));
            lines.Add("河川路線名," + ReplaceCommaFormating(stackManager.Construction.ConstructionPlaceDetail.Value));

            // 工事工期が最小値の場合は空、それ以外は yyyy/MM/dd の形式で出力
            var constructionStart =
                stackManager.Construction.ConstructionPeriodStart.Value.CompareTo(DateTime.MinValue) == 0
                    ? string.Empty
                    : stackManager.Construction.ConstructionPeriodStart.Value.ToString("yyyy/MM/dd");
            // DateTime.MinValue is treated as an unset date and gives an empty cell. Any other
            // value is written as year/month/day with no time part.
            lines.Add("工事開始日," + constructionStart);

            // 工事工期が最小値の場合は空、それ以外は yyyy/MM/dd の形式で出力
            var constructionEnd =
                stackManager.Construction.ConstructionPeriodEnd.Value.CompareTo(DateTime.MinValue) == 0
                    ? string.Empty
                    : stackManager.Construction.ConstructionPeriodEnd.Value.ToString("yyyy/MM/dd");
            lines.Add("工事終了日," + constructionEnd);

            // The contract amount is the value computed by Expense.GetConstructionPrice, written
            // through ToString without comma replacement.
            lines.Add("請負金額," + stackManager.Construction.Expense.GetConstructionPrice().ToString());
            lines.Add("工事内容," + ReplaceCommaFormating(stackManager.Construction.ConstructionDescription.Value));
            // The contractor name comes from the user's report settings rather than from the
            // estimate. The value is cast to string, and a null or blank setting yields an empty
            // cell.
            lines.Add("請負者名," + ReplaceCommaFormating((string)App.SettingsData["ReportSetting_UserCompanyName"])); // 利用者設定から
            // The three staff rows are always exported empty.
            lines.Add("現場代理人,");
            lines.Add("主任技術者,");
            lines.Add("監理技術者,");
            // The two orderer parts are joined with no separator. For example, "A" and "B" give
            // the cell "AB", and a blank part contributes nothing.
            lines.Add("発注者," + ReplaceCommaFormating(stackManager.Construction.Hattyumoto1.Value) + ReplaceCommaFormating(stackManager.Construction.Hattyumoto2.Value));
            lines.Add("監督官," + ReplaceCommaFormating(stackManager.Construction.Staffs.Value));

            return lines;
        }

        /// <summary>
        /// TomParam2.csv を作成します。
        /// </summary>
        /// <param name="stackManager"></param>
        /// <returns></returns>
        private static IEnumerable<string> CreateTomParam2(StackManager stackManager)
        {
            // Recursive helper that appends one CSV row per stack in childrenStack and descends
            // into children only where the switch below recurses. The level is the stack's depth
            // from GetLevel plus one, so top-level stacks get level 1 when GetLevel returns 0 for
            // them.
            void AddParameter(List<string> tomParam2Datas, StackManager dp, IEnumerable<BaseStackEntity> childrenStack)
            {
                foreach (var item in childrenStack)
                {
                    // 階層は表示階層の実態
                    var level = dp.GetLevel(item.StackId) + 1;

                    // Stack types not listed in this switch add no row, and their children are not
                    // visited either.
                    switch (item.StackType.Value)
                    {
                        // 子スタックを持つスタック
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

                            // Every container type here must be a BranchStackEntity; anything else
                            // throws, and Save then returns false.
                            var branch = item as BranchStackEntity ?? throw new Exception();

                            // 支給品対象の場合は単価・金額を 0 として扱う
                            var unitPrice = branch.IsSuppliedGoodsTarget ? "0" : branch.UnitPrice.Value;
                            // For supplied goods, both unit price and amount become the text 0,
                            // while quantity is still exported as stored.
                            var price = branch.IsSuppliedGoodsTarget ? "0" : branch.Price.Value;

                            // 代価科目が 直接工事費 の場合は 0 を、それ以外は 1 を割り当てる
                            var kanKubun = branch.StackArea1.StackAreaType.Value == Types.StackAreaType.DirectConstructionCost ? "0" : "1";

                            // 施工パッケージスタックの場合は当り数量・当り単価を出力しない
                            var hinataride = branch is IConstructionPackageStackCore ? string.Empty : branch.SurveyQuantity.Value;
                            // Construction package stacks leave the per-unit quantity and per-unit
                            // price cells empty. Other container types export their survey
                            // quantity and survey unit price there.
                            var hinatarisekouryo = branch is IConstructionPackageStackCore ? string.Empty : branch.SurveyUnitPrice.Value;

                            // The row has 17 cells in the header's order. Cells 10 and 11, the
                            // daily output and cost item, stay empty for containers, and the last
                            // four ID and table cells are always empty.
                            tomParam2Datas.Add(level.ToString() + "," +
                                               ReplaceCommaFormating(branch.Name.Value) + "," +
                                               ReplaceCommaFormating(branch.StandardName.Value) + "," +
                                               ReplaceCommaFormating(branch.Unit.Value) + "," +
                                               branch.Quantity.Value + "," +
                                               unitPrice + "," +
                                               price + "," +
                                               ReplaceCommaFormating(branch.Summary.Value) + "," +
                                               kanKubun + "," +
                                               string.Empty + "," +
                                               string.Empty + "," +
                                               hinataride + "," +
                                               hinatarisekouryo + "," +
                                               string.Empty + "," + /*機労材ID*/
                                               string.Empty + "," + /*取引先ID*/
                                               string.Empty + "," + /*表名称*/
                                               string.Empty /*表属性*/);

                            // 子スタック呼び出し
                            var childStack = dp.Construction.StackNodes.GetChildStacks(item.StackId).OfType<BaseStackEntity>();
                            // Recursion runs after the parent row is added, giving pre-order
                            // output. For example, a classification A with yardsticks B and C
                            // gives the rows A, B, C, each with its own level.
                            AddParameter(tomParam2Datas, dp, childStack);
                            break;

                        // 基本単価スタックおよびその種類
                        case Types.StackType.BasicUnitPrice:
                        case Types.StackType.SpecialBasicUnitPrice:
                        case Types.StackType.OriginalBasicUnitPrice:
                        case Types.StackType.RegistrationBasicUnitPrice:

                            // The cast to IBasicUnitPriceCore is required. Below, the item is also
                            // treated as a StackEntity to read StackArea1, so it must be both.
                            var basic = item as IBasicUnitPriceCore ?? throw new Exception();

                            // 支給品対象の場合は単価・金額を 0 として扱う
                            var unitPrice_0 = basic.IsSuppliedGoodsTarget ? "0" : basic.UnitPrice.Value;
                            // The supplied-goods rule matches the container case: both price cells
                            // become 0 and the quantity is kept.
                            var price_0 = basic.IsSuppliedGoodsTarget ? "0" : basic.Price.Value;

                            // 代価科目が 直接工事費 の場合は 0 を、それ以外は 1 を割り当てる
                            var kanKubun_0 = (basic as StackEntity).StackArea1.StackAreaType.Value == Types.StackAreaType.DirectConstructionCost ? "0" : "1";

                            // 基本単価スタックの種類から 費目 を算出する
                            var hinmoku = basic.BasicUnitPriceType switch
                            {
                                Types.BasicUnitPriceType.LaborCost => 1, // 労務費
                                Types.BasicUnitPriceType.Material => 2, // 材料費
                                Types.BasicUnitPriceType.MachineLoss => 4, // 機械損料
                                Types.BasicUnitPriceType.RentMachine => 3, // 経費
                                Types.BasicUnitPriceType.RentMaterial => 3, // 経費
                                _ => 0,
                            };

                            // 時価　の場合は材料費
                            // 軽油、ガソリン、重油、灯油、プロパンが含まれる場合は材料費
                            if (basic.IsMarketUnitPrice.Value || Regex.IsMatch(basic.Name.Value, "軽油|ガソリン|重油|電力量|灯油|プロパン"))
                            {
                                // A market-price item, or a name containing one of the listed fuel
                                // or energy words, is classed as material (2), whatever its
                                // BasicUnitPriceType.
                                hinmoku = 2;
                            }

                            // 諸雑費が含まれる場合は諸雑費
                            if (Regex.IsMatch(basic.Name.Value, "諸雑費"))
                            {
                                // This check runs after the material check, so it wins. For
                                // example, a LaborCost item whose name contains 諸雑費 goes 1, then
                                // stays 1, then becomes 6.
                                hinmoku = 6;
                            }

                            // Unlike container rows, basic unit price rows fill the cost-item cell
                            // and write 0 as the per-unit quantity, leaving the per-unit price
                            // empty. Basic unit prices are leaves here, so there is no recursion.
                            tomParam2Datas.Add(level.ToString() + "," +
                                               ReplaceCommaFormating(basic.Name.Value) + "," +
                                               ReplaceCommaFormating(basic.StandardName.Value) + "," +
                                               ReplaceCommaFormating(basic.Unit.Value) + "," +
                                               basic.Quantity.Value + "," +
                                               unitPrice_0 + "," +
                                               price_0 + "," +
                                               ReplaceCommaFormating(basic.Summary.Value) + "," +
                                               kanKubun_0 + "," +
                                               string.Empty + "," +
                                               hinmoku + "," +
                                               "0" + "," +
                                               string.Empty + "," +
                                               string.Empty + "," + /*機労材ID*/
                                               string.Empty + "," + /*取引先ID*/
                                               string.Empty + "," + /*表名称*/
                                               string.Empty /*表属性*/);

                            break;

                        // A package detail becomes one row taken from a basic unit price found
                        // under it. Its own subtree is not visited, so the stacks beneath it are
                        // not exported as separate rows.
                        case Types.StackType.ConstructionPackageDetails:
                        case Types.StackType.SpecialConstructionPackageDetails:

                            // Only detail stacks that implement this interface produce a row;
                            // other details of these types are skipped silently.
                            if (item is IConstructionPackageDetailEstimateAreaUnitPriceStack constructionPackageDetailEstimateAreaUnitPriceStack)
                            {
                                // 工事費内訳（見積査定区分活用）スタックの値を算出するためには、下層の施工パッケージスタックからデータを取得しなければならない
                                // （しかも判断なしでは施工パッケージスタックが複数ある場合何も出力できない）ため、下記の処理を通す
                                var ret = dp.Construction.StackNodes.GetChildStacks(constructionPackageDetailEstimateAreaUnitPriceStack.StackId).First();
                                // The search assumes the detail's first child is a package whose
                                // own children hold the candidates. If that first child is not a
                                // BranchStackEntity, the first child itself is used as the source.
                                if (ret is BranchStackEntity branchEntry)
                                {
                                    var entries = dp.Construction.StackNodes.GetChildStacks(ret.StackId).OfType<StackEntity>();

                                    // name が一緒のやつがあったら returns
                                    var constructionPackageEntries = entries.Where(x => x.Name.Value == branchEntry.Name.Value);

                                    // An exact name match is used only when it is unique. For
                                    // example, with a package named P and children P, P2 and Q,
                                    // the exact match P is chosen.
                                    if (constructionPackageEntries.Count() == 1)
                                    {
                                        // Count and First re-run the Where query on the lazy
                                        // sequence; both see the same children, so the chosen
                                        // entry is the single match.
                                        ret = constructionPackageEntries.First();
                                    }
                                    else
                                    {
                                        // substring 含まれているやつがあったら returns
                                        var constructionPackageEntriesSubstring = entries.Where(x => x.Name.Value.Contains(branchEntry.Name.Value) || branchEntry.Name.Value.Contains(x.Name.Value));

                                        // The fallback accepts a child whose name contains the
                                        // package name, or is contained in it, but only when
                                        // exactly one child qualifies. With P2 and Q only, P2 is
                                        // chosen; with P1 and P2, the plain first child is taken.
                                        if (constructionPackageEntriesSubstring.Count() == 1)
                                        {
                                            // First throws when the package has no children. That
                                            // throw is caught by Save, which then returns false.
                                            ret = constructionPackageEntriesSubstring.First();
                                        }
                                        else
                                        {
                                            // 仕方がないので first しとく
                                            ret = entries.First();
                                        }
                                    }
                                }

                                // Whatever was chosen must be a basic unit price, otherwise the
                                // export fails with an exception.
                                var ebe = ret as IBasicUnitPriceCore ?? throw new Exception();

                                // 支給品対象の場合は単価・金額を 0 として扱う
                                var unitPrice_2 = constructionPackageDetailEstimateAreaUnitPriceStack.IsSuppliedGoodsTarget ? "0" : ebe.UnitPrice.Value;
                                // The supplied-goods flag is read from the detail stack, while
                                // prices come from the chosen entry. The amount is recalculated by
                                // CalculateActualPrice instead of being read from the stored
                                // Price, and it is written as a number rather than as text.
                                var price_2 = constructionPackageDetailEstimateAreaUnitPriceStack.IsSuppliedGoodsTarget ? 0 : Privizo.Core.Util.BasicUnitPriceAggregateUtility.CalculateActualPrice(dp, dp.Construction.StackNodes, ebe, ebe.Price.ToDecimal());

                                // 代価科目が 直接工事費 の場合は 0 を、それ以外は 1 を割り当てる
                                var kanKubun_3 = (ebe as StackEntity).StackArea1.StackAreaType.Value == Types.StackAreaType.DirectConstructionCost ? "0" : "1";

                                // 基本単価スタックの種類から 費目 を算出する
                                var hinmoku_0 = ebe.BasicUnitPriceType switch
                                {
                                    Types.BasicUnitPriceType.LaborCost => 1, // 労務費
                                    Types.BasicUnitPriceType.Material => 2, // 材料費
                                    Types.BasicUnitPriceType.MachineLoss => 4, // 機械損料
                                    Types.BasicUnitPriceType.RentMachine => 3, // 経費
                                    Types.BasicUnitPriceType.RentMaterial => 3, // 経費
                                    _ => 0,
                                };

                                // 時価　の場合は材料費
                                // 軽油、ガソリン、重油 が含まれる場合は材料費
                                if (ebe.IsMarketUnitPrice.Value || Regex.IsMatch(ebe.Name.Value, "軽油|ガソリン|重油|電力量|灯油|プロパン"))
                                {
                                    hinmoku_0 = 2;
                                }

                                // 諸雑費が含まれる場合は諸雑費
                                if (Regex.IsMatch(ebe.Name.Value, "諸雑費"))
                                {
                                    hinmoku_0 = 6;
                                }

                                // The level is the detail stack's own depth, not the chosen
                                // entry's depth. Quantity is likewise recalculated by
                                // CalculateActualQuantity, so both the quantity and the amount may
                                // differ from the entry's stored values.
                                tomParam2Datas.Add(level.ToString() + "," +
                                                       ReplaceCommaFormating(ebe.Name.Value) + "," +
                                                       ReplaceCommaFormating(ebe.StandardName.Value) + "," +
                                                       ReplaceCommaFormating(ebe.Unit.Value) + "," +
                                                       Privizo.Core.Util.BasicUnitPriceAggregateUtility.CalculateActualQuantity(dp, dp.Construction.StackNodes, ebe, ebe.Quantity.ToDecimal()).ToString() + "," +
                                                       unitPrice_2 + "," +
                                                       price_2 + "," +
                                                       ReplaceCommaFormating(ebe.Summary.Value) + "," +
                                                       kanKubun_3 + "," +
                                                       string.Empty + "," +
                                                       hinmoku_0 + "," +
                                                       "0" + "," +
                                                       string.Empty + "," +
                                                       string.Empty + "," + /*機労材ID*/
                                                       string.Empty + "," + /*取引先ID*/
                                                       string.Empty + "," + /*表名称*/
                                                       string.Empty /*表属性*/);
                            }

                            // A detail stack that does not match the interface reaches this break
                            // without adding a row.
                            break;

                        // 諸雑費計算スタック、経費計算スタックの種類
                        case Types.StackType.SundryExpense:
                        case Types.StackType.RateDetail:

                            // Sundry-expense and rate-detail stacks must implement
                            // ISystemUnitPriceCalculateStack and also be StackEntity instances,
                            // because of the cast on the next line.
                            var sev = item as ISystemUnitPriceCalculateStack ?? throw new Exception();

                            // 代価科目が 直接工事費 の場合は 0 を、それ以外は 1 を割り当てる
                            var kanKubun_1 = (sev as StackEntity).StackArea1.StackAreaType.Value == Types.StackAreaType.DirectConstructionCost ? "0" : "1";

                            // These rows always use cost item 6 and per-unit quantity 0, and they
                            // export the stored prices with no supplied-goods zeroing.
                            tomParam2Datas.Add(level.ToString() + "," +
                                   ReplaceCommaFormating(sev.Name.Value) + "," +
                                   ReplaceCommaFormating(sev.StandardName.Value) + "," +
                                   ReplaceCommaFormating(sev.Unit.Value) + "," +
                                   sev.Quantity.Value + "," +
                                   sev.UnitPrice.Value + "," +
                                   sev.Price.Value + "," +
                                   ReplaceCommaFormating(sev.Summary.Value) + "," +
                                   kanKubun_1 + "," +
                                   string.Empty + "," +
                                   6 + "," +    // 費目 - 諸雑費
                                   "0" + "," +
                                   string.Empty + "," +
                                   string.Empty + "," + /*機労材ID*/
                                   string.Empty + "," + /*取引先ID*/
                                   string.Empty + "," + /*表名称*/
                                   string.Empty /*表属性*/);
                            // Calculation stacks are leaves here; no children are visited.
                            break;

                        // 未登録
                        case Types.StackType.Unknown:
                            // Unregistered items must be UnknownStackEntity instances. They get
                            // the same supplied-goods zeroing as the other priced rows.
                            var unknown = item as UnknownStackEntity ?? throw new Exception();

                            // 支給品対象の場合は単価・金額を 0 として扱う
                            var unitPrice_1 = unknown.IsSuppliedGoodsTarget ? "0" : unknown.UnitPrice.Value;
                            var price_1 = unknown.IsSuppliedGoodsTarget ? "0" : unknown.Price.Value;

                            // 軽油、ガソリン、重油、灯油、プロパンが含まれる場合は材料費
                            var hinmoku_1 = 0;
                            // Unknown items have no unit-price type and no market-price flag, so
                            // their cost item starts at 0 and only the name patterns can change
                            // it.
                            if (Regex.IsMatch(unknown.Name.Value, "軽油|ガソリン|重油|電力量|灯油|プロパン"))
                            {
                                // A fuel or energy word in the name sets material (2).
                                hinmoku_1 = 2;
                            }

                            // 諸雑費が含まれる場合は諸雑費
                            if (Regex.IsMatch(unknown.Name.Value, "諸雑費"))
                            {
                                // As in the other cases, 諸雑費 is checked last, so a name containing
                                // both a fuel word and 諸雑費 ends as 6.
                                hinmoku_1 = 6;
                            }

                            // 代価科目が 直接工事費 の場合は 0 を、それ以外は 1 を割り当てる
                            var kanKubun_2 = unknown.StackArea1.StackAreaType.Value == Types.StackAreaType.DirectConstructionCost ? "0" : "1";

                            // The row uses the same 17-cell layout as the basic unit price row,
                            // with per-unit quantity 0.
                            tomParam2Datas.Add(level.ToString() + "," +
                                               ReplaceCommaFormating(unknown.Name.Value) + "," +
                                               ReplaceCommaFormating(unknown.StandardName.Value) + "," +
                                               ReplaceCommaFormating(unknown.Unit.Value) + "," +
                                               unknown.Quantity.Value + "," +
                                               unitPrice_1 + "," +
                                               price_1 + "," +
                                               ReplaceCommaFormating(unknown.Summary.Value) + "," +
                                               kanKubun_2 + "," +
                                               string.Empty + "," +
                                               hinmoku_1 + "," +
                                               "0" + "," +
                                               string.Empty + "," +
                                               string.Empty + "," + /*機労材ID*/
                                               string.Empty + "," + /*取引先ID*/
                                               string.Empty + "," + /*表名称*/
                                               string.Empty /*表属性*/);

                            // Unknown items are also treated as leaves, so no children are
                            // visited.
                            break;
                    }
                }
            }

            // The header row below defines the 17 columns that every AddParameter row must match
            // in order.
            var lines = new List<string>();

            lines.Add("階層,名称,規格寸法,単位,数量,単価,金額,備考,直間区分,日当り施工量,費目,当り数量,当り単価,機労材ID,取引先ID,表名称,表属性");

            // The walk starts from the root's children, so the root stack itself never appears as
            // a row.
            var childStacks = stackManager.Construction.StackNodes.GetChildStacks(stackManager.Construction.StackNodes.RootStackId).OfType<StackEntity>();

            // AddParameter appends into the same list that already holds the header, so the header
            // stays first.
            AddParameter(lines, stackManager, childStacks);

            return lines;
        }

        /// <summary>
        /// TomParam3.csv を作成します。
        /// </summary>
        /// <param name="stackManager"></param>
        /// <returns></returns>
        private static IEnumerable<string> CreateTomParam3(StackManager stackManager)
        {
            // Only the column header is written; this table is exported empty.
            var lines = new List<string>();

            lines.Add("ID,名称,規格寸法,単位,数量,単価,金額,備考,費目,取引先ID");

            return lines;
        }

        /// <summary>
        /// TomParam4.csv を作成します。
        /// </summary>
        /// <param name="stackManager"></param>
        /// <returns></returns>
        private static IEnumerable<string> CreateTomParam4(StackManager stackManager)
        {
            // Like TomParam3, this table carries column names but no data rows.
            var lines = new List<string>();

            lines.Add("ID,名称,フリガナ,郵便番号,住所,電話番号,メールアドレス,FAX番号,URL,備考");

            return lines;
        }

        /// <summary>
        /// Prepares a free-text value for one CSV cell. Null, empty and whitespace-only strings all
        /// become an empty cell; IsNullOrWhiteSpace alone already covers the first test.
        /// </summary>
        private static string ReplaceCommaFormating(string original)
        {
            if (string.IsNullOrEmpty(original) || string.IsNullOrWhiteSpace(original)) return string.Empty;

            // The comma replacement runs after ReplacePrivizoFormatString, so commas in its output
            // are replaced as well. For example, "A,B" ends as "A/B" if the formatting step leaves
            // it unchanged.
            return Common.Format.PrivizoFormating.ReplacePrivizoFormatString(original)
                .Replace(",", "/");
        }
    }
}
