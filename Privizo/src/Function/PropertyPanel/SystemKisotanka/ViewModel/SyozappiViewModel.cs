/*
 * Drives the property panel for one sundry-expense stack: the constructor builds the node view
 * model, the target list and the processing-method choices from SelectedBaseStackNode. Changing
 * the method clones the stack with the new type, swaps it in through NodeExchanger and records
 * undo and redo entries inside one transaction. Opening and closing the number popup brackets a
 * second transaction, whose id and starting stack ids live in the UndoRedo fields. A round-setting
 * notification rebuilds the targets and the method choices. The process-type handler is detached
 * whenever the selection is set from code, so only a user pick reaches
 * ChangeSundryExpenseProcessType.
 */
using Prism.Commands;
using Privizo.Function.Common.Interface;
using Privizo.Function.Popup.SundryExpenseKind.ViewModel;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Function.PropertyPanel.Kisotanka.ViewModel;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.Notifiers;
using Privizo.Pages.Stack.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Privizo.Common.Utility;

namespace Privizo.Function.PropertyPanel.SystemKisotanka.ViewModel
{
	/// <summary>
	/// 雑費系スタックビュー
	/// </summary>
	class SyozappiViewModel : BaseCommonViewModel, ISundryExpenseNumberVMObject
	{
		//
		// Field
		//

		/// <summary>
		/// 割合率設定状態を受け取る通知クラス
		/// </summary>
		private RoundSettingNotifier roundSettingNotifier = new RoundSettingNotifier();


		//
		// Property
		//

		/// <summary>
		/// 雑費系スタックノードビューモデル
		/// </summary>
		public SundryExpenseStackNodeViewModel SundryExpenseStackNodeVM { get; protected set; } = null;

		/// <summary>
		/// 対象とする雑費系Stack
		/// </summary>
		Core.Entities.Stack.BaseStackEntity ISundryExpenseNumberVMObject.TargetStack { get => SelectedStack; }

		/// <summary>
		/// 対象とする雑費系スタックエンティティ
		/// </summary>
		public Core.Entities.Stack.SundryExpenseStackEntity SelectedStack { get => SelectedBaseStackNode.Stack as Core.Entities.Stack.SundryExpenseStackEntity; }

		/// <summary>
		/// 更新日
		/// </summary>
		public string UpdateDate { get; }

		/// <summary>
		/// 所在地ビューモデル
		/// </summary>
		public LocationViewModel Location { get; }


		/// <summary>
		/// 雑費/処分番号ポップアップが開いているか
		/// </summary>
		public Reactive.Bindings.ReactivePropertySlim<bool> RpIsOpenSundryExpenseNumberPopup { get; } = new Reactive.Bindings.ReactivePropertySlim<bool>();

		/// <summary>
		/// 雑費区分番号（処分番号）その1
		/// </summary>
		public Reactive.Bindings.ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber1 { get; } = new Reactive.Bindings.ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();

		/// <summary>
		/// 雑費区分番号（処分番号）その2
		/// </summary>
		public Reactive.Bindings.ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber2 { get; } = new Reactive.Bindings.ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();

		/// <summary>
		/// 雑費区分番号（処分番号）その3
		/// </summary>
		public Reactive.Bindings.ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber3 { get; } = new Reactive.Bindings.ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();

		/// <summary>
		/// 雑費区分番号（処分番号）その4
		/// </summary>
		public Reactive.Bindings.ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber4 { get; } = new Reactive.Bindings.ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();

		/// <summary>
		/// 雑費区分番号（処分番号）その5
		/// </summary>
		public Reactive.Bindings.ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber5 { get; } = new Reactive.Bindings.ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();

		/// <summary>
		/// 雑費区分番号（処分番号）その6
		/// </summary>
		public Reactive.Bindings.ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber6 { get; } = new Reactive.Bindings.ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();

		/// <summary>
		/// 雑費区分番号（処分番号）のボタンのコマンド
		/// </summary>
		public Reactive.Bindings.ReactiveCommand RcSundryExpenseNumbersButton { get; } = new Reactive.Bindings.ReactiveCommand();

		/// <summary>
		/// 選択されている雑費系Stackの対象ビューモデル
		/// </summary>
		public SundryExpenseTargetViewModel SundryExpenseTarget { get; private set; } = null;

		/// <summary>
		/// 対象合計
		/// </summary>
		public Reactive.Bindings.ReactivePropertySlim<decimal> RpTaisyouGoukei { get; } = new Reactive.Bindings.ReactivePropertySlim<decimal>();

