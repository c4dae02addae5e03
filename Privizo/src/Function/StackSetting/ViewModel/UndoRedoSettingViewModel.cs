/*
 * Sets how many steps the undo history keeps. The new length is applied to the live history and
 * also stored in Privizo.exe.config.
 */
using Reactive.Bindings;
using Privizo.Core.UndoRedo;
using Privizo.Types;

namespace Privizo.Function.StackSetting.ViewModel
{
	public class UndoRedoSettingViewModel : AbstractSettingViewModel
	{
		public override string Title => "ヒストリー";

		public ReactivePropertySlim<int> RpUndoRedoLength { get; } = new ReactivePropertySlim<int>();

		protected override void InitializeInternal()
		{
			RpUndoRedoLength.Value = UndoRedo.PrivizoUndoRedoHistory.UndoRedoLength.Value;
		}

		public override bool Validate()
		{
			return true;
		}

		public override bool IsUpdateTarget()
		{
			return UndoRedo.PrivizoUndoRedoHistory.UndoRedoLength.Value != RpUndoRedoLength.Value;
		}

		public override void Save()
		{
			// The history is initialized with the current view type and the displayed and selected
			// stack ids before the new length is set.
			UndoRedo.UndoRedoInitialize(Core.CoreContext.Construction.DocumentViewType.DocumentViewType.Value, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value);
			UndoRedo.SetUndoRedoLength(RpUndoRedoLength.Value);
			System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(
				new System.Configuration.ExeConfigurationFileMap { ExeConfigFilename = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Privizo.exe.config") },
				System.Configuration.ConfigurationUserLevel.None);

			// The key must already exist in appSettings, because the indexer returns null for an
			// unknown key.
			config.AppSettings.Settings["Core:UndoRedoLength"].Value = RpUndoRedoLength.Value.ToString();

			// 指定した名前で保存
			config.Save();
		}
	}
}
