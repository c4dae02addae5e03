/*
 * Holds editable copies of one correction's fields for the pop-up. The constructor reads them
 * through a CorrectionExtraction built from the entity, turning the decimal value into text with
 * Util.DecimalToString. Bindings then change the settable properties, while CorrectionCode and
 * IsFixed are always read straight from the entity. ApplyValues packs the edited values, together
 * with the entity's code and its two fixed flags, into a new CorrectionExtraction and hands it to
 * SetValueAction.
 */
using System;
using Prism.Mvvm;
using Prism.Commands;
using Privizo.Common;
using System.Windows;
using Privizo.Core.Inheritences;

namespace Privizo.Function.Popup.Correction.ViewModel {
	public class CorrectionDetailViewModel : BindableBase, IDisposable {
		#region プロパティ
		public Core.Entities.CorrectionEntity Correction { get; }
		/// <summary>
		/// ポップアップリストの値を返します
		/// </summary>
		public Action<CorrectionExtraction> SetValueAction {
			get; private set;
		}

		/// <summary>
		/// Correction Non-select
		/// </summary>
		public bool IsSelected {
			set; get;
		}
		/// <summary>
		/// Correction.CorrectionValue
		/// </summary>
		public string InputValue {
			set; get;
		} = string.Empty;
		/// <summary>
		/// Correction Selection sequence
		/// </summary>
		public short? SelectionSequence {
			set; get;
		}
		/// <summary>
		/// Correction Coordinate board
		/// </summary>
		public string Cell {
			set; get;
		} = string.Empty;
		/// <summary>
		/// Correction.CorrectionCode
		/// </summary>
		public string CorrectionCode => Correction.CorrectionCode.Value;
		/// <summary>
		/// Correction.IsFixedByContext | Correction.IsFixedByParent
		/// </summary>
		public bool IsFixed => Correction.IsFixedByContext.Value || Correction.IsFixedByParent.Value;
		/// <summary>
		/// Correction.IsInvalid
		/// </summary>
		public bool IsInvalid {
			set; get;
		}
		/// <summary>
		/// Correction.IsSiteClosingCorrection
		/// </summary>
		public bool IsSiteClosingCorrection {
			set; get;
		}
		#endregion

		#region 関数

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CorrectionDetailViewModel(Core.Entities.CorrectionEntity correction, Action<CorrectionExtraction> setValueAction) {
			// Both arguments are required; a null throws ArgumentNullException before any field is
			// read.
			this.Correction = correction ?? throw new ArgumentNullException();
			this.SetValueAction = setValueAction ?? throw new ArgumentNullException();

			var ext = new CorrectionExtraction(this.Correction);

			IsSelected = ext.IsSelected;
			InputValue = Util.DecimalToString(ext.CorrectionValue);
			SelectionSequence = ext.SelectionSequence;
			Cell = ext.Cell;
			IsInvalid = ext.IsInvalid;
			IsSiteClosingCorrection = ext.IsSiteClosingCorrection;
		}

		/// <summary>
		/// 値をデータクラスに反映
		/// </summary>
		public void ApplyValues() {
			// The two fixed flags are passed separately here rather than as the combined IsFixed
			// value.
			SetValueAction?.Invoke(new CorrectionExtraction(Correction.CorrectionCode.Value, IsSelected, InputValue, SelectionSequence, Cell, Correction.IsFixedByContext.Value, Correction.IsFixedByParent.Value, IsInvalid, IsSiteClosingCorrection));
		}
		#endregion




		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				// With the action cleared, any later ApplyValues call does nothing because of the
				// null-conditional invoke.
				SetValueAction = null;
			}
		}

		public void Dispose() {
			Dispose(true);
		}
	}
}