		/// <summary>
		/// Choices offered for the processing method; InitializeProcessType clears and refills it,
		/// leaving out RateRound when the construction's round setting is rate-only.
		/// </summary>
		public ObservableCollection<Types.SundryExpenseProcessType> SundryExpenseProcessTypeList { get; } = new ObservableCollection<Types.SundryExpenseProcessType>();

		/// <summary>
		/// 選択中の割合系の処理方法
		/// </summary>
		public Reactive.Bindings.ReactivePropertySlim<Types.SundryExpenseProcessType> RpSelectedSundryExpenseProcessType { get; } = new Reactive.Bindings.ReactivePropertySlim<Types.SundryExpenseProcessType>(mode: Reactive.Bindings.ReactivePropertyMode.None);

		/// <summary>
		/// 割合系の設定項目の表示フラグ
		/// </summary>
		public Reactive.Bindings.ReactivePropertySlim<bool> RpIsRateSeries { get; } = new Reactive.Bindings.ReactivePropertySlim<bool>();

		/// <summary>
		/// 取消用トランザクションID
		/// </summary>
		private Guid? UndoRedoTransactionId { get; set; } = null;

		/// <summary>
		/// 取消用：処分番号フラグ変更前のビューに表示されているStackのStackId
		/// </summary>
		private Core.Elements.StackIdElement UndoRedoBeforeDisplayStackIdValue { get; set; } = null;

		/// <summary>
		/// 取消用：処分番号フラグ変更前にビューで選択されていたStackのStackId
		/// </summary>
		private Core.Elements.StackIdElement UndoRedoBeforeSelectedStackIdValue { get; set; } = null;


		//
		// Constructor
		//

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SyozappiViewModel() : base()
		{
			//
			// Event
			//

			RpSelectedSundryExpenseProcessType.PropertyChanged += RpSelectedSundryExpenseProcessType_PropertyChanged;

			// ビューボタンイベント
			RcSundryExpenseNumbersButton.Subscribe(OnSundryExpenseNumbersButton);

			// RpIsOpenSundryExpenseNumberPopupのPropertyChangedイベント
			RpIsOpenSundryExpenseNumberPopup.PropertyChanged += RpIsOpenSundryExpenseNumberPopup_PropertyChanged;

			// 丸め／割合率設定適用イベント
			roundSettingNotifier.Received += RoundSettingNotifier_Received;


			//
			// 表示値設定
			//

			SundryExpenseStackNodeVM = new SundryExpenseStackNodeViewModel(SelectedBaseStackNode, false);
			// The base class keeps the same instance as StackNodeVM, which Location reads next and
			// Dispose later disposes.
			StackNodeVM = SundryExpenseStackNodeVM;

			// 更新日
			UpdateDate = SundryExpenseStackNodeVM.RpUpdateDate.Value.ToString("yyyy年MM月dd日");

			// 所在地
			Location = StackNodeVM.Location;

			// 雑費区分番号（処分番号）
			SetSundryExpenseInformation();

			// 対象
			SundryExpenseTarget = new SundryExpenseTargetViewModel(SelectedBaseStackNode, SelectedStack);

			// 雑費/処分番号ボタンの押下状態の初期化。
			RpIsOpenSundryExpenseNumberPopup.Value = false;

			// Runs last because it reads SelectedStack; the handler subscribed above is detached
			// while the initial selection is set, so building the panel never starts a change.
			InitializeProcessType();
		}


		/// <summary>
		/// ビュー雑費/処分番号ボタン押下時
		/// </summary>
		private void OnSundryExpenseNumbersButton()
		{
			// Setting true raises the handler that starts the popup's undo transaction; with the
			// default distinct-until-changed mode, pressing again while it is already true raises
			// nothing, so no second transaction starts.
			RpIsOpenSundryExpenseNumberPopup.Value = true;
		}

		/// <summary>
		/// RpIsOpenSundryExpenseNumberPopupのPropertyChangedイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RpIsOpenSundryExpenseNumberPopup_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (sender is Reactive.Bindings.ReactivePropertySlim<bool> reactivePropertySlim)
			{
				// Open and close must alternate: the close branch hands over the transaction id
				// and the stack ids captured by the last open. The constructor's assignment of
				// false matches the default value, so it raises no event and ends no transaction.
				if (reactivePropertySlim.Value == true)
				{
					// 開く場合トランザクションを開始
					UndoRedoTransactionId = Core.UndoRedo.UndoRedo.StartTransactionMode();

					// Snapshots the displayed and selected stack ids before anything in the popup
					// changes them, so the recorded entry can return the view to this state.
					UndoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
					UndoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;
				}
				else
				{
					// ポップアップ以外の対象種別番号の変更を行う操作（雑費系ビューのチェック変更等）が行われた場合を想定して、
					// ポップアップを閉じる場合はトランザクションを終了して取消履歴に記録する。
					Core.UndoRedo.UndoRedo.ExitTransactionMode(UndoRedoTransactionId, Types.AddUndoStackReasonType.SundryExpenseTargetOrNumber,
						new Core.UndoRedo.UndoRedoStackView(
							App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
							Types.DocumentViewType.Stack,
							UndoRedoBeforeDisplayStackIdValue,                                    // 処分番号フラグ変更前のビューに表示されているStackのStackId
							UndoRedoBeforeSelectedStackIdValue,                                   // 処分番号フラグ変更前にビューで選択されていたStackのStackId
							App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,  // 処分番号フラグ変更後のビューに表示されているStackのStackId
							App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value  // 処分番号フラグ変更後にビューで選択されているStackのStackId
						)
					);
				}
			}
		}

