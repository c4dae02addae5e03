/*
 * Turns construction package unit price template formulas into display lines by replacing
 * placeholder tokens with normalised numbers taken from the detail rows. GetDisplayFormulaSets is
 * the entry point. It picks supplied-goods and free-loan rows by matching their expense kind
 * aggregate codes against master data, then builds the standard set first, then one set per
 * supplied-goods row and one per free-loan row. Each builder fills a token-to-value dictionary,
 * replaces every token in one regex pass, and splits the text on "[n]" into lines.
 * DecimalStringToString normalises every number shown, and GetFreeLoanMachineDisplayFormula
 * separately fills a free-loan valuation template from calculator variables.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Privizo.Core.Entities.Master.ExpenseKindAggregates;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;
using Privizo.Entities;

namespace Privizo.Core.CalculationModels.ConstructionPackage
{
    /// <summary>
    /// 工事パッケージ単価計算式表示式生成処理
    /// </summary>
    public static class DisplayFormulaGenerator
    {
        #region フィールド・プロパティ

        /// <summary>
        /// マスターデータアクセス用
        /// </summary>
        private static IEnumerable<ExpenseKindAggregate> MasterExpenseKindAggregates
            => CoreContext.Construction.DynamicMasterData.ExpenseKindAggregateMasterData.ExpenseKindAggregates;

        /// <summary>
        /// 工事パッケージDetailType
        /// </summary>
        private static IEnumerable<ConstructionPackageDetailType> ConstructionPackageDetailTypes { get; } =
            Enum.GetValues(typeof(ConstructionPackageDetailType))
                .OfType<ConstructionPackageDetailType>().ToArray();

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// 経済調査実施用
        /// </summary>
        public static void GoAuthorityPage()
        {
            // Process.Start hands the fixed address to the system's default handler instead of
            // opening it inside the application.
            System.Diagnostics.Process.Start("http://www.nilim.go.jp/lab/pbg/theme/theme2/theme_sekop.htm");
        }


        /// <summary>
        /// 工事パッケージ表示式セット取得
        /// </summary>
        /// <param name="templateFormulas">テンプレート式</param>
        /// <param name="constructionPackageUnitPrice">工事パッケージ単価計算結果</param>
        /// <param name="details">明細行</param>
        /// <param name="getDetailPrices">明細行の標準単価と見積単価取得処理</param>
        /// <returns>工事パッケージ表示式セット配列</returns>
        public static IEnumerable<ConstructionPackageDisplayFormulaSet> GetDisplayFormulaSets(
            IEnumerable<(ConstructionPackageFormulaType, string)> templateFormulas,
            string constructionPackageUnitPrice,
            IEnumerable<IConstructionPackageDetailStack> details,
            Func<IConstructionPackageDetailEstimateAreaUnitPriceStack, (string, string)> getDetailPrices = null)
        {
            // チェック
            if (templateFormulas == null || !templateFormulas.Any())
            {
                // An empty template list is rejected like a null one, because the builders below
                // look up templates by type and would find nothing.
                throw new ArgumentNullException();
            }

            // The unit price becomes the left-hand side of the standard formula, so a null or
            // empty value is rejected rather than shown as zero.
            if (string.IsNullOrEmpty(constructionPackageUnitPrice))
            {
                throw new ArgumentNullException();
            }

            if (details == null)
            {
                throw new ArgumentNullException();
            }
            // Null details are an error, but an empty list simply yields no sets, so no template
            // lookup or master data access happens.
            if (!details.Any())
            {
                return Enumerable.Empty<ConstructionPackageDisplayFormulaSet>();
            }

            // Callers may pass their own price lookup; otherwise GetDetailPricesCommon returns the
            // row's stored standard and estimate area unit prices.
            if (getDetailPrices == null)
            {
                getDetailPrices = GetDetailPricesCommon;
            }

            var result = new List<ConstructionPackageDisplayFormulaSet>();

            // Both selections are materialised arrays in detail order, so the Any checks and later
            // loops do not re-query master data.
            var suppliedGoodsTargets = GetSpecificDetails(details, ExpenseKindAggregateType.支給品);
            var freeLoanMachineTargets = GetSpecificDetails(details, ExpenseKindAggregateType.損料);

            // 標準の計算式表示式生成
            result.Add(GetStandardFormula(templateFormulas, constructionPackageUnitPrice, details, suppliedGoodsTargets, getDetailPrices));

            // 支給品がある場合は個別単価分の計算式表示式も生成
            if (suppliedGoodsTargets.Any())
            {
                // The per-row supplied-goods template is the one tagged 不労_共通仮設費の場合; First throws
                // if it is absent, so callers with supplied-goods rows must include it.
                var templateFormula = templateFormulas.First(x => x.Item1 == ConstructionPackageFormulaType.不労_共通仮設費の場合).Item2;
                result.AddRange(GetSuppliedGoodsFormulas(templateFormula, details, suppliedGoodsTargets, getDetailPrices));
            }

            // 無償貸付機械等がある場合は対象分の表示式も生成
            if (freeLoanMachineTargets.Any())
            {
                // Free-loan sets need only the selected rows, not the templates.
                result.AddRange(GetFreeLoanMachineFormulas(freeLoanMachineTargets));
            }

            // Result order is fixed: the standard set, then supplied-goods sets, then free-loan
            // sets.
            return result.ToArray();
        }


        /// <summary>
        /// 無償貸付機械等表示式取得
        /// </summary>
        /// <param name="formulaTemplate">無償貸付機械等評価額計算定型式</param>
        /// <param name="freeLoanMachinePrice">無償貸付機械等の単価</param>
        /// <param name="variables">変数</param>
        /// <param name="isLoss">損料扱いならtrue</param>
        /// <returns>表示式文字列</returns>
        public static string GetFreeLoanMachineDisplayFormula(string formulaTemplate, string freeLoanMachinePrice, IEnumerable<VariableEntity> variables, bool isLoss)
        {
            // チェック
            if (string.IsNullOrEmpty(formulaTemplate))
            {
                // All three inputs are required; an empty variable list is rejected because every
                // placeholder below must be resolved from it.
                throw new ArgumentNullException();
            }

            if (string.IsNullOrEmpty(freeLoanMachinePrice))
            {
                throw new ArgumentNullException();
            }

            if (variables == null || !variables.Any())
            {
                throw new ArgumentNullException();
            }

            // Builds the bracketed token for a placeholder type, e.g. placeholder value X becomes
            // "[X]"; the same string is both the key searched in the template and the variable
            // name looked up.
            string CreateParam(ConstructionPackageFreeLoanMachineFormulaType type) =>
                $"[{type.GetPlaceHolderValue()}]";

            // Placeholders one to three are always resolved; four and five only for loss handling.
            var param1 = CreateParam(ConstructionPackageFreeLoanMachineFormulaType.PA価格のパック価格);
            var param2 = CreateParam(ConstructionPackageFreeLoanMachineFormulaType.機器損料低減率);
            var param3 = CreateParam(ConstructionPackageFreeLoanMachineFormulaType.現場条件による低減率);
            var param4 = CreateParam(ConstructionPackageFreeLoanMachineFormulaType.施工歩掛かりロス率);
            var param5 = CreateParam(ConstructionPackageFreeLoanMachineFormulaType.施工歩掛かりロス率の低減率);

            // Looks up a variable by its exact name; Single throws if the name is missing or
            // appears twice, and the value is normalised by DecimalStringToString.
            string decimalStringToExportString(string key) =>
                DecimalStringToString(variables.Single(x => x.Variable.Value == key).VariableValue.Value);

            var dic = new Dictionary<string, string>
            {
                {"Ps", decimalStringToExportString("[Ps]") },
                {"[K*r]", decimalStringToExportString("[K*r]")},
                {"[K*t]", decimalStringToExportString("[K*t]")},
                {param1, decimalStringToExportString(param1)},
                {param2, decimalStringToExportString(param2)},
                {param3, decimalStringToExportString(param3)}
            };

            // Because the loss-rate tokens are only looked up here, variables need not contain
            // them when isLoss is false, and the template keeps them unreplaced.
            if (isLoss)
            {
                dic.Add(param4, decimalStringToExportString(param4));
                dic.Add(param5, decimalStringToExportString(param5));
            }

            // Regex.Escape is needed because the tokens contain [, ] and *, which are regex
            // metacharacters; all tokens are replaced in a single pass, so inserted numbers are
            // never rescanned as tokens.
            var regex = new System.Text.RegularExpressions.Regex(string.Join("|", dic.Keys.Select(x => System.Text.RegularExpressions.Regex.Escape(x))));
            var exportFormulaDisplay = regex.Replace(formulaTemplate, m => dic[m.Value]);

            // The price is prefixed as given, without normalisation, and no "[n]" splitting
            // happens in this method.
            return $"{freeLoanMachinePrice} = {exportFormulaDisplay}";
        }
        #endregion

        #region ぷらいべーとメソッド

        /// <summary>
        /// 標準の計算式表示式取得
        /// </summary>
        /// <param name="templateFormulas">テンプレート式</param>
        /// <param name="constructionPackageUnitPrice">工事パッケージ単価計算結果</param>
        /// <param name="details">明細行</param>
        /// <param name="suppliedGoodsTargets">支給品明細行（支給品がある場合は標準の式に反映する必要がある）</param>
        /// <param name="getDetailPrices">明細行の標準単価と見積単価取得処理</param>
        /// <returns>工事パッケージ表示式セット配列</returns>
        static ConstructionPackageDisplayFormulaSet GetStandardFormula(
            IEnumerable<(ConstructionPackageFormulaType, string)> templateFormulas,
            string constructionPackageUnitPrice,
            IEnumerable<IConstructionPackageDetailStack> details,
            IEnumerable<IConstructionPackageDetailEstimateAreaUnitPriceStack> suppliedGoodsTargets,
            Func<IConstructionPackageDetailEstimateAreaUnitPriceStack, (string, string)> getDetailPrices)
        {
            // 工事パッケージ単価計算式を取得
            var foramulaKey = suppliedGoodsTargets.Any() ? ConstructionPackageFormulaType.労務単価方式の場合 : ConstructionPackageFormulaType.労務費算出単価の場合;
            // Supplied goods switch the template to 労務単価方式の場合, otherwise 労務費算出単価の場合 is used;
            // Single throws if that type is missing or listed twice.
            var template = templateFormulas.Single(x => x.Item1 == foramulaKey);
            ConstructionPackageFormulaType foramulaType = template.Item1;
            string foramula = template.Item2;


            // 表示式で用いる置換文字
            var dic = new Dictionary<string, string>();

            // 表示式置換文字を作る
            foreach (ConstructionPackageDetailType type in ConstructionPackageDetailTypes)
            {
                // Every detail type in the enum is visited, so absent optional rows still produce
                // tokens with zero values instead of leaving raw tokens in the text.
                if (type == ConstructionPackageDetailType.標準単価)
                {
                    // Exactly one standard unit price row must exist: Single throws on none or
                    // several, and a row of another stack type throws the explicit exception.
                    var detail = (details.Single(x => x.ConstructionPackageDetailType.Value == type) as IConstructionPackageDetailStandardUnitPriceStack) ?? throw new Exception("標準単価行が無い");
                    dic.Add("Ps", DecimalStringToString(detail.StandardUnitPrice.Value));
                }
                else if (type.IsMachineLaborMaterialRate())
                {
                    // Rate rows add only an r token named after the detail type; a missing row
                    // gives null, which DecimalStringToString shows as "0".
                    var rate = DecimalStringToString((details.SingleOrDefault(x => x.ConstructionPackageDetailType.Value == type) as IConstructionPackageDetailRateStack)?.ConstitutionRate.Value);
                    dic.Add($"{type.ToString()}r", rate);
                }
                else if (type.IsMachineLaborMaterialMarketItem())
                {
                    var detail = details.SingleOrDefault(x => x.ConstructionPackageDetailType.Value == type) as IConstructionPackageDetailEstimateAreaUnitPriceStack;

                    var rate = DecimalStringToString(detail?.ConstitutionRate.Value);
                    // Without a row both prices default to "0.00"; the estimate shows as "0",
                    // while the standard price, used as a denominator, trims to "0.", parses to 0
                    // and is shown as "1".
                    var (standardPrice, estimatePrice) = (detail != null) ? getDetailPrices(detail) : ("0.00", "0.00");
                    var standardPriceStr = DecimalStringToString(standardPrice, true);
                    var estimatePriceStr = DecimalStringToString(estimatePrice);

                    // The t' key precedes the t key; with the keys enumerated in this insertion
                    // order, the alternation tries the primed token first, so it is not matched as
                    // the t token followed by a stray quote.
                    dic.Add($"{type.ToString()}r", rate);
                    dic.Add($"{type.ToString()}t'", estimatePriceStr);
                    dic.Add($"{type.ToString()}t", standardPriceStr);
                }
            }

            // 支給品がある場合は項目を増やす
            if (suppliedGoodsTargets.Any())
            {
                // The summed supplied-goods amount of all target rows fills the [SG] token.
                var totalSuppliedGoodsPrice = GetTotalSuppliedGoodsPrice(suppliedGoodsTargets);
                dic.Add("[SG]", totalSuppliedGoodsPrice);
            }


            // 表示式を作る
            var regex = new System.Text.RegularExpressions.Regex(string.Join("|", dic.Keys.Select(x => System.Text.RegularExpressions.Regex.Escape(x))));
            // After replacement the text is prefixed with the normalised unit price and split on
            // "[n]"; RemoveEmptyEntries drops empty pieces, so a leading, trailing or doubled
            // "[n]" gives no blank line.
            var exportFormulaDisplay = regex.Replace(foramula, m => dic[m.Value]);

            // "[n]"で改行出来るようにする
            var organized = $"{DecimalStringToString(constructionPackageUnitPrice)} = {exportFormulaDisplay}"
                .Split(new string[] { "[n]" }, StringSplitOptions.RemoveEmptyEntries);


            // The set is titled with the display name of the chosen template type.
            return new ConstructionPackageDisplayFormulaSet(foramulaType.GetDisplayName(), organized);
        }


        /// <summary>
        /// 特定の区分別明細取得
        /// </summary>
        /// <param name="details">明細行</param>
        /// <param name="expenseKindAggregateType">費目集計区分</param>
        /// <returns>該当する明細行</returns>
        static IEnumerable<IConstructionPackageDetailEstimateAreaUnitPriceStack> GetSpecificDetails(
            IEnumerable<IConstructionPackageDetailStack> details,
            ExpenseKindAggregateType expenseKindAggregateType)
        {
            // 特定の区分の明細行を取得
            var master = MasterExpenseKindAggregates.Where(x => x.ExpenseKindAggregateType.Value == expenseKindAggregateType);
            // Only estimate-area rows carry expense kind aggregates, so rows of other stack types
            // are never selected.
            var expenseKindAggregates = details.OfType<IConstructionPackageDetailEstimateAreaUnitPriceStack>().ToArray();

            // A row is selected if any of its aggregates has a code found among the master entries
            // of the requested type; master is an unmaterialised query, so it is re-evaluated for
            // each row.
            return expenseKindAggregates.Where(x => x.StackExpenseKindAggregates.Any(y => master.Any(z => z.ExpenseKindAggregateCode.Value == y.ExpenseKindAggregateCode))).ToArray();
        }


        /// <summary>
        /// 支給品の金額取得
        /// </summary>
        /// <param name="target">支給品明細行</param>
        /// <returns>支給品の金額</returns>
        static decimal GetSuppliedGoodsPrice(IConstructionPackageDetailEstimateAreaUnitPriceStack target)
        {
            var master = MasterExpenseKindAggregates.Where(x => x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.支給品).ToArray();
            // Only an aggregate with an empty area code counts, and the first such one wins, so a
            // row selected through an area-specific supplied-goods aggregate contributes zero
            // here.
            var suppliedGoodsAgg = target.StackExpenseKindAggregates.FirstOrDefault(x => string.IsNullOrEmpty(x.StackAreaCode) && master.Any(y => y.ExpenseKindAggregateCode.Value == x.ExpenseKindAggregateCode));

            // No qualifying aggregate gives 0.
            return suppliedGoodsAgg?.AggregatePrice ?? decimal.Zero;
        }

        /// <summary>
        /// 支給品の合計値取得
        /// </summary>
        /// <param name="suppliedGoodsTargets">支給品明細行</param>
        /// <returns>支給品の合計値</returns>
        static string GetTotalSuppliedGoodsPrice(IEnumerable<IConstructionPackageDetailEstimateAreaUnitPriceStack> suppliedGoodsTargets)
        {
            // 支給品を合計する
            var list = new List<decimal>();
            foreach (var target in suppliedGoodsTargets)
            {
                list.Add(GetSuppliedGoodsPrice(target));
            }

            // An empty target list returns "0" directly without calling the sum utility.
            if (!list.Any())
            {
                return "0";
            }

            // The utility's sum string is normalised like every other shown number.
            return DecimalStringToString(Common.Utility.Utility.SumDecimalToString(list));
        }



        /// <summary>
        /// 支給品の計算式表示式取得
        /// </summary>
        /// <param name="templateFormula">テンプレート式</param>
        /// <param name="details">明細行</param>
        /// <param name="suppliedGoodsTargets">支給品明細行</param>
        /// <param name="getDetailPrices">明細行の標準単価と見積単価取得処理</param>
        /// <returns>工事パッケージ表示式セット配列</returns>
        static IEnumerable<ConstructionPackageDisplayFormulaSet> GetSuppliedGoodsFormulas(
            string templateFormula,
            IEnumerable<IConstructionPackageDetailStack> details,
            IEnumerable<IConstructionPackageDetailEstimateAreaUnitPriceStack> suppliedGoodsTargets,
            Func<IConstructionPackageDetailEstimateAreaUnitPriceStack, (string, string)> getDetailPrices)
        {
            var list = new List<ConstructionPackageDisplayFormulaSet>();

            // The standard price is read once for all rows, with the same one-row requirement as
            // in the standard formula.
            var standardPrice = DecimalStringToString((details.Single(x => x.ConstructionPackageDetailType.Value == ConstructionPackageDetailType.標準単価) as IConstructionPackageDetailStandardUnitPriceStack ?? throw new Exception("標準単価行が無い")).StandardUnitPrice.Value);

            // Each supplied-goods row yields its own set: the left-hand side is that row's amount
            // from GetSuppliedGoodsPrice, and the title carries the row's detail type name.
            foreach (IConstructionPackageDetailEstimateAreaUnitPriceStack target in suppliedGoodsTargets)
            {
                // 表示式で用いる置換文字
                var dic = new Dictionary<string, string>();

                // 表示式置換文字を作る
                var suppliedGoodsPrice = DecimalStringToString(GetSuppliedGoodsPrice(target).ToString());
                var type = target.ConstructionPackageDetailType.Value.ToString();
                var rate = DecimalStringToString(target.ConstitutionRate.Value);
                // Prices come from the same lookup as in the standard formula; the standard price
                // is again treated as a denominator, so zero shows as "1".
                var (tPrice, estimatePrice) = getDetailPrices(target);
                var tStr = DecimalStringToString(tPrice, true);
                var poStr = DecimalStringToString(estimatePrice);

                // The tokens use the generic Z* names, so one template serves every supplied-goods
                // row; the dictionary is rebuilt for each row.
                dic.Add("Ps", standardPrice);
                dic.Add("[Z*]", rate);
                dic.Add("[Z*t]", tStr);
                dic.Add("[Z*t']", poStr);


                // 表示式を作る
                var regex = new System.Text.RegularExpressions.Regex(string.Join("|", dic.Keys.Select(x => System.Text.RegularExpressions.Regex.Escape(x))));
                var exportFormulaDisplay = regex.Replace(templateFormula, m => dic[m.Value]);

                // "[n]"で改行出来るようにする
                var organized = $"{suppliedGoodsPrice} = {exportFormulaDisplay}"
                    .Split(new string[] { "[n]" }, StringSplitOptions.RemoveEmptyEntries);


                list.Add(new ConstructionPackageDisplayFormulaSet($"支給品費 {type}", organized));
            }

            return list.ToArray();
        }


        /// <summary>
        /// 無償貸付機械等の計算式表示式取得
        /// </summary>
        /// <param name="freeLoanMachineTargets">無償貸付機械等明細行</param>
        /// <returns>工事パッケージ表示式セット配列</returns>
        static IEnumerable<ConstructionPackageDisplayFormulaSet> GetFreeLoanMachineFormulas(IEnumerable<IConstructionPackageDetailEstimateAreaUnitPriceStack> freeLoanMachineTargets)
        {
            var list = new List<ConstructionPackageDisplayFormulaSet>();

            // Free-loan sets are not built from a template here; each row's stored display formula
            // is only split on "[n]" into lines and titled with the row's detail type.
            foreach (IConstructionPackageDetailEstimateAreaUnitPriceStack target in freeLoanMachineTargets)
            {
                var type = target.ConstructionPackageDetailType.Value.ToString();
                var formula = target.FreeLoanMachineDisplayFormula.Value.Split(new string[] { "[n]" }, StringSplitOptions.RemoveEmptyEntries);
                list.Add(new ConstructionPackageDisplayFormulaSet($"無償貸付機械等評価額 {type}", formula));
            }

            return list.ToArray();
        }

        /// <summary>
        /// 表示式用の小数文字列を表示用文字列に変換
        /// </summary>
        /// <param name="value">表示式用の小数</param>
        /// <param name="isDenominator">分数の部分（分母）ならtrue</param>
        /// <returns>表示用文字列</returns>
        static string DecimalStringToString(string value, bool isDenominator = false)
        {
            string result;

            // Null or empty input shows as "0".
            if (string.IsNullOrEmpty(value))
            {
                result = "0";
            }
            else
            {
                // Trailing zeros are trimmed only when the text contains a dot, so "12.500"
                // becomes "12.5" while "100" is not cut to "1"; decimal.ToString keeps the parsed
                // scale, so the trimming is what drops them.
                if (value.IndexOf(".") >= 0 && decimal.TryParse(value.TrimEnd('0'), out decimal decValue))
                {
                    result = decValue.ToString();
                }
                else
                {
                    // Text without a dot, or that fails to parse after trimming, is parsed as is.
                    if (decimal.TryParse(value, out decimal defaultValue))
                    {
                        result = defaultValue.ToString();
                    }
                    else
                    {
                        // Unparsable text also shows as "0".
                        result = "0";
                    }
                }

            }

            // A zero denominator is shown as "1", so a displayed fraction never divides by zero.
            if (isDenominator && result == "0") return "1";

            return result;
        }


        /// <summary>
        /// 標準単価と見積単価取得常用式
        /// </summary>
        /// <param name="estimateDetail">見積明細行</param>
        /// <returns>標準単価と見積単価</returns>
        static (string standardPrice, string estimatePrice) GetDetailPricesCommon(IConstructionPackageDetailEstimateAreaUnitPriceStack estimateDetail)
        {
            // The stored strings are returned unchanged; callers normalise them.
            return (estimateDetail.StandardAreaUnitPrice.Value, estimateDetail.EstimateAreaUnitPrice.Value);
        }

        #endregion
    }
}
