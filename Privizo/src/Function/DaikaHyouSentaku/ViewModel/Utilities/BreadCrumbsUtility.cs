/*
 * Rebuilds the breadcrumb bar inside a panel from the screen layers of a ScreenLayerManager. Each
 * layer becomes a flat button that shows the layer's name and carries its stack ID as command
 * parameter, with a " > " text block between neighbouring buttons.
 */
using Privizo.Core.Elements;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel.Utilities
{
	/// <summary>
	/// BreadCrumbsの作成を行うユーティリティークラス
	/// </summary>
	public static class BreadCrumbsUtility
	{
		/// <summary>
		/// BreadCrumbsの作成を行います。
		/// </summary>
		public static void CreateBreadCrumbs(
			Panel stackPanel,
			ScreenLayerManager screenLayerManager)
		{
			// すでに作成されているものは破壊、画面レイヤーを反復的に参照する
			stackPanel.Children.Clear();
			// Separators are added only when the panel already holds a button, so three layers
			// give five children: button, separator, button, separator, button.
			foreach (var item in screenLayerManager.ScreenLayers)
			{
				// ボタンを作成して戻り先を登録
				if (stackPanel.Children.Count > 0)
					stackPanel.Children.Add(new TextBlock { Text = " > ", Margin = new Thickness(0) });
				stackPanel.Children.Add(CreateBreadCrumbsButton(item.GetName(), item.ScreenSourceStackId));
			}
		}

		/// <summary>
		/// BreadCrumbsで利用されているボタンを作成します
		/// </summary>
		/// <param name="content">画面レイヤーが持つ名前</param>
		/// <param name="stackId">画面レイヤーが持つスタックIDを取得</param>
		/// <returns>作成したボタン</returns>
		private static Button CreateBreadCrumbsButton(string content, StackIdElement stackId)
		{
			var button = new Button
			{
				Background = System.Windows.Media.Brushes.Transparent,
				BorderBrush = System.Windows.Media.Brushes.Transparent,
				CommandParameter = stackId,
				Content = content,
				Height = 20,
				Margin = new System.Windows.Thickness(0),
				Padding = new System.Windows.Thickness(0),
				VerticalAlignment = System.Windows.VerticalAlignment.Center
			};
			// The command path has no source, so it resolves against the DataContext the button
			// inherits from the panel. That context must expose RcBreadCrumbs, which receives the
			// stack ID.
			button.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, "RcBreadCrumbs");
			return button;
		}
	}
}
