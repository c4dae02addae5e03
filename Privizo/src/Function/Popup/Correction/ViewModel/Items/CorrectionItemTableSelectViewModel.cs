/*
 * Shows one table-type correction item: it builds a column-by-row grid of master-data cells for
 * the item's correction code, and it restores the entry's saved checkbox, company-specified flag
 * and chosen cell. Each later change is then pushed back into the bound content. Every change
 * handler wraps its write in UpdateStartUndo and UpdateExitUndo. Outside popup mode these record
 * an undo transaction holding the display and selected stack IDs before and after the change. In
 * popup mode they only compare against the restored values to set IsChanged. Reloading content
 * detaches the handlers, so restored values are not treated as edits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Function.Popup.Correction.Model;
using Privizo.Types;

namespace Privizo.Function.Popup.Correction.ViewModel.Items
{
	/// <summary>
	/// 補正項目（表入力）ViewModel
	/// </summary>
	internal class CorrectionItemTableSelectViewModel : CorrectionItemViewModelBase
	{
		/// <summary>
		/// 選択補正値
		/// </summary>
		public ReactiveProperty<CorrectionCellValue> RpSelectedCell { get; } = new ReactiveProperty<CorrectionCellValue>();

		/// <summary>
		/// 補正文字列
		/// </summary>
		public ReactiveProperty<string> RpHoseiTextValue { get; } = new ReactiveProperty<string>();

		/// <summary>
		/// セルデータテーブル
		/// </summary>
		public CorrectionCellValue[,] CellTable { get; private set; } = null;

		/// <summary>
		/// 初期補正文字列
		/// </summary>
		private string InitialHoseiText { get; set; } = string.Empty;

		/// <summary>
		/// 初期選択セル
		/// </summary>
		private string InitialCell { get; set; } = string.Empty;

		public CorrectionItemTableSelectViewModel()
		{
			this.RpContent.PropertyChanged += this.RpContent_PropertyChanged;
		}

		/// <summary>
		/// 内容が変更されたときの処理
		/// </summary>
		/// <param name="sender">イベントソースオブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		void RpContent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// イベントをオフ
			RpSelect.PropertyChanged -= this.RpSelect_PropertyChanged;
			// Detaching all three handlers first means the values RestoreInput assigns below do
			// not open undo transactions or write back into the content they were just read from.
			this.RpSelectedCell.PropertyChanged -= this.RpSelectedCell_PropertyChanged;
			this.RpIsInvalid.PropertyChanged -= this.RpIsInvalid_PropertyChanged;

			// 更新値を反映する
			this.RpName.Value = this.GetName();
			// The table is rebuilt before RestoreInput, so the grid matches the new content's
			// correction code by the time the selected cell is restored.
			this.CreateTableData();
			this.RestoreInput();

			// イベントオン
			RpSelect.PropertyChanged += this.RpSelect_PropertyChanged;
			// Handlers are reattached only after restoring, so from here on only user changes
			// reach ApplyValues.
			this.RpSelectedCell.PropertyChanged += this.RpSelectedCell_PropertyChanged;
			this.RpIsInvalid.PropertyChanged += this.RpIsInvalid_PropertyChanged;
		}

		/// <summary>
		/// 選択の状態が変更されたときの処理
		/// </summary>
		/// <param name="sender">イベントソースオブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		void RpSelect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Each handler keeps the same order: open the undo transaction, copy the UI value into
			// the content, call ApplyValues, then close. UpdateExitUndo relies on the transaction
			// ID and stack IDs that UpdateStartUndo set.
			this.UpdateStartUndo();
			this.RpContent.Value.IsSelected = this.RpSelect.Value;
			this.RpContent.Value.ApplyValues();
			this.UpdateExitUndo();
		}

		/// <summary>
		/// 表パターンの補正値が変更されたときの処理
		/// </summary>
		/// <param name="sender">イベントソースオブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		void RpSelectedCell_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			this.UpdateStartUndo();
			if (this.RpSelectedCell.Value != null)
			{
				// Both the cell reference and its value are stored. The display text is
				// re-rendered from the value, so a cell value of " 1.5" shows as "1.5".
				this.RpContent.Value.Cell = this.RpSelectedCell.Value.Cell;
				this.RpContent.Value.InputValue = this.RpSelectedCell.Value.CellValue;
				this.RpHoseiTextValue.Value = this.CreateTextForView(this.RpSelectedCell.Value.CellValue);
			}
			else
			{
				// Clearing the selection empties the reference, the value and the display text.
				this.RpContent.Value.Cell = string.Empty;
				this.RpContent.Value.InputValue = string.Empty;
				this.RpHoseiTextValue.Value = this.CreateTextForView(string.Empty);
			}
			this.RpContent.Value.ApplyValues();
			this.UpdateExitUndo();
		}

		/// <summary>
		/// 当社指定ステータスが変更されたときの処理
		/// </summary>
		/// <param name="sender">イベントソースオブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		void RpIsInvalid_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			this.UpdateStartUndo();
			this.RpContent.Value.IsInvalid = this.RpIsInvalid.Value;
			this.RpContent.Value.ApplyValues();
			// RpFixed is read back only after ApplyValues, so it shows the fixed state as
			// ApplyValues leaves it.
			this.RpFixed.Value = this.RpContent.Value.IsFixed;
			this.UpdateExitUndo();
		}

		/// <summary>
		/// 補正表の選択セルの補正表データを作成
		/// </summary>
		private void CreateTableData()
		{
			// セルを生成
			var masterData = CoreContext.Construction.DynamicMasterData.CorrectionMasterData;
			// Only master rows whose correction code equals the content's correction code are
			// used.
			var items = masterData.CorrectionTableSelectionValues;

			// A reference such as "B12" splits into the letters "B", which become the row key, and
			// the digits 12, which become the column key. int.Parse throws FormatException for a
			// reference with no trailing digits.
			var regAlphabet = @"^[a-zA-Z]+";
			var regNumeric = @"[0-9]+$";

			// 補正表の補正値マスタシートのデータを補正コードにより抽出して、列と行でセットする
			var ret = items.Where(
				x => x.CorrectionCode.Value == this.RpContent.Value.Correction.CorrectionCode.Value)
				.Select(x =>
					(
						x,
						int.Parse(Regex.Match(x.Cell.Value, regNumeric).Value),
						Regex.Match(x.Cell.Value, regAlphabet).Value
					)).OrderBy(x => x.Item2).ThenBy(x => x.Item3).ToArray();

			// Columns and rows are the counts of distinct digit parts and letter parts. For cells
			// A1, B1, A2 and B2, sorting by number then letter gives A1, B1, A2, B2, so col is 2
			// and row is 2. The grid fills as [0,0]=A1, [0,1]=B1, [1,0]=A2, [1,1]=B2.
			int col = ret.Select(x => x.Item2).GroupBy(a => a).Count(); // 列数
			int row = ret.Select(x => x.Item3).GroupBy(a => a).Count(); // 行数

			// With no matching master rows the method returns early, and CellTable keeps its
			// previous value, which is null until a table has been built.
			if (col == 0 || row == 0)
			{
				// 補正表データ有りの場合のみ実行する
				return;
			}

			this.CellTable = new CorrectionCellValue[col, row];

			// Filling relies on the sorted order: each column index takes the next row-count
			// items, so the grid lines up only when every letter appears with every number.
			var itemsEn = ret.Select(x => x.x).GetEnumerator();
			for (int i = 0; i < col; i++)
			{
				for (int j = 0; j < row; j++)
				{
					itemsEn.MoveNext();

					this.CellTable[i, j] = new CorrectionCellValue(itemsEn.Current);
				}
			}
		}

		/// <summary>
		/// 編集内容を復元する
		/// </summary>
		private void RestoreInput()
		{
			// 画面の入力内容復元
			this.RpSelect.Value = this.RpContent.Value.IsSelected;
			// The initial values recorded here are the baseline that UpdateExitUndo compares
			// against in popup mode to decide IsChanged.
			this.InitialSelect = this.RpSelect.Value;
			this.InitialInvalidSelect = this.RpContent.Value.IsInvalid;
			this.RpFixed.Value = this.RpContent.Value.IsFixed;
			this.RpIsInvalid.Value = this.RpContent.Value.IsInvalid;
			this.SetBorderColor();

			// 選択セルの相違ない場合はスキップ
			if (!string.IsNullOrEmpty(this.RpContent.Value.Cell) &&
				!string.IsNullOrEmpty(this.RpContent.Value.InputValue))
			{
				// 既に選択したセルがあった場合、セル情報を変更する
				var selectCellData = CoreContext.Construction.DynamicMasterData.CorrectionMasterData.CorrectionTableSelectionValues
					?.FirstOrDefault(x => x.CorrectionCode.Value == this.RpContent.Value.CorrectionCode &&
										  x.Cell.Value == this.RpContent.Value.Cell &&
										  x.CellValue.Value == this.RpContent.Value.InputValue);
				// The stored cell is restored only when a master row matches its code, reference
				// and value together. Otherwise the display text and InitialCell are reset to
				// empty, and RpSelectedCell is cleared.
				if (selectCellData != null)
				{
					// 補正文字列取得
					this.RpHoseiTextValue.Value = this.CreateTextForView(selectCellData.CellValue.Value);
					this.InitialHoseiText = this.RpHoseiTextValue.Value;

					// セルデータを生成し入力値とする
					this.RpSelectedCell.Value = new CorrectionCellValue(selectCellData);
					this.InitialCell = selectCellData.Cell.Value;
				}
				else
				{
					this.RpSelectedCell.Value = null;
					this.RpHoseiTextValue.Value = this.CreateTextForView(string.Empty);
					this.InitialHoseiText = this.RpHoseiTextValue.Value;
					this.InitialCell = string.Empty;
				}
			}
			else
			{
				// Without both a stored reference and a stored value, nothing is selected and the
				// baseline text is empty.
				this.RpSelectedCell.Value = null;
				this.RpHoseiTextValue.Value = this.CreateTextForView(string.Empty);
				this.InitialHoseiText = this.RpHoseiTextValue.Value;
				this.InitialCell = string.Empty;
			}
		}

		/// <summary>
		/// 表示用の補正文字列を作成する
		/// </summary>
		/// <param name="value">編集値</param>
		/// <returns>表示用補正文字列</returns>
		private string CreateTextForView(string value)
		{
			decimal parseValue;
			// Non-numeric or empty input yields an empty string. Numeric text is re-rendered from
			// the parsed decimal under the current culture, so "0.90" stays "0.90" but " 3"
			// becomes "3".
			return decimal.TryParse(value, out parseValue) ? parseValue.ToString() : string.Empty;
		}

		/// <summary>
		/// UNDO設定を開始する
		/// </summary>
		public override void UpdateStartUndo()
		{
			// ポップアップ以外はUndoを有効とする
			if (!this.IsPopup)
			{
				//補正項目（表選択）遷移時の記録。
				//補正項目（表選択）によって、整理項目と内訳項目が変化するため、
				//再度表示された時に正しい表示を出すように補正項目（表選択）更新前の表示対象を保持させる。
				this.UndoRedoTransactionId = Core.UndoRedo.UndoRedo.StartTransactionMode();
				// The stack IDs are copied before the change because this correction can change
				// which stack is displayed and selected. UpdateExitUndo pairs them with the IDs
				// after the change.
				this.UndoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
				this.UndoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;
			}
		}

		/// <summary>
		/// UNDO設定を終了する
		/// </summary>
		public override void UpdateExitUndo()
		{
			// In popup mode no transaction was started, so instead of closing one, the method only
			// flags whether the checkbox, the company-specified flag, the display text or the
			// selected cell differs from its restored value; no cell counts as the empty one.
			if (this.IsPopup)
			{
				// チェックボックス、当社指定、入力内容に変更が有るなら、
				if (InitialSelect != this.RpSelect.Value ||
					InitialInvalidSelect != this.RpIsInvalid.Value ||
					InitialHoseiText != this.RpHoseiTextValue.Value ||
					InitialCell != (this.RpSelectedCell.Value?.Cell ?? string.Empty))
				{
					IsChanged = true;
				}
				else
				{
					IsChanged = false;
				}
				return;
			}
			// Closes the transaction opened by UpdateStartUndo as a correction undo entry. The
			// entry carries the current view type, the stack IDs captured before the change and
			// the current ones.
			Core.UndoRedo.UndoRedo.ExitTransactionMode(
					this.UndoRedoTransactionId,
					AddUndoStackReasonType.Correction,
					new Core.UndoRedo.UndoRedoStackView(
						App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
						DocumentViewType.Stack,
						this.UndoRedoBeforeDisplayStackIdValue,
						this.UndoRedoBeforeSelectedStackIdValue,
						App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
						App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value
					));
		}
	}
}
