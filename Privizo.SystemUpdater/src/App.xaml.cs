/*
 * Waits for a given process to exit, runs an installer silently and waits for it, then restarts a
 * program with its argument string. The steps run in order on a worker thread while the window is
 * shown, and an exception stops the remaining steps, is logged and shown in a message box. The
 * application shuts down either way.
 */
using NLog;
using Privizo.SystemUpdater.Views;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Privizo.SystemUpdater
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		public static Logger Logger = LogManager.GetCurrentClassLogger();

		protected override async void OnStartup(StartupEventArgs e)
		{
			// Expected order is process ID, installer path, executable path and argument string;
			// any other count ends the run.
			if (e.Args.Count() != 4)
			{
				Logger.Info($"起動引数の数が一致しません。 Count:{e.Args.Count()}");
				Shutdown();
				return;
			}

			var processId = int.Parse(e.Args.ElementAt(0));
			var installerPath = e.Args.ElementAt(1);
			var exePath = e.Args.ElementAt(2);
			var arguments = e.Args.ElementAt(3);
			Logger.Info($"アップデート開始 ProcessId: {processId}, InstallerPath: {installerPath}, ExePath: {exePath}, Arguments: {arguments}");

			var mainView = new MainView();
			mainView.Show();

			try
			{
				await Task.Run(() =>
				{
					Logger.Info("呼出し元終了待ち");
					ProcessWaitForExit(processId);
					Logger.Info("インストーラ実行");
					Install(installerPath);
					Logger.Info("呼出し元起動");
					Execute(exePath, arguments);
					Logger.Info("アップデート終了");
				});
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "例外");
				MessageBox.Show("エラーが発生しました。システム管理者に以下の内容を報告してください。\r\nエラーメッセージ：" + ex.Message, "Privizo SystemUpdater", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			finally
			{
				Shutdown();
			}
		}

		void ProcessWaitForExit(int processId)
		{
			try
			{
				// GetProcessById throws ArgumentException when no such process runs, for example
				// when the caller has already exited, so the wait is skipped.
				var proc = Process.GetProcessById(processId);
				proc.WaitForExit();
			}
			catch (ArgumentException) { }
		}

		void Install(string installerPath)
		{
			if (!File.Exists(installerPath))
			{
				throw new Exception("インストーラが見つかりません。" + installerPath);
			}
			using (var proc = Process.Start(installerPath, "/VERYSILENT /SP-"))
			{
				proc.WaitForExit();
			}
		}

		void Execute(string exePath, string exeArguments)
		{
			if (!File.Exists(exePath))
			{
				throw new Exception("EXEが見つかりません。" + exePath);
			}
			// Not waited on: the updater shuts down once the program has started. The file to open
			// goes back as one quoted argument, since its path may hold spaces.
			Process.Start(exePath, string.IsNullOrEmpty(exeArguments) ? exeArguments : "\"" + exeArguments + "\"");
		}
	}
}
