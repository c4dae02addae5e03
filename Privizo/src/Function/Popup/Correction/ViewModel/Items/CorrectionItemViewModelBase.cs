/*
 * Holds the state shared by every correction item view model: the bound correction content, its
 * name, the selection, fixed, company-specified and site-closing flags, and the border brush. It
 * also holds the baseline and undo fields that subclasses fill in their UpdateStartUndo and
 * UpdateExitUndo overrides. IsPopup decides whether those overrides record undo transactions or
 * only set IsChanged.
 */
using System.Linq;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Types;
using System;
using System.Windows;
using System.Windows.Media;

namespace Privizo.Function.Popup.Correction.ViewModel.Items
{
	/// <summary>
	/// 補正項目ViewModel基本クラス
	/// </summary>
	internal abstract class CorrectionItemViewModelBase : BindableBase
	{
		/// <summary>
		/// UNDO設定を開始する
		/// </summary>
		public abstract void UpdateStartUndo();

		/// <summary>
		/// UNDO設定を終了する
		/// </summary>
		public abstract void UpdateExitUndo();

		/// <summary>
		/// 補正表示内容
		/// </summary>
		public ReactiveProperty<CorrectionDetailViewModel> RpContent { get; } = new ReactiveProperty<CorrectionDetailViewModel>();

		/// <summary>
		/// 補正名
		/// </summary>
		public ReactivePropertySlim<string> RpName { get; } = new ReactivePropertySlim<string>();

		/// <summary>
		/// 選択チェック状態
		/// </summary>
		public ReactiveProperty<bool> RpSelect { get; } = new ReactiveProperty<bool>();

		/// <summary>
		/// 裏面補正状態
		/// </summary>
		public ReactivePropertySlim<bool> RpFixed { get; } = new ReactivePropertySlim<bool>();

		/// <summary>
		/// 描画枠色
		/// </summary>
		public ReactivePropertySlim<Brush> RpBorderColor { get; } = new ReactivePropertySlim<Brush>();

		/// <summary>
		/// ポップアップ表示かどうか。
		/// </summary>
		public bool IsPopup { get; set; }

		/// <summary>
		/// 前回表示データに対して、ポップアップ終了時に値に変更点があるかどうか。
		/// </summary>
		public bool IsChanged { get; set; }

		/// <summary>
		///	当社指定をすべての項目に持たせます
		/// 発注者指定チェック状態
		/// </summary>
		public ReactivePropertySlim<bool> RpIsInvalid { get; } = new ReactivePropertySlim<bool>();
		/// <summary>
		/// 現場閉所補正かどうか
		/// </summary>
		public ReactivePropertySlim<bool> RpIsSiteClosingCorrection { get; } = new ReactivePropertySlim<bool>();

		/// <summary>
		/// 初期選択チェック状態
		/// </summary>
		protected bool InitialSelect { get; set; }
		/// <summary>
		/// 初期当社指定チェック状態
		/// </summary>
		protected bool InitialInvalidSelect { get; set; }

		/// <summary>
		/// 変更を元に戻す、を実行可能かどうかの判定に必要になるので、値を保持しておく。
		/// Undoを利用するために、開いた時のトランザクションの値を変数に持たせておく。
		/// </summary>
		protected Guid? UndoRedoTransactionId { get; set; } = null;
		/// <summary>
		/// Display and selected stack IDs captured when an undo transaction starts, handed to the
		/// undo record as the before state when it closes.
		/// </summary>
		protected StackIdElement UndoRedoBeforeDisplayStackIdValue { get; set; }
		protected StackIdElement UndoRedoBeforeSelectedStackIdValue { get; set; }

		/// <summary>
		/// 枠にフォーカスできるかどうか。
		/// </summary>
		public ReactivePropertySlim<bool> RpFirstBorderFocusable { get; set; } = new ReactivePropertySlim<bool>(false);

		/// <summary>
		/// 名称補正名を取得する
		/// </summary>
		/// <returns>名称補正名</returns>
		protected string GetName()
		{
			var correctinoItemMasterData = CoreContext.Construction.DynamicMasterData.CorrectionMasterData;
			// Returns the master correction name whose code equals the content's code. An unset
			// content, a missing correction list or no match all give an empty string.
			return correctinoItemMasterData.Corrections?.
				FirstOrDefault(x => x.CorrectionCode.Value == (this.RpContent.Value?.CorrectionCode ?? string.Empty))
				?.CorrectionName.Value ?? string.Empty;
		}

		/// <summary>
		/// 選択行の描画枠線色設定
		/// </summary>
		protected void SetBorderColor()
		{
			// A blue border marks an item whose correction is fixed by context, and every other
			// item gets a transparent border. RpContent must already hold a value here.
			this.RpBorderColor.Value = this.RpContent.Value.Correction.IsFixedByContext.Value ? Brushes.Blue : Brushes.Transparent;
		}
	}
}
