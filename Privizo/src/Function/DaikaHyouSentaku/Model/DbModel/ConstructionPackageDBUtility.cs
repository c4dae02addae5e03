/*
 * Reads construction-package price data from two kinds of store: per-edition master databases,
 * opened through library classes built from a key's year, month, revision, orderer category and
 * standard category, and a local context that holds user-made original tables. The single-table
 * getters open one library per call and return its rows, sometimes converted or filtered into item
 * entities. GetConstructionPackages groups keys by edition so each master database is opened once
 * and all of a package's related rows are read through it. GetOriginalConstructionPackages builds
 * the same ConstructionPackageData from the local context, filling in only its formula types and
 * formulas and leaving the other collections empty.
 */
using System.Collections.Generic;
using Privizo.Core.StackData;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.ConstructionPackageItems;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using System;
using System.IO;
using System.Linq;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.DbModel
{
    /// <summary>
    /// 施工パッケージ単価表ＤＢユーティリティクラス
    /// </summary>
    public static class ConstructionPackageDBUtility
    {
        /// <summary>
        /// 施工パッケージ構成率連番上限数を返します。
        /// </summary>
        /// <param name="key">PriceTablePrimaryKeyEntity</param>
        /// <returns>アイテムリスト</returns>
        public static IEnumerable<long> GetConstructionSequenceCounts(PriceTablePrimaryKeyEntity key)
        {
            // 単価表コード
            var code = key.PriceTableCode;

            // Each call opens its own library for the key's edition and disposes it before
            // returning, so repeated calls reopen the database.
            using (var dbLib = new ConstructionPackageContitutionRateItemDBLibrary(
                key.Year, key.Month, key.Revision
                , key.OrdererCategoryCode, key.StandardCategoryCode))
            {
                return dbLib.SelectConstructionSequenceCounts(code);
            }
        }

        /// <summary>
        /// 有効条件パスリストを取得
        /// </summary>
        /// <param name="key">単価表主キー</param>
        /// <returns>有効条件パスリスト</returns>
        public static IEnumerable<ConstructionPackageConditionPathValidDBEntity> GetConstructionPackageConditionPathValids(PriceTablePrimaryKeyEntity key)
        {
            using (var db = new ConstructionPackageConditionPathValidDBLibrary(
                key.Year, key.Month, key.Revision,
                key.OrdererCategoryCode, key.StandardCategoryCode))
            {
                // ToArray reads every row while the library is still open, because the using block
                // disposes it as soon as the method returns.
                return db.Select(key.PriceTableCode).ToArray();
            }
        }

        /// <summary>
        /// 施工パッケージ条件付きパスを取得
        /// </summary>
        /// <param name="key">単価表主キー</param>
        /// <returns></returns>
        public static long GetConstructionPackageConditionPath(PriceTablePrimaryKeyEntity key)
        {
            // Each call opens its own library for the key's edition and disposes it on return; the
            // long it returns is whatever SelectPath yields for the price table code.
            using (var db = new ConstructionPackageConditionPathDBLibrary(
                key.Year, key.Month, key.Revision,
                key.OrdererCategoryCode, key.StandardCategoryCode))
            {
                return db.SelectPath(key.PriceTableCode);
            }
        }

        /// <summary>
        /// 施工パッケージ条件付きパスを取得(比較用のデータソース)
        /// </summary>
        /// <param name="key">単価表主キー</param>
        /// <param name="conditions">比較用の条件リスト</param>
        /// <returns></returns>
        public static long GetConstructionPackageConditionPath(PriceTablePrimaryKeyEntity key,
            Dictionary<string, string> conditions)
        {
            // The conditions dictionary is passed straight to SelectPath, so the path is chosen
            // against the caller's condition values rather than only by the price table code.
            using (var db = new ConstructionPackageConditionPathDBLibrary(
                key.Year, key.Month, key.Revision,
                key.OrdererCategoryCode, key.StandardCategoryCode))
            {
                return db.SelectPath(key.PriceTableCode, conditions);
            }
        }

        /// <summary>
        /// 施工パッケージ構成テーブルから目的とする
        /// 配列シーケンスが一致するレコードを取得して返す（マスタから）
        /// </summary>
        /// <param name="key">PriceTablePrimaryKeyEntity</param>
        /// <param name="constructionPackageConstitutionSequence">施工パッケージ構成配列シーケンス</param>
        /// <returns>(該当した施工パッケージ構成表レコードエンティティ)</returns>
        public static ConstructionPackageContitutionRateTableDBEntity GetConstructionPackageContitutionRateTable(
            PriceTablePrimaryKeyEntity key, long constructionPackageConstitutionSequence)
        {
            // 単価表コード
            var code = key.PriceTableCode;

            // The master rate table is looked up by price table code plus the constitution
            // sequence, so one code can have several rate tables.
            using (var dbLib = new ConstructionPackageContitutionRateTableDBLibrary(
                key.Year, key.Month, key.Revision
                , key.OrdererCategoryCode, key.StandardCategoryCode))
            {
                return dbLib.Select(code, constructionPackageConstitutionSequence);
            }
        }

        /// <summary>
        /// 施工パッケージ構成テーブルから目的とする
        /// 配列シーケンスが一致するレコードを取得して返す(CodeFirstのローカルから)
        /// </summary>
        /// <param name="constructionPackageCode">施工パッケージコード</param>
        /// <returns>(該当した施工パッケージ構成表レコードエンティティ)</returns>
        public static ConstructionPackageContitutionRateTableDBEntity
            GetOriginalConstructionPackageContitutionRateTable(string constructionPackageCode)
        {
            using (var ctx = new OriginalPriceTableDbContext())
            {
                // The original store is searched by code only, with no edition or sequence; the
                // first match is converted, and when no row matches the null-conditional returns
                // null instead of calling ToRateTable.
                return ctx.OriginalConstructionPackageContitutionRateTables
                    .FirstOrDefault(x => x.PriceTableCode == constructionPackageCode)?.ToRateTable();
            }
        }

        /// <summary>
        /// 施工パッケージ構成アイテムリストを取得して返す（マスタから）
        /// </summary>
        /// <param name="key">PriceTablePrimaryKeyEntity</param>
        /// <param name="constructionPackageConstitutionSequence">施工パッケージ構成シーケンス</param>
        /// <returns>施工パッケージ構成アイテムリスト</returns>
        public static IEnumerable<ConstructionPackageContitutionRateItemEntity> GetConstructionPackageContitutionRateItems(
            PriceTablePrimaryKeyEntity key, long constructionPackageConstitutionSequence)
        {
            // 単価表コード
            var code = key.PriceTableCode;

            using (var dbLib = new ConstructionPackageContitutionRateItemDBLibrary(
                key.Year, key.Month, key.Revision
                , key.OrdererCategoryCode, key.StandardCategoryCode))
            {
                // ToArray reads all rows while the library is open, and the filter then runs in
                // memory, dropping items whose machine-labor-material rate is null, empty or
                // numerically zero; for example "0.00" is dropped, but "abc" is kept because it
                // does not parse.
                return dbLib.Select(code, constructionPackageConstitutionSequence)
                    .ToArray()
                    .Where(x => { return !StringIsNullOrZero(x.MachineLaborMaterialConstitutionRate); })
                    .Select(x => { return new ConstructionPackageContitutionRateItemEntity(x); })
                    .ToArray();
            }
        }

        /// <summary>
        /// 施工パッケージ構成アイテムリストを取得して返す（CodeFirstのローカルから）
        /// </summary>
        /// <param name="constructionPackageCode">施工パッケージコード</param>
        /// <returns>施工パッケージ構成アイテムリスト</returns>
        public static IEnumerable<ConstructionPackageContitutionRateItemEntity> GetOriginalConstructionPackageContitutionRateItems(
            string constructionPackageCode)
        {
            using (var ctx = new OriginalPriceTableDbContext())
            {
                // Both queries are materialized with ToArray before the context is disposed, so
                // the pairing below runs only on in-memory arrays.
                var items = ctx.OriginalConstructionPackageContitutionRateItems
                    .Where(x => x.PriceTableCode == constructionPackageCode)
                    .ToArray();

                var years = ctx.OriginalUnitPriceTableConstitutionYears
                    .Where(x => x.PriceTableCode == constructionPackageCode)
                    .ToArray();

                // Each item that survives the rate filter is paired with the year row whose
                // ConstitutionSequence equals the item's DisplayOrder; a missing row gives null,
                // and more than one match makes SingleOrDefault throw InvalidOperationException.
                return items
                    .Where(x => { return !StringIsNullOrZero(x.MachineLaborMaterialConstitutionRate); })
                    .Select(x =>
                        new OriginalConstructionPackageContitutionRateItemEntity(x,
                            years.SingleOrDefault(y => y.ConstitutionSequence == x.DisplayOrder)))
                    .ToArray();
            }
        }

        /// <summary>
        /// 文字列が null または 0 なのかをチェックして返します。
        /// </summary>
        /// <param name="value">チェックする文字列</param>
        /// <returns>true: null または 0, false: null でも 0 でもない</returns>
        private static bool StringIsNullOrZero(string value)
        {
            // Null and empty strings count as zero, so an item with no rate is filtered out the
            // same way as an item with a rate of 0.
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }
            else
            {
                decimal v = 0;

                // TryParse uses the current culture; a value that does not parse, such as " " or
                // "n/a", is not treated as zero and reaches the false result.
                if (Decimal.TryParse(value, out v))
                {
                    // Any textual form of zero counts, so "0", "0.0" and "-0" all return true,
                    // while "0.01" returns false.
                    if (v == 0)
                    {
                        return true;
                    }
                }
            }
            // Reached for every non-empty string that is either non-numeric or a number other than
            // zero.
            return false;
        }

        /// <summary>
        /// 東京地区の施工パッケージ単価を返します。
        /// </summary>
        /// <param name="key">単価表キー</param>
        /// <param name="standardAreaBasicUnitPriceCodes">標準地区単価コード</param>
        /// <returns>東京地区の施工パッケージ単価</returns>
        public static IEnumerable<ConstructionPackageTokyoAreaBasicUnitPriceDBEntity> GetConstructionPackageTokyoAreaBasicUnitPrices(
            PriceTablePrimaryKeyEntity key, IEnumerable<string> standardAreaBasicUnitPriceCodes)
        {
            using (var db = new ConstructionPackageTokyoAreaBasicUnitPriceDBLibrary(key.Year, key.Month, key.Revision, key.OrdererCategoryCode, key.StandardCategoryCode))
            {
                // One lookup runs per code, in input order, so the result has exactly as many
                // entries as there are codes; ToArray forces every lookup to run before the
                // library is disposed.
                return standardAreaBasicUnitPriceCodes.Select(x => { return db.Select(x); }).ToArray();
            }
        }

        /// <summary>
        /// 施工パッケージDBから施工パッケージをロードして返します。
        /// </summary>
        /// <param name="key">単価表キー</param>
        /// <returns>施工パッケージ</returns>
        public static ConstructionPackageData GetConstructionPackage(PriceTablePrimaryKeyEntity key)
        {
            // First throws InvalidOperationException when nothing was loaded, which happens when
            // the edition's database file is missing or the package row is absent.
            return GetConstructionPackages(new[] { key }).First();
        }

        /// <summary>
        /// 施工パッケージDBから施工パッケージリストをロードして返します。
        /// </summary>
        /// <param name="keys">単価表キー</param>
        /// <returns>施工パッケージリスト</returns>
        public static IEnumerable<ConstructionPackageData> GetConstructionPackages(IEnumerable<PriceTablePrimaryKeyEntity> keys)
        {
            // Collects packages across all edition groups; keys that produce no package add
            // nothing, so the result can be shorter than the input.
            var packages = new List<ConstructionPackageData>();

            // Value tuples compare all five fields, so keys from the same edition fall into one
            // group and share one database. Groups keep first-appearance order and keys keep their
            // order within a group, so keys A(E1), B(E2), C(E1) come back as A, C, B.
            foreach (var grp in keys
                .GroupBy(x =>
                    (x.Year, x.Month, x.Revision, x.OrdererCategoryCode, x.StandardCategoryCode))
                .ToArray())
            {
                var(year, month, revision, ordererCategoryCode, standardCategoryCode) = grp.Key;

                // When the edition's database file does not exist, every key in the group is
                // skipped without an error.
                if (!File.Exists(new ConstructionPackageDBFile(year, month, revision, ordererCategoryCode, standardCategoryCode).DatabaseFilePath))
                {
                    continue;
                }

                // One library serves every key in the group and is disposed only after all of them
                // have been read.
                using (var db = new ConstructionPackageCommonDBLibrary(year, month, revision, ordererCategoryCode, standardCategoryCode))
                {
                    foreach (var key in grp.Select(a => a))
                    {
                        var priceTableCode = key.PriceTableCode;

                        // A null package row means the code is not in this edition; the key is
                        // skipped and none of the related tables are queried.
                        var dbConstructionPackage = db.SelectConstructionPackege(priceTableCode);

                        if (dbConstructionPackage != null)
                        {
                            // Every related query is materialized with ToArray so the rows stay
                            // usable after the library is disposed.
                            var dbRemarks = db.SelectRemarks(priceTableCode).ToArray();
                            var dbAggregates = db.SelectAggregates(priceTableCode).ToArray();
                            var dbCorrections = db.SelectCorrections(priceTableCode).ToArray();
                            // Formula types and formulas are read without a price table code, so
                            // each package in the same database gets the same full sets, and they
                            // are re-read for every key.
                            var dbFormulaTypes = db.SelectFormulaTypes().ToArray();
                            // An empty formula type master aborts the whole load with an exception
                            // naming the current price table code, including packages already
                            // collected.
                            if (dbFormulaTypes.Count() == 0)
                            {
                                throw new Exception("施工パッケージ表示用計算式タイプマスタが取得できませんでした。(" + priceTableCode + ")");

                            }
                            var dbFormulas = db.SelectFormulas().ToArray();
                            var dbConditions = db.SelectConditions(priceTableCode).ToArray();
                            var dbInheritations = db.SelectInheritations(priceTableCode).ToArray();
                            var dbDisables = db.SelectDisables(priceTableCode).ToArray();
                            var dbCorrectionConditions = db.SelectCorrectionConditions(priceTableCode).ToArray();
                            var dbMaterials = db.SelectMaterials(priceTableCode).ToArray();
                            var dbFreeLoanMachineSelections = db.SelectFreeLoanMachineSelections(priceTableCode).ToArray();
                            var dbFreeLoanMachineValuations = db.SelectFreeLoanMachineValuations(priceTableCode).ToArray();
                            var dbSuppliedGoodsSelections = db.SelectSuppliedGoodsSelections(priceTableCode).ToArray();
                            var dbConditionDeployments = db.SelectConditionDeployments(priceTableCode).ToArray();

                            // The key is stored with the package so each result can be traced back
                            // to the key that produced it, since the output order can differ from
                            // the input order.
                            packages.Add(new ConstructionPackageData(
                                key
                                , dbConstructionPackage
                                , dbRemarks
                                , dbAggregates
                                , dbCorrections
                                , dbFormulaTypes
                                , dbFormulas
                                , dbConditions
                                , dbInheritations
                                , dbDisables
                                , dbCorrectionConditions
                                , dbMaterials
                                , dbFreeLoanMachineSelections
                                , dbFreeLoanMachineValuations
                                , dbSuppliedGoodsSelections
                                , dbConditionDeployments
                                ));
                        }
                    }
                }
            }

            return packages.ToArray();
        }

        /// <summary>
        /// 施工パッケージ単価表（オリジナル）ＤＢから施工パッケージを取得して返します。
        /// </summary>
        /// <param name="priceTableCode">単価表コード</param>
        /// <param name="isSpecial">特殊かどうか</param>
        /// <returns>施工パッケージ</returns>
        public static ConstructionPackageData GetOriginalConstructionPackage(string priceTableCode, bool isSpecial)
        {
            // First throws InvalidOperationException when the code has no row in the original
            // price table store.
            return GetOriginalConstructionPackages(new[] { priceTableCode }, isSpecial).First();
        }

        /// <summary>
        /// 施工パッケージ単価表（オリジナル）ＤＢから施工パッケージリストを取得して返します。
        /// </summary>
        /// <param name="priceTableCodes">単価表コードリスト</param>
        /// <param name="isSpecial">特殊かどうか</param>
        /// <returns>施工パッケージリスト</returns>
        public static IEnumerable<ConstructionPackageData> GetOriginalConstructionPackages(
            IEnumerable<string> priceTableCodes, bool isSpecial)
        {
            // isSpecial only selects the stack type stored on each package; the queries below are
            // identical either way.
            var stackType = isSpecial ? StackType.OriginalSpecialConstructionPackagePriceTable : StackType.OriginalConstructionPackagePriceTable;

            var packages = new List<ConstructionPackageData>();

            using (var ctx = new OriginalPriceTableDbContext())
            {
                foreach (var priceTableCode in priceTableCodes)
                {
                    // A code with no original price table row is skipped, so the result can be
                    // shorter than the input.
                    var priceTable = ctx.OriginalPriceTables
                        .FirstOrDefault(x => x.PriceTableCode == priceTableCode);

                    if (priceTable != null)
                    {
                        // First requires a formula address row for every existing original price
                        // table and throws InvalidOperationException when there is none. That row
                        // supplies the year, month, revision, orderer category and standard
                        // category used to select formula types and formulas.
                        var formulaAddress = ctx.OriginalConstructionPackageFormulaAddress.First(x => x.PriceTableCode == priceTableCode);

                        // The query filters on the formula address's five edition fields, and
                        // ToArray runs it before the Select, so ToFormulaTypeDBEntity is applied
                        // to in-memory rows rather than inside the query.
                        var formulaysTypes = ctx.OriginalConstructionPackageFormulaTypes
                                .Where(x =>
                                    x.ConstructionPackageYear == formulaAddress.ConstructionPackageYear
                                    && x.ConstructionPackageMonth == formulaAddress.ConstructionPackageMonth
                                    && x.ConstructionPackageRevision == formulaAddress.ConstructionPackageRevision
                                    && x.ConstructionPackageOrdererCategoryCode == formulaAddress.ConstructionPackageOrdererCategoryCode
                                    && x.ConstructionPackageStandardCategoryCode == formulaAddress.ConstructionPackageStandardCategoryCode)
                                .ToArray()
                                .Select(x => { return x.ToFormulaTypeDBEntity(); })
                                .ToArray();

                        // Formulas use the same edition filter and in-memory conversion as the
                        // formula types, so both sets always come from the same edition.
                        var formulas = ctx.OriginalConstructionPackageFormulas
                                .Where(x =>
                                    x.ConstructionPackageYear == formulaAddress.ConstructionPackageYear
                                    && x.ConstructionPackageMonth == formulaAddress.ConstructionPackageMonth
                                    && x.ConstructionPackageRevision == formulaAddress.ConstructionPackageRevision
                                    && x.ConstructionPackageOrdererCategoryCode == formulaAddress.ConstructionPackageOrdererCategoryCode
                                    && x.ConstructionPackageStandardCategoryCode == formulaAddress.ConstructionPackageStandardCategoryCode)
                                .ToArray()
                                .Select(x => { return x.ToFormulaDBEntity(); })
                                .ToArray();

                        // Only formula types and formulas are read for original packages; remarks,
                        // aggregates, corrections, conditions, materials, machine and
                        // supplied-goods data are passed as empty arrays.
                        packages.Add(new ConstructionPackageData(
                            stackType, priceTableCode, priceTable, formulaAddress
                            , new ConstructionPackageRemarksDBEntity[0]
                            , new ExpenseKindAggregateSettingDBEntity[0]
                            , new ConstructionPackageToCorrectionDBEntity[0]
                            , formulaysTypes
                            , formulas
                            , new ConstructionPackageConditionExtensionDBEntity[0]
                            , new ConstructionPackageConditionInheritedConditionDBEntity[0]
                            , new ConstructionPackageConditionDisableConditionDBEntity[0]
                            , new ConstructionPackageCorrectionConditionDBEntity[0]
                            , new ConstructionPackageConditionMaterialSelectionDBEntity[0]
                            , new ConstructionPackageFreeLoanMachineSelectionDBEntity[0]
                            , new ConstructionPackageFreeLoanMachineValuationDBEntity[0]
                            , new ConstructionPackageSuppliedGoodsSelectionDBEntity[0]
                            , new ConstructionPackageConditionDeploymentDBEntity[0]));
                    }
                }

                // The list is converted to an array while the context is still open, and it holds
                // only codes that had an original price table row, in input order.
                return packages.ToArray();
            }
        }
    }
}
