using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.Function.DataDownload.ViewModel;
using Privizo.Pages.Start.ViewModel;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBFiles;
using Privizo.WebApi;
using Privizo.WebClient;
using Reactive.Bindings;
using Xunit;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Privizo.Tests.Function
{
    public class DataDownloadTests
    {
        /// <summary>A revision of this year is never hidden as old.</summary>
        static readonly string Year = DateTime.Today.Year.ToString();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void AnswerWpf()
        {
            // Mono has no WPF: the one WPF call of the screen (a binding hint for the lists that the
            // worker task fills) is answered by an empty method here, where no list is bound, and
            // the start screen's designer check answers false. Set when the test assembly loads,
            // since Mono keeps a failed load for the whole run. Saved and loaded from its file, since
            // Mono at times aborts when a compiled method resolves a type of a dynamic assembly.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFrameworkAnswers"), AssemblyBuilderAccess.Save, folder);
            var module = builder.DefineDynamicModule("PresentationFrameworkAnswers", "PresentationFrameworkAnswers.dll");
            var type = module.DefineType("System.Windows.Data.BindingOperations", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            type.DefineMethod("EnableCollectionSynchronization", MethodAttributes.Public | MethodAttributes.Static, null, new[] { typeof(System.Collections.IEnumerable), typeof(object) }).GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            var designer = module.DefineType("System.ComponentModel.DesignerProperties", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            var il = designer.DefineMethod("GetIsInDesignMode", MethodAttributes.Public | MethodAttributes.Static, typeof(bool), new[] { typeof(System.Windows.DependencyObject) }).GetILGenerator();
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ret);
            designer.CreateType();
            builder.Save("PresentationFrameworkAnswers.dll");
            var assembly = Assembly.LoadFile(Path.Combine(folder, "PresentationFrameworkAnswers.dll"));
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => args.Name.StartsWith("PresentationFramework,") ? assembly : null;
        }

        /// <summary>
        /// The download screen as the client opens it (its updater configuration, the licences
        /// loaded from an empty key store), its conditions read from the web API stand-in on the
        /// client tests' master database, every item but the machine losses and the items
        /// without conditions unselected.
        /// </summary>
        static DataDownloadViewModel Open(WebApiServer server)
        {
            TestFolder.Reset();
            TestFolder.Execute(Path.Combine(SQLiteConfiguration.InitialUserDirectory, "ProductKey.sqlite"), "CREATE TABLE M_ProductKeys (ProductKey TEXT, LicenseKind INTEGER, PRIMARY KEY (ProductKey));");
            ReactivePropertyScheduler.SetDefault(ImmediateScheduler.Instance);
            var licenses = new LicenseManager();
            licenses.LoadLicense().Wait();
            var config = new ClientUpdaterConfiguration { DatabaseRootDirectory = SQLiteConfiguration.InitialDirectory, WebClientFactory = new WebClientFactory(server.RootUrl), LicenseManager = licenses };
            var screen = new DataDownloadViewModel(config, licenses);
            screen.LoadConditionCommand.ExecuteAsync().Wait();
            screen.ToggleAllExecuteItemSelectedCommand.Execute(false);
            foreach (var item in screen.ExecuteItems.Where(x => x.Name == "機械損料" || x.Name == "条件なし"))
            {
                item.IsSelected.Value = true;
            }
            screen.IsOldConditionVisible.Value = false;
            return screen;
        }

        /// <summary>
        /// The web API stand-in on the client tests' master database, filled with the rows that the
        /// machine losses and the master need.
        /// </summary>
        static WebApiServer Start()
        {
            var connectionString = ConfigurationManager.AppSettings["MariaDB:ConnectionString"];
            using (var connection = new MySqlConnection(connectionString))
            {
                // A revision of this year and one of more than two years ago, one category, one machine, one unit.
                connection.Execute("INSERT IGNORE INTO M_MachineLossYears (MachineLossYear, MachineLossMonth, MachineLossRevision, Enabled) VALUES (@Year, '04', 1, 1), ('2020', '04', 1, 1)", new { Year });
                connection.Execute("INSERT IGNORE INTO M_MachineLossCategories (MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode, MachineLossCategoryName, Enabled) VALUES (@Year, '04', 1, 'C1', 'ブルドーザ', 1)", new { Year });
                connection.Execute("INSERT IGNORE INTO M_MachineLosses (MachineLossYear, MachineLossMonth, MachineLossRevision, MachineLossCategoryCode, MachineLossCode, MachineLossName, Enabled) VALUES (@Year, '04', 1, 'C1', 'M1', 'ブルドーザ 3t', 1)", new { Year });
                connection.Execute("INSERT IGNORE INTO M_Units (Unit, DisplayOrder, Enabled) VALUES ('台', 1, 1)");
            }
            var server = new WebApiServer(5091, connectionString, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            server.Start();
            return server;
        }

        /// <summary>
        /// The screen's button runs each selected item's updaters for its selected, shown
        /// conditions and writes the local master files.
        /// </summary>
        [SQLiteFact]
        public void TheSelectedItemsAreDownloadedIntoTheLocalFiles()
        {
            using (var server = Start())
            {
                var screen = Open(server);

                screen.ExecuteCommand.ExecuteAsync().Wait();

                Assert.Equal("完了しました。", screen.Messages.First().Message);
                string Db(string name) => Path.Combine(SQLiteConfiguration.InitialDirectory, name);
                Assert.Equal("ブルドーザ 3t", TestFolder.Scalar(Db(DBFilePath.GetMachineLoss(Year, "04", 1, "C1")), "SELECT MachineLossName FROM M_MachineLosses"));
                // The revision of more than two years ago is hidden, so not downloaded.
                Assert.Equal(1L, TestFolder.Scalar(Db(DBFilePath.GetMachineLossYears()), "SELECT COUNT(*) FROM M_MachineLossYears"));
                Assert.Equal("台", TestFolder.Scalar(Db(DBFilePath.GetMaster()), "SELECT Unit FROM M_Units"));
                // No valid data licence: nothing is downloaded for a licence.
                Assert.False(File.Exists(Db(DBFilePath.GetLicense())));
            }
        }

        /// <summary>
        /// A download that fails (here the web API is gone after the conditions were read) is
        /// logged, the log shown, and retried after a pause until the user cancels.
        /// </summary>
        [SQLiteFact]
        public void AFailedDownloadIsRetriedUntilCancelled()
        {
            DataDownloadViewModel screen;
            using (var server = Start())
            {
                screen = Open(server);
            }

            var run = screen.ExecuteCommand.ExecuteAsync();
            Assert.True(SpinWait.SpinUntil(() => screen.SelectedTabIndex.Value == 1, 30000));
            screen.CancelCommand.Execute();
            run.Wait();

            Assert.Equal("中断しました。", screen.Messages.First().Message);
            Assert.Contains(screen.Messages, x => x.IsError && x.Message.StartsWith("エラーが出たのでリトライ 1回目"));
        }
    }
}
