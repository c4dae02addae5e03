/*
 * Brings an older construction file up to the current format by editing its JSON tree before it is
 * deserialized. When the type loads, reflection collects every non-public instance method named
 * Upgrade followed by digits and takes the digits as its version. The highest of these becomes
 * CurrentFileVersion, which PrivizoFile writes into new files. Each instance binds those methods
 * to itself. Execute loads the file, reads its stored version, runs the newer upgrades in
 * ascending order on the same JObject, and returns the result as JSON text. Each upgrade only adds
 * properties that are absent, so running it on data that already has them changes nothing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Privizo.Common.Serializers.Json;
using Privizo.Core.Entities;
using Privizo.Core.Entities.RoundSetting;
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using Privizo.Core.Entities.Expenses;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Interfaces;

namespace Privizo.Files
{
    public class PrivizoFileMigration
    {
        /// <summary>
        /// Injected by the Unity container as a property; it must be set before Execute reaches an
        /// upgrade, since every upgrade logs through it.
        /// </summary>
        [Dependency]
        public ILogger Logger { get; set; }
        /// <summary>
        /// Matches whole names only: Upgrade17 yields version 17, while a name with extra text
        /// after the digits is ignored.
        /// </summary>
        static readonly Regex MethodNameRegex = new Regex(@"^Upgrade(?<Version>\d+)$", RegexOptions.Compiled);
        /// <summary>
        /// Built once per type from the methods found on this class; with the upgrades present the
        /// versions are 9, 11, 12, 16, 17 and 20.
        /// </summary>
        static System.Collections.Generic.IList<(MethodInfo, int)> UpgradeMethods =
            typeof(PrivizoFileMigration)
                .GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .Select(m => (m, match: MethodNameRegex.Match(m.Name)))
                .Where(a => a.match.Success)
                .Select(a => (a.m, int.Parse(a.match.Groups["Version"].Value)))
                .ToArray();

        /// <summary>
        /// With those methods this is 20; adding an Upgrade method with a higher number raises the
        /// version written by PrivizoFile.Serialize.
        /// </summary>
        public static readonly int CurrentFileVersion = UpgradeMethods.Max(x => x.Item2);
        readonly UpgradeMethod[] upgrades;
        public PrivizoFileMigration()
        {
            // MethodInfo.Invoke wraps an exception thrown inside an upgrade in a
            // TargetInvocationException, which is what Execute's inner catch receives.
            upgrades = UpgradeMethods.Select(um =>
                new UpgradeMethod(x => um.Item1.Invoke(this, new object[] { x }), um.Item2)).ToArray();
        }

        /// <summary>
        /// Pairs a bound upgrade delegate with the version it produces.
        /// </summary>
        private class UpgradeMethod
        {
            public UpgradeMethod(Action<JObject> execute, int version)
            {
                Execute = execute;
                Version = version;
            }

            public Action<JObject> Execute { get; }
            public int Version { get; }
        }
        /// <summary>
        /// Sculdファイルを必要があれば上位バージョンの形式に変換した上で、文字列で返す
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public Task<string> Execute(string filePath) => Task.Run(() =>
        {
            // Runs on the thread pool; the returned string is not written back, so saving the
            // upgraded data is left to the caller.
            try
            {
                var jobj = JObject.Parse(PrivizoFile.LoadText(filePath));
                int fileVersion = PrivizoFile.ReadVersion(jobj);
                // Only versions above the stored one run, in ascending order. A file at version 12
                // gets Upgrade16, Upgrade17 and Upgrade20 applied to the same tree in turn, while
                // a file already at 20 gets none and is just re-serialized.
                foreach (var upgrade in upgrades.Where(x => x.Version > fileVersion).OrderBy(x => x.Version))
                {
                    Logger.Info($"Sculdファイル更新 開始 バージョン={upgrade.Version}");
                    try
                    {
                        upgrade.Execute(jobj);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"Sculdファイル更新 Sculdファイルアップグレードエラー");
                        // The failing target version is kept in the message; this exception is
                        // then caught by the outer handler below and wrapped again.
                        throw new PrivizoFileMigrationException($"Sculdファイルの{upgrade.Version}へのアップグレードに失敗しました。", e);
                    }
                }
                return JsonConvert.SerializeObject(jobj, JsonSettings.Default);
            }
            catch (Exception e)
            {
                // Every failure, whether a parse error, an unreadable version or a failed upgrade,
                // surfaces as this exception with the cause as its inner exception.
                throw new PrivizoFileMigrationException("想定されていないファイル形式です。", e);
            }
        });
        /// <summary>
        /// Property values in this format are objects holding a Value member, so defaults are
        /// written as {"Value": true} rather than bare booleans.
        /// </summary>
        void Upgrade9(JObject jobj)
        {
            /*
             * Privizo.Core.Entities.ConditionEntityを対象にIsSelectedを検索し、falseならばそのまま変更せず、nullならばtrueを代入する
             * Privizo.Core.Entities.Stack.YardstickStackEntity
             * Privizo.Core.Entities.Stack.MachineOperationStackEntity
             * Privizo.Core.Entities.Stack.ConstructionPackageStackEntity
             * それぞれIsDescendantsHasConditions（条件附きの孫のイグジスト）を検索し、nullかつIsRootPriceTableがtrueならtrueを代入する
             * IsRootPriceTableの後にプロパティ追加したのでtrue
             */
            foreach (var condition in jobj.SelectTokens(@"$.StackNodes.$values..[?(@.$type=='Privizo.Core.Entities.ConditionEntity, Privizo.Core')]"))
            {
                if (condition["IsSelected"] == null)
                {
                    condition["IsSelected"] = new JObject { ["Value"] = true };
                }
            }
            foreach (var stack in jobj.SelectTokens(@"$.StackNodes.$values..[?(@.$type=='Privizo.Core.Entities.Stack.YardstickStackEntity, Privizo.Core'|| @.$type=='Privizo.Core.Entities.Stack.MachineOperationStackEntity, Privizo.Core'|| @.$type=='Privizo.Core.Entities.Stack.ConstructionPackageStackEntity, Privizo.Core')]"))
            {
                // IsRootPriceTable is read without a check, so a stack lacking it makes this line
                // throw and the whole migration fail; when it is false the new property stays
                // absent.
                if (stack["IsDescendantsHasConditions"] == null && (bool)stack["IsRootPriceTable"]["Value"])
                {
                    stack["IsDescendantsHasConditions"] = new JObject { ["Value"] = true };
                }
            }
        }
        void Upgrade11(JObject jobj)
        {
            // SelectToken expects a single match anywhere in the tree. With no
            // OtherRoundSettingEntity it returns null and the next line throws, and Json.NET
            // itself throws if several objects match.
            JToken othersRoundSetting = jobj.SelectToken("$..[?(@.$type == 'Privizo.Core.Entities.RoundSetting.OtherRoundSettingEntity, Privizo.Core')]");
            if (othersRoundSetting["IsEnableMultiSundryExpenseRound"] != null)
            {
                return;
            }
            // The default is written in the same {"Value": ...} form used by Upgrade9.
            othersRoundSetting["IsEnableMultiSundryExpenseRound"] = new JObject { ["Value"] = false };
        }
        void Upgrade12(JObject jobj)
        {
            /*
                $..[?(@.$type == 'Privizo.Core.Entities.RoundSetting.RoundSettingEntity, Privizo.Core')]
                を対象とし、
                既に　"MarketUnitPrice" プロパティが存在する場合は何もせずそのまま処理を抜ける。
                MarketUnitPriceRoundSettingEntity 生成してシリアライズして追加している。
             */
            JToken marketUnitPrice = jobj.SelectToken("$..[?(@.$type == 'Privizo.Core.Entities.RoundSetting.RoundSettingEntity, Privizo.Core')]");
            // A default MarketUnitPriceRoundSettingEntity is serialized and parsed back into a
            // JObject so it can be grafted into the tree.
            if (marketUnitPrice["MarketUnitPrice"] == null)
            {
                var marketUnitPriceEntity = new MarketUnitPriceRoundSettingEntity();
                var jsonSetting = Common.Serializers.Json.JsonSettings.CreateDefault();  // 変換設定を生成して
                jsonSetting.PreserveReferencesHandling = PreserveReferencesHandling.None;  //$refを抑止する
                // Without $id/$ref, the graft carries no reference ids numbered apart from the
                // rest of the file, which could otherwise clash with ids already in it.
                JObject jobj2 = JObject.Parse(JsonConvert.SerializeObject(marketUnitPriceEntity, jsonSetting));
                marketUnitPrice["MarketUnitPrice"] = jobj2;
            }
        }
        void Upgrade16(JObject jobj)
        {
            /*
                $..[?(@.$type == 'Privizo.Core.Entities.RoundSetting.RoundSettingEntity, Privizo.Core')]
                を対象とする。UnitPriceCorrection要素が存在する場合は何もしない。
                存在しない場合
                    UnitPriceCorrectionRoundSettingEntity 生成してシリアライズして追加する。対象がRoundSettingEntityで
                    あることに注意
                    JsonSerializerSettings の PreserveReferencesHandling  は None で生成して参照を生成させない
             */
            JToken unitPriceCorrection = jobj.SelectToken("$..[?(@.$type == 'Privizo.Core.Entities.RoundSetting.RoundSettingEntity, Privizo.Core')]");
            // Same graft as Upgrade12, using a default UnitPriceCorrectionRoundSettingEntity; it
            // likewise relies on a single RoundSettingEntity being found.
            if (unitPriceCorrection["UnitPriceCorrection"] == null)
            {
                var unitPriceCorrectionEntity = new UnitPriceCorrectionRoundSettingEntity();
                var jsonSetting = Common.Serializers.Json.JsonSettings.CreateDefault();
                jsonSetting.PreserveReferencesHandling = PreserveReferencesHandling.None;
                JObject jobj2 = JObject.Parse(JsonConvert.SerializeObject(unitPriceCorrectionEntity, jsonSetting));
                unitPriceCorrection["UnitPriceCorrection"] = jobj2;
            }

        }
        
        /// <summary>
        /// 「集計特殊」を追加するにあたって、バージョン17へのアップグレードを実施する。
        /// </summary>
        /// <param name="jobj"></param>
        void Upgrade17(JObject jobj)
        {
            /*  $..[?(@.$type == 'Privizo.Core.Entities.Expenses.ExpenseTargetAreaEntity, Privizo.Core')]
             *  を対象とする。
             *   StackExpenseKindAggregateItems が存在する場合は何もしない。
             *  存在しないし、StackAggregateItemsが存在する場合
             *   　   StackExpenseKindAggregateItems の属性に StackAggregateItems値を入力する。属性名が違うだけ。
             */
            var eteE = jobj.SelectTokens("$..[?(@.$type == 'Privizo.Core.Entities.Expenses.ExpenseTargetAreaEntity, Privizo.Core')]");
            // Every ExpenseTargetAreaEntity is visited, unlike the single-token searches in
            // Upgrade11, Upgrade12 and Upgrade16.
            foreach (var ete in eteE)
            {
                if (ete["StackExpenseKindAggregateItems"] == null && ete["StackAggregateItems"] != null)
                {
                    // Items are read as StackExpenseKindAggregateItemEntity and reserialized, so
                    // only the property name changes; StackAggregateItems itself is left in the
                    // object.
                    var seE = JsonConvert.DeserializeObject<System.Collections.Generic.IEnumerable<StackExpenseKindAggregateItemEntity>>(ete["StackAggregateItems"].ToString());
                    var jsonSetting = JsonSettings.CreateDefault();
                    jsonSetting.PreserveReferencesHandling = PreserveReferencesHandling.None;
                    var jobj2 = JObject.Parse(JsonConvert.SerializeObject(seE, jsonSetting));
                    ete["StackExpenseKindAggregateItems"] = jobj2;
                }
            }

        }
        void Upgrade20(JObject jobj)
        {
            /*
             * ClassificationPDFSourceEntity
             * { "$type":"Privizo.Core.Entities.PDFSource.ClassificationPDFSourceEntity, Privizo.Core",
                 PriceTableTitleEntity : {……}
             */
            var tokens = jobj.SelectTokens("$..[?(@.$type == 'Privizo.Core.Entities.PDFSource.ClassificationPDFSourceEntity, Privizo.Core')]");
            foreach (var token in tokens)
            {
                if (token["DaikahyouEntity"] == null && token["PriceTableTitleEntity"] != null)
                {
#pragma warning disable CS0618 // 型またはメンバーが旧型式です
                    // The DaikahyouEntity constructor is marked obsolete, so the warning is
                    // suppressed only around this call. The classification form gets the title and
                    // a null second argument.
                    var daikahyouEntity = new DaikahyouEntity(
                        JsonConvert.DeserializeObject<PriceTableTitleEntity>(token["PriceTableTitleEntity"].ToString()), null);
#pragma warning restore CS0618 // 型またはメンバーが旧型式です

                    var jsonSetting = Common.Serializers.Json.JsonSettings.CreateDefault();
                    jsonSetting.PreserveReferencesHandling = PreserveReferencesHandling.None;
                    JObject jobj2 = JObject.Parse(JsonConvert.SerializeObject(daikahyouEntity, jsonSetting));
                    token["DaikahyouEntity"] = jobj2;
                }
            }
            /*
             * PriceTablePDFSourceEntity : 単価関連
             * {  "$type":"Privizo.Core.Entities.PDFSource.PriceTablePDFSourceEntity, Privizo.Core",
                 "GridContentsCoreEntity": {……},
                 "PriceTableTitleEntity2": { "$type":"Privizo.Core.Entities.PriceTable.PriceTableTitleEntity2, Privizo.Core",……},
                 "PriceTableLayoutType":"FreeForm",
                 "InheritsSource":false,
                 "CrossReferenceSource":"Aggregate",
               }
               "GridContentsCoreFromParent"が存在しない場合は、GridContentsCoreEntityをセット
               "DaikahyouEntity"が存在しない場合は、PriceTableTitleEntityとChildPDFSourcesから生成してセット
               */
            tokens = jobj.SelectTokens("$..[?(@.$type == 'Privizo.Core.Entities.PDFSource.PriceTablePDFSourceEntity, Privizo.Core')]");
            foreach (var token in tokens)
            {
                // The copy is made only when the old GridContentsCoreEntity deserializes to an
                // object; otherwise GridContentsCoreFromParent stays unset.
                if (token["GridContentsCoreFromParent"] == null && token["GridContentsCoreEntity"] != null)
                {
                    var entity = JsonConvert.DeserializeObject<GridContentsCoreEntity>(token["GridContentsCoreEntity"].ToString());
                    if (entity != null)
                    {
                        var jsonSetting = Common.Serializers.Json.JsonSettings.CreateDefault();
                        jsonSetting.PreserveReferencesHandling = PreserveReferencesHandling.None;
                        JObject jobj2 = JObject.Parse(JsonConvert.SerializeObject(entity, jsonSetting));
                        token["GridContentsCoreFromParent"] = jobj2;
                    }
                }
                if (token["DaikahyouEntity"] == null)
                {
                    // Built when either source exists: a missing title becomes null, missing
                    // ChildPDFSources become an empty list, and conditions and branch numbers
                    // always start empty.
                    if (token["PriceTableTitleEntity"] != null || token["ChildPDFSources"] != null)
                    {
                        var priceTableTitleEntity = token["PriceTableTitleEntity"] != null
                        ? JsonConvert.DeserializeObject<PriceTableTitleEntity>(token["PriceTableTitleEntity"].ToString())
                        : null;
                        var newentity = new DaikahyouEntity(
                                priceTableTitleEntity,
                                new GridContentsEntity(
                                    token["ChildPDFSources"] != null
                                    ? JsonConvert.DeserializeObject<System.Collections.Generic.IEnumerable<IGridContentsCoreEntity>>(token["ChildPDFSources"].ToString())
                                    : Enumerable.Empty<IGridContentsCoreEntity>(),
                                    Enumerable.Empty<PDFConditionEntity>(),
                                    Enumerable.Empty<BranchNumberEntity>()));
                        var jsonSetting = Common.Serializers.Json.JsonSettings.CreateDefault();
                        jsonSetting.PreserveReferencesHandling = PreserveReferencesHandling.None;
                        // Serialized without references like the round-setting grafts, then stored
                        // under DaikahyouEntity.
                        JObject jobj2 = JObject.Parse(JsonConvert.SerializeObject(newentity, jsonSetting));
                        token["DaikahyouEntity"] = jobj2;
                    }
                }
            }
            /*
             * UnitPricePDFSourceEntity
             * {"$type":"Privizo.Core.Entities.PDFSource.UnitPricePDFSourceEntity, Privizo.Core",
             *   "GridContentsCoreEntity": {……},
             *    }
             */
            tokens = jobj.SelectTokens("$..[?(@.$type == 'Privizo.Core.Entities.PDFSource.UnitPricePDFSourceEntity, Privizo.Core')]");
            foreach (var token in tokens)
            {
                // Same copy as for PriceTablePDFSourceEntity; unit price sources get no
                // DaikahyouEntity.
                if (token["GridContentsCoreFromParent"] == null && token["GridContentsCoreEntity"] != null)
                {
                    var entity = JsonConvert.DeserializeObject<GridContentsCoreEntity>(token["GridContentsCoreEntity"].ToString());
                    if (entity != null)
                    {
                        var jsonSetting = Common.Serializers.Json.JsonSettings.CreateDefault();
                        jsonSetting.PreserveReferencesHandling = PreserveReferencesHandling.None;
                        JObject jobj2 = JObject.Parse(JsonConvert.SerializeObject(entity, jsonSetting));
                        token["GridContentsCoreFromParent"] = jobj2;
                    }
                }
            }
            /*
             * RegistrationUnitPricePDFSourceEntity
             * {"$type":"Privizo.Core.Entities.PDFSource.RegistrationUnitPricePDFSourceEntity, Privizo.Core",
             *   "GridContentsCoreEntity": {……},
             *    }
             */
            tokens = jobj.SelectTokens("$..[?(@.$type == 'Privizo.Core.Entities.PDFSource.RegistrationUnitPricePDFSourceEntity, Privizo.Core')]");
            foreach (var token in tokens)
            {
                // Registration unit price sources get the same GridContentsCoreFromParent copy.
                if (token["GridContentsCoreFromParent"] == null && token["GridContentsCoreEntity"] != null)
                {
                    var entity = JsonConvert.DeserializeObject<GridContentsCoreEntity>(token["GridContentsCoreEntity"].ToString());
                    if (entity != null)
                    {
                        var jsonSetting = Common.Serializers.Json.JsonSettings.CreateDefault();
                        jsonSetting.PreserveReferencesHandling = PreserveReferencesHandling.None;
                        JObject jobj2 = JObject.Parse(JsonConvert.SerializeObject(entity, jsonSetting));
                        token["GridContentsCoreFromParent"] = jobj2;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the string "0" when SiteClosingSection is absent and leaves any present value
        /// alone.
        /// </summary>
        internal static void SetDefaultSiteClosingSection(JToken token)
        {
            if (token["SiteClosingSection"] == null)
            {
                token["SiteClosingSection"] = "0";
            }
        }

        /// <summary>
        /// Maps 1 to "D8", 2 to "D7" and 3 to "D6"; any other value, including 0, throws a plain
        /// Exception.
        /// </summary>
        internal static string ToAccomplishSequenceCode(short accomplishSequence)
        {
            switch (accomplishSequence)
            {
                case 1:
                    return "D8";
                case 2:
                    return "D7";
                case 3:
                    return "D6";
                default:
                    throw new Exception();
            }
        }

    }
}
