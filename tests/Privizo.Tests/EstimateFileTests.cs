/*
 * Checks how an estimate leaves the program and comes back into it: a version 10 file upgraded by
 * PrivizoFileMigration, saving with and without encryption, the XML and zipped CSV exports, and
 * the recent file list. Each test resets the test folder and builds the estimate from
 * Estimate.Open. All file paths go through Path, under ClientTestData beside the test binaries.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Ionic.Zip;
using Microsoft.Practices.Unity;
using Newtonsoft.Json.Linq;
using NLog;
using Privizo.Files;
using Xunit;

namespace Privizo.Tests
{
    public class EstimateFileTests
    {
        static string Path(string name) => System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientTestData", name);

        [SQLiteFact]
        public void AFileOfAnOlderVersionIsUpgradedAndOpens()
        {
            TestFolder.Reset();
            // The current estimate is serialized and parsed so the test can strip it back to what
            // an older file holds.
            var saved = JObject.Parse(PrivizoFile.Serialize(Estimate.Open().Construction));
            Assert.Equal(PrivizoFileMigration.CurrentFileVersion, (int)saved["FileVersion"]);
            Assert.NotEmpty(saved.SelectTokens("$.StackNodes.$values[*]")); // where upgrade 9 looks

            // What a version 10 file lacks: the properties that upgrades 11, 12, 16 and 17 bring.
            saved["FileVersion"] = 10;
            saved["RoundSetting"]["Other"]["IsEnableMultiSundryExpenseRound"].Parent.Remove();
            saved["RoundSetting"]["MarketUnitPrice"].Parent.Remove();
            saved["RoundSetting"]["UnitPriceCorrection"].Parent.Remove();
            // The first object entry of the areas' $values array is taken, and its aggregate list
            // is put back under its older property name with the same value.
            var area = (JObject)saved["Expense"]["ExpenseTargetAreas"]["$values"].First(x => x.Type == JTokenType.Object);
            area.Property("StackExpenseKindAggregateItems").Replace(new JProperty("StackAggregateItems", area["StackExpenseKindAggregateItems"]));
            File.WriteAllText(Path("old.privizo"), saved.ToString());

            var container = new UnityContainer();
            container.RegisterType<ILogger>(new InjectionFactory(x => LogManager.GetLogger("logfile")));
            // The migration is resolved from Unity with an NLog logger registered for ILogger;
            // Result blocks until the upgraded text is ready.
            var text = container.Resolve<PrivizoFileMigration>().Execute(Path("old.privizo")).Result;
            var construction = Estimate.Reopen(PrivizoFile.Deserialize(text), Path("old.privizo"));
            Assert.Equal(new[] { "土工", "砕石" }, Estimate.RowNames(construction));
            // After the upgrade, the removed flag comes back false and the removed settings come
            // back non-null.
            Assert.False(construction.RoundSetting.Other.IsEnableMultiSundryExpenseRound.Value);
            Assert.NotNull(construction.RoundSetting.MarketUnitPrice);
            Assert.NotNull(construction.RoundSetting.UnitPriceCorrection);
            Assert.NotNull(construction.Expense.ExpenseTargetAreas.First().StackExpenseKindAggregateItems);
        }

        [SQLiteFact]
        public void AnEstimateSavedEncryptedOrPlainReadsBack()
        {
            TestFolder.Reset();
            var construction = Estimate.Open().Construction;

            Assert.True(PrivizoFile.Save(construction, Path("encrypted.privizo")));
            // Plain JSON starts with '{', so any other first byte shows the file was not written
            // as plain text.
            Assert.NotEqual((byte)'{', File.ReadAllBytes(Path("encrypted.privizo"))[0]);
            Assert.Equal(Estimate.RowNames(construction), Estimate.RowNames(Estimate.Reopen(PrivizoFile.Load(Path("encrypted.privizo")), Path("encrypted.privizo"))));

            // The program with IsFileEncrypt false in its App.config writes plain JSON.
            var config = Path("plain.config");
            // The copy differs only where the exact text key="IsFileEncrypt" value="true" appears;
            // if the config writes it another way, nothing changes and the plain-file check below
            // fails.
            File.WriteAllText(config, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
                .Replace("key=\"IsFileEncrypt\" value=\"true\"", "key=\"IsFileEncrypt\" value=\"false\""));
            // A new AppDomain reads its own configuration file, so code run there sees
            // IsFileEncrypt false while this domain keeps true.
            var domain = AppDomain.CreateDomain("plain", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // SavePlain runs inside the new domain and builds its own estimate there, so only
                // the written file is shared with this domain.
                domain.DoCallBack(SavePlain);
            }
            finally
            {
                // Unloaded in finally so the domain goes away even when the save throws.
                AppDomain.Unload(domain);
            }
            Assert.StartsWith("{", File.ReadAllText(Path("plain.privizo")));
            Assert.Equal(Estimate.RowNames(construction), Estimate.RowNames(Estimate.Reopen(PrivizoFile.Load(Path("plain.privizo")), Path("plain.privizo"))));
        }

        static void SavePlain()
        {
            // Save reports failure as false; throwing turns that into an exception that fails the
            // DoCallBack call in the test.
            if (!PrivizoFile.Save(Estimate.Open().Construction, Path("plain.privizo")))
            {
                throw new IOException("plain save failed");
            }
        }

        [SQLiteFact]
        public void AnEstimateExportsToJohdekiBestXml()
        {
            TestFolder.Reset();
            App.LoadSettings();
            var manager = Estimate.Open();
            manager.Construction.Expense.CalculateAll();

            Assert.True(JohdekiBestFile.Save(manager.StackManager, Path("export.xml")));

            XNamespace ns = "JYODEKI";
            var xml = XDocument.Load(Path("export.xml"));
            Assert.Equal("テスト工事", xml.Root.Element(ns + "基本情報").Element(ns + "工事名称").Value);
            var heading = xml.Root.Element(ns + "body").Element(ns + "工種分類");
            Assert.Equal("土工", heading.Element(ns + "名称").Value);
            var item = heading.Element(ns + "工種分類");
            Assert.Equal(new[] { "砕石", "2" }, new[] { item.Element(ns + "名称").Value, item.Element(ns + "費目").Value });
        }

        [SQLiteFact]
        public void AnEstimateExportsToAnExtrendMusashiArchiveOfFiveCsvFiles()
        {
            TestFolder.Reset();
            App.LoadSettings();
            var manager = Estimate.Open();
            manager.Construction.Expense.CalculateAll();

            Assert.True(ExtrendMusashiFile.Save(manager.StackManager, Path("export.zip")));

            // Entry names are read as Shift_JIS, and the row text below is decoded with the same
            // encoding.
            using (var zip = ZipFile.Read(Path("export.zip"), new ReadOptions { Encoding = Encoding.GetEncoding("Shift_JIS") }))
            {
                // Names are sorted so the check does not depend on the order of entries in the
                // archive.
                Assert.Equal(new[] { "Header.csv", "TomParam1.csv", "TomParam2.csv", "TomParam3.csv", "TomParam4.csv" }, zip.EntryFileNames.OrderBy(x => x).ToArray());
                var stream = new MemoryStream();
                zip["TomParam2.csv"].ExtractWithPassword(stream, "<ZIP_PASSWORD>");
                var rows = Encoding.GetEncoding("Shift_JIS").GetString(stream.ToArray());
                Assert.Contains("土工", rows);
                Assert.Contains("砕石", rows);
            }
        }

        [SQLiteFact]
        public void TheRecentFileListKeepsSavedEstimatesNewestFirst()
        {
            TestFolder.Reset();
            var expense = Estimate.Open().Construction.Expense;
            App.RpCurrentFilePath.Value = Path("a.privizo");
            // Three saves use the same expense; the path saved is App.RpCurrentFilePath at each
            // call.
            RecentFile.Save(expense);
            App.RpCurrentFilePath.Value = Path("b.privizo");
            RecentFile.Save(expense);
            App.RpCurrentFilePath.Value = Path("b.bak");
            RecentFile.Save(expense);

            // The .bak path is not listed, and b, saved after a, comes first.
            Assert.Equal(new[] { Path("b.privizo"), Path("a.privizo") }, RecentFile.GetAll().Select(x => x.FilePath).ToArray());

            RecentFile.Remove(Path("b.privizo"));
            Assert.Equal(new[] { Path("a.privizo") }, RecentFile.GetAll().Select(x => x.FilePath).ToArray());
        }
    }
}