		/// <summary>
		/// エラーMVVMから「補正適用」を行った際の処理
		/// </summary>
		public void OnChangedSundryExpenseNumber()
		{
			// 雑費項目のリストを作りなおす
			SundryExpenseTarget.CreateList();
		}


		/// <summary>
		/// 丸め処理をしない条件で「適用」押下時に行う処理
		/// </summary>
		private void RoundSettingNotifier_Received(object sender, EventArgs e)
		{
			// 雑費項目のリストを作りなおす
			SundryExpenseTarget.CreateList();

			// 雑費系の処理方法の初期化。
			InitializeProcessType();
		}

		/// <summary>
		/// Refreshes the rate-section flag and then the sundry-expense number items from
		/// SelectedStack; called at construction and again from the undo and redo actions after the
		/// selection is reset.
		/// </summary>
		private void SetSundryExpenseInformation()
		{
			SetSectionVisibleFlags();
			this.SetSundryExpenseExpenseNumbersItems();
		}

		private void SetSectionVisibleFlags()
		{
			// 各セクションの表示、非表示フラグを項目の値より判定し、セクションの表示、非表示を行う。
			if (SelectedStack == null)
			{
				// When the node holds another stack type, the as cast in SelectedStack yields null
				// and the flag keeps its current value.
				return;
			}

			// Round hides the rate settings; Rate and RateRound both show them. Any other value
			// leaves RpIsRateSeries unchanged.
			switch (SelectedStack.SundryExpenseProcessType.Value)
			{
				case Types.SundryExpenseProcessType.Round:
					RpIsRateSeries.Value = false;
					break;
				case Types.SundryExpenseProcessType.Rate:
					RpIsRateSeries.Value = true;
					break;
				case Types.SundryExpenseProcessType.RateRound:
					RpIsRateSeries.Value = true;
					break;
			}
		}

		/// <summary>
		/// 処理方法変更時の処理。
		/// </summary>
		/// <param name="processType"></param>
		private void ChangeSundryExpenseProcessType(Types.SundryExpenseProcessType processType)
		{
			// The change is one transaction holding two entries: the first, added before the
			// exchange, carries only an undo action that restores the old selection; the second,
			// added after it, carries only a redo action that selects the new stack. Each has a
			// do-nothing partner.
			var transactionId = Core.UndoRedo.UndoRedo.StartTransactionMode();

			// Captured before the exchange so the undo action and the transaction's view record
			// can return to the stack shown and selected now.
			var undoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
			var undoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

			Core.UndoRedo.UndoRedo.AddUndo(
				redo: new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(
					action: () =>
					{
						// ここでは何もしない。
					}
				),
				undo: new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(
					action: () =>
					{
						// Selection is restored first because SetSundryExpenseInformation and the
						// recalculation read SelectedStack and SelectedBaseStackNode;
						// recalculation precedes error evaluation, as in the redo action below.
						Core.CoreContext.Construction.RpSelectedStackId.Value = undoRedoBeforeSelectedStackIdValue;
						ResetSelectedStack();
						SetSundryExpenseInformation();
						Core.CoreContext.StackManager.CalculateUpper(SelectedBaseStackNode.Stack.StackId, false);
						Core.CoreContext.StackManager.EvaluateUpperErrors(SelectedBaseStackNode.Stack.StackId, false, false);
					}
				)
			);

			if (processType == Types.SundryExpenseProcessType.Round)
			{
				// Switching to Round unchecks every target before the stack is cloned, so the
				// clone is taken after that change.
				SundryExpenseTarget.UncheckAll();
			}


			// The current stack is not edited in place: a clone carries the new processing method
			// and replaces it.
			var processedStack = SelectedStack.Clone();
			processedStack.NotationCode.Value = SelectedStack.NotationCode.Value;       // 表記番号 ※項目の切り替え状態不明なのでStackのNotaitonCodeをそのまま適応
			processedStack.SundryExpenseProcessType.Value = processType;                // 処理方法

			// Stackを置き換える。
			NodeExchanger exchanger = new NodeExchanger(Core.CoreContext.Construction.StackNodes.FirstOrDefault(x => x.Stack.StackId.Value == SelectedStack.StackId.Value));
			// The returned id belongs to the replacement stack; the redo action captures it to
			// reselect that stack.
			var replacedStackId = exchanger.Exchange(processedStack);

			Core.UndoRedo.UndoRedo.AddUndo(
				redo: new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(
					action: () =>
					{
						// Redo selects the replacement stack by the id returned from Exchange,
						// then refreshes the panel and recalculates in the same order as the undo
						// action.
						Core.CoreContext.Construction.RpSelectedStackId.Value = replacedStackId;
						ResetSelectedStack();
						SetSundryExpenseInformation();

						// 再計算、エラー判定
						Core.CoreContext.StackManager.CalculateUpper(SelectedBaseStackNode.Stack.StackId, false);
						Core.CoreContext.StackManager.EvaluateUpperErrors(SelectedBaseStackNode.Stack.StackId, false, false);
					}
				),
				undo: new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction(
					action: () =>
					{
						// ここでは何もしない。
					}
				)
			);

			// The after-change ids are read now, after the exchange, and stored with the
			// before-change ids for restoring the view.
			Core.UndoRedo.UndoRedo.ExitTransactionMode(transactionId, Types.AddUndoStackReasonType.SundryExpenseTargetOrNumber,
				new Core.UndoRedo.UndoRedoStackView(
					App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
					Types.DocumentViewType.Stack,
					undoRedoBeforeDisplayStackIdValue,
					undoRedoBeforeSelectedStackIdValue,
					App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
					App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value
				)
			);
		}

		private void InitializeProcessType()
		{
			SundryExpenseProcessTypeList.Clear();

			// Starts from every enum value. Example: with IsRateOnlyCalculation true the list
			// holds every value except RateRound; otherwise it holds them all.
			IEnumerable<Types.SundryExpenseProcessType> items = Enum.GetValues(typeof(Types.SundryExpenseProcessType)).Cast<Types.SundryExpenseProcessType>();

			if (Core.CoreContext.Construction.RoundSetting.Other.IsRateOnlyCalculation.Value)
			{
				SundryExpenseProcessTypeList.AddRange(items.Where(x => x != Types.SundryExpenseProcessType.RateRound));
			}
			else
			{
				SundryExpenseProcessTypeList.AddRange(items);
			}

			// 雑費系の処理方法の初期化。
			// ※選択変更イベントを外した状態で処理する。
			RpSelectedSundryExpenseProcessType.PropertyChanged -= RpSelectedSundryExpenseProcessType_PropertyChanged;
			// The property uses mode None, so even assigning an equal value raises
			// PropertyChanged; detaching the handler around this line keeps a code-side assignment
			// from calling ChangeSundryExpenseProcessType. The shown value is the stack's stored
			// type as mapped by GetApplySundryExpenseProcessType.
			RpSelectedSundryExpenseProcessType.Value = Core.CoreContext.Construction.RoundSetting.Other.GetApplySundryExpenseProcessType(SelectedStack.SundryExpenseProcessType.Value);
			RpSelectedSundryExpenseProcessType.PropertyChanged += RpSelectedSundryExpenseProcessType_PropertyChanged;
		}

		private void RpSelectedSundryExpenseProcessType_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a pick that differs from the stack's stored type records a change: choosing
			// Rate on a Rate stack does nothing, while choosing Round on a Rate stack clones and
			// exchanges it.
			if (SelectedStack.SundryExpenseProcessType.Value != RpSelectedSundryExpenseProcessType.Value)
			{
				ChangeSundryExpenseProcessType(RpSelectedSundryExpenseProcessType.Value);
			}
		}


		/// <summary>
		/// 廃棄に関する破棄処理
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Handlers are detached first, then the notifier, the target view model and the
				// stack node view model are disposed and StackNodeVM cleared; base.Dispose runs
				// last.
				RpSelectedSundryExpenseProcessType.PropertyChanged -= RpSelectedSundryExpenseProcessType_PropertyChanged;

				RpIsOpenSundryExpenseNumberPopup.PropertyChanged -= RpIsOpenSundryExpenseNumberPopup_PropertyChanged;

				roundSettingNotifier.Received -= RoundSettingNotifier_Received;
				roundSettingNotifier.Dispose();

				SundryExpenseTarget.Dispose();

				StackNodeVM.Dispose();
				StackNodeVM = null;
			}

			base.Dispose(disposing);
		}
	}
}
