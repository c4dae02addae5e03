/*
 * Attaching a PopupType value to an element subscribes handlers that read the element's
 * DataContext and open one of DocumentManager's shared popups for a StackNodeViewModel or
 * ConstructionPackageDetailStackNodeViewModel. Icon clicks first try the unknown-item popup and
 * fall back to the icon popup. Display-code text boxes send focus, key and paste events to the
 * keyword popup. DocumentPopupCommand opens popups from title rows after selecting the title, and
 * DocumentViewModelIsMatchConverter turns a view model plus a DocumentType parameter into a bool.
 */
using Prism.Commands;
using Privizo.Core;
using Privizo.Core.Entities.Stack;
using Privizo.Function.Popup.Wrapper;
using Privizo.Function.Popup.Wrapper.Bases;
using Privizo.Pages.ExpenseDetails.ViewModel;
using Privizo.Pages.Home.ViewModel;
using Privizo.Pages.ReportExpenseDetails.ViewModel;
using Privizo.Pages.ReportTemplate.ViewModel;
using Privizo.Pages.Stack.ClassificationType.ViewModel;
using Privizo.Pages.Stack.ClassificationTypeForConstructionPackage.ViewModel;
using Privizo.Pages.Stack.Common.Behaviors;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Pages.Stack.HierarchicalType.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Privizo.Common
{
	public static class DocumentPopupBehavior
	{
		/// <summary>
		/// Defaults to None, and every change of the value runs PopupType_PropertyChangedCallback.
		/// </summary>
		public static readonly DependencyProperty PopupTypeProperty =
			DependencyProperty.RegisterAttached("PopupType", typeof(DocumentPopupType), typeof(DocumentPopupBehavior),
				new UIPropertyMetadata(DocumentPopupType.None, PopupType_PropertyChangedCallback));
		public static DocumentPopupType GetPopupType(FrameworkElement element)
		{
			return (DocumentPopupType)element.GetValue(PopupTypeProperty);
		}

		public static void SetPopupType(FrameworkElement element, DocumentPopupType value)
		{
			element.SetValue(PopupTypeProperty, value);
		}

		/// <summary>
		/// One delegate instance is shared by AddHandler in the DisplayCode branch and
		/// RemoveHandler in the default branch.
		/// </summary>
		private static KeyEventHandler DisplayCodeEventHandler { get; } = DisplayCode_KeyboadPreviewKeyDown;

		private static void PopupType_PropertyChangedCallback(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			var popupType = (DocumentPopupType)e.NewValue;

			var element = (FrameworkElement)d;
			// The named cases only subscribe, and handlers are removed only in the default branch
			// (None or any unlisted value), which detaches every handler whichever type was set
			// before.
			switch (popupType)
			{
				case DocumentPopupType.Icon:
					element.MouseLeftButtonUp += Icon_MouseLeftButtonUp;
					break;
				case DocumentPopupType.StackArea:
					element.MouseLeftButtonUp += StackArea_MouseLeftButtonUp;
					break;
				case DocumentPopupType.ExpanseKindAggregate:
					element.MouseLeftButtonUp += ExpenseKindAggregate_MouseLeftButtonUp;
					break;
				case DocumentPopupType.Correction:
					element.MouseLeftButtonUp += Correction_MouseLeftButtonUp;
					break;
				case DocumentPopupType.SundryExpense:
					element.MouseLeftButtonUp += SundryExpense_MouseLeftButtonUp;
					break;
				case DocumentPopupType.Memo:
					element.MouseLeftButtonUp += Memo_MouseLeftButtonUp;
					break;
				case DocumentPopupType.Unknown:
					element.PreviewMouseLeftButtonUp += Unknown_PreviewMouseLeftButtonUp;
					break;
				// A display-code box combines focus, key and paste handling with the unknown-item
				// click, so clicking it on a qualifying unknown node opens that popup.
				case DocumentPopupType.DisplayCode:
					element.GotFocus += DisplayCode_GotFocus;
					element.LostFocus += DisplayCode_LostFocus;
					element.AddHandler(Keyboard.PreviewKeyDownEvent, DisplayCodeEventHandler);
					DataObject.AddPastingHandler(element, DisplayCode_Paste);
					element.PreviewMouseLeftButtonUp += Unknown_PreviewMouseLeftButtonUp;
					break;
				case DocumentPopupType.UnitSelect:
					element.PreviewKeyDown += UnitSelect_KeyboadPreviewKeyDown;
					break;
				default:
					element.MouseLeftButtonUp -= Icon_MouseLeftButtonUp;
					element.MouseLeftButtonUp -= StackArea_MouseLeftButtonUp;
					element.MouseLeftButtonUp -= ExpenseKindAggregate_MouseLeftButtonUp;
					element.MouseLeftButtonUp -= Correction_MouseLeftButtonUp;
					element.MouseLeftButtonUp -= SundryExpense_MouseLeftButtonUp;
					element.MouseLeftButtonUp -= Memo_MouseLeftButtonUp;
					element.PreviewMouseLeftButtonUp -= Unknown_PreviewMouseLeftButtonUp;
					element.GotFocus -= DisplayCode_GotFocus;
					element.LostFocus -= DisplayCode_LostFocus;
					element.RemoveHandler(Keyboard.PreviewKeyDownEvent, DisplayCodeEventHandler);
					element.PreviewKeyDown -= UnitSelect_KeyboadPreviewKeyDown;
					DataObject.RemovePastingHandler(element, DisplayCode_Paste);
					break;
			}
		}

		#region

		private static void Icon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// When the unknown-item popup has been scheduled, the icon popup is skipped for this
			// click.
			if (!OpenUnknownPopup((FrameworkElement)sender))
			{
				OpenPopup(DocumentManager.IconPopup, sender);
			}
		}

		private static void StackArea_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			OpenPopup(DocumentManager.StackAreaPopup, sender);
		}

		private static void ExpenseKindAggregate_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			OpenPopup(DocumentManager.ExpenseKindAggregatePopup, sender);
		}

		private static void Correction_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			OpenPopup(DocumentManager.CorrectionPopup, sender);
		}

		private static void SundryExpense_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			OpenPopup(DocumentManager.SundryExpensePopup, sender);
		}

		private static void Memo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			OpenPopup(DocumentManager.MemoPopup, sender);
		}

		private static void Unknown_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			OpenUnknownPopup((FrameworkElement)sender);
		}

		/// <summary>
		/// Returns true only when an open was queued. The node must belong to the selected stack,
		/// and for a construction package node its first child stack must also be an
		/// UnknownStackEntity. A null or other DataContext returns false.
		/// </summary>
		private static bool OpenUnknownPopup(FrameworkElement element)
		{
			switch (element.DataContext)
			{
				case UnknownStackNodeViewModel u when CoreContext.Construction.RpSelectedStackId.Value.Value == u.StackId.Value:
					// BeginInvoke defers the open until the current mouse handler has returned and
					// the dispatcher reaches it.
					Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
					{
						DocumentManager.UnknownPopup.Open(u);
					}));
					return true;
				case ConstructionPackageDetailStackNodeViewModel cp
						when CoreContext.Construction.RpSelectedStackId.Value.Value == cp.StackId.Value
							 && CoreContext.Construction.StackNodes.GetChildStacks(cp.StackId).FirstOrDefault() is UnknownStackEntity:
					Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
					{
						DocumentManager.UnknownPopup.Open(cp);
					}));
					return true;
			}

			return false;
		}

		/// <summary>
		/// A sender that is not a FrameworkElement throws. A DataContext of any other type, or
		/// null, opens nothing.
		/// </summary>
		private static void OpenPopup(BasePopup popup, object sender)
		{
			var element = sender as FrameworkElement ?? throw new Exception();
			switch (element.DataContext)
			{
				// The StackNodeViewModel case is tested first, so a DataContext matching both
				// patterns takes this branch.
				case StackNodeViewModel viewModel:
					popup.Open(viewModel);
					break;
				case ConstructionPackageDetailStackNodeViewModel viewModel:
					popup.Open(viewModel);
					break;
			}
		}

		/// <summary>
		/// The stored display code is copied into the screen value and written straight into the
		/// TextBox. The caret then goes to the end, even when the DataContext matched no case and
		/// the text was left unchanged.
		/// </summary>
		private static void DisplayCode_GotFocus(object sender, RoutedEventArgs e)
		{
			var element = sender as TextBox ?? throw new ArgumentException();
			switch (element.DataContext)
			{
				case StackNodeViewModel viewModel:
					viewModel.RpUIScreenDisplayCode.Value = viewModel.RpDisplayCode.Value;
					viewModel.SetDefaultColor();
					element.Text = viewModel.RpUIScreenDisplayCode.Value;
					break;
				case ConstructionPackageDetailStackNodeViewModel viewModel:
					viewModel.RpUIScreenDisplayCode.Value = viewModel.RpDisplayCode.Value;
					viewModel.SetDefaultColor();
					element.Text = viewModel.RpUIScreenDisplayCode.Value;
					break;
			}

			element.Select(element.Text.Length, 0);
		}

		private static void DisplayCode_LostFocus(object sender, RoutedEventArgs e)
		{
			var element = sender as TextBox ?? throw new ArgumentException();
			// While the keyword popup is open the typed text is kept, so moving focus into the
			// popup does not reset the box.
			if (!DocumentManager.KeywordPopup.Popup.IsOpen)
			{
				KeywordComplementPopup.ResetDisplayCode(element, element.DataContext);
			}
		}

		/// <summary>
		/// Read-only boxes ignore keys. Down with the popup closed moves focus to the next element.
		/// Every other key, and Down while the popup is open, goes to the keyword popup.
		/// </summary>
		private static void DisplayCode_KeyboadPreviewKeyDown(object sender, KeyEventArgs e)
		{
			var element = sender as TextBox ?? throw new ArgumentException();
			if (element.IsReadOnly)
			{
				return;
			}

			if (!DocumentManager.KeywordPopup.Popup.IsOpen && e.Key == Key.Down)
			{
				element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				return;
			}

			DocumentManager.KeywordPopup.ProcessTextBoxKeyDown(sender, e);
		}

		private static void UnitSelect_KeyboadPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// The direct cast throws InvalidCastException on a non-TextBox sender, unlike the
			// other handlers, which throw ArgumentException.
			var element = (TextBox)sender;
			if (element.IsReadOnly)
			{
				return;
			}

			// Uses the same rule as the display-code keys, applied to the unit popup.
			if (!DocumentManager.UnitSelectPopup.Popup.IsOpen && e.Key == Key.Down)
			{
				element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				return;
			}

			DocumentManager.UnitSelectPopup.ProcessTextBoxKeyDown(sender, e);
		}

		/// <summary>
		/// The paste itself is not cancelled here. When the keyword popup is closed it is opened
		/// for the box's DataContext.
		/// </summary>
		private static void DisplayCode_Paste(object sender, DataObjectPastingEventArgs e)
		{
			var element = sender as TextBox ?? throw new ArgumentException();
			if (element.IsReadOnly)
			{
				return;
			}

			if (!DocumentManager.KeywordPopup.Popup.IsOpen)
			{
				OpenPopup(DocumentManager.KeywordPopup, element);
			}
		}

		#endregion
	}

	/// <summary>
	/// Each title command first selects the classification title and then opens the popup for the
	/// title's data context. Any context that is not a StackNodeViewModel throws.
	/// </summary>
	public static class DocumentPopupCommand
	{
		public static DelegateCommand<FrameworkElement> IconCommand { get; } = new(element =>
		{
			StackCommonUtility.SelectClassificationTitle(element);
			DocumentManager.IconPopup.Open(StackCommonUtility.GetTitleDataContext(element) as StackNodeViewModel ?? throw new Exception());
		});

		public static DelegateCommand<FrameworkElement> StackAreaCommand { get; } = new(element =>
		{
			StackCommonUtility.SelectClassificationTitle(element);
			DocumentManager.StackAreaPopup.Open(StackCommonUtility.GetTitleDataContext(element) as StackNodeViewModel ?? throw new Exception());
		});

		public static DelegateCommand<FrameworkElement> CorrectionCommand { get; } = new(element =>
		{
			StackCommonUtility.SelectClassificationTitle(element);
			DocumentManager.CorrectionPopup.Open(StackCommonUtility.GetTitleDataContext(element) as StackNodeViewModel ?? throw new Exception());
		});

		public static DelegateCommand<FrameworkElement> UnitSelectCommand { get; } = new(element =>
		{
			// The placement target is set before Open, so the popup is placed against this
			// element. The cast of DataContext throws when it is not a StackNodeViewModel.
			DocumentManager.UnitSelectPopup.PopupPlacementTarget = element;
			DocumentManager.UnitSelectPopup.Open((StackNodeViewModel)element.DataContext);
		});
	}

	/// <summary>
	/// One view model can match several parameters. For example, HierarchicalTypeViewModel gives
	/// true for StackType or HierarchicalType and false for ClassificationType. Null or unlisted
	/// view models give false.
	/// </summary>
	public class DocumentViewModelIsMatchConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The parameter must be a boxed DocumentType. Any other type fails the cast and
			// throws.
			var type = (DocumentType)parameter;

			return value switch
			{
				HomeViewModel _ when type == DocumentType.Home => true,
				ClassificationTypeViewModel _ when type is DocumentType.StackType or DocumentType.ClassificationType => true,
				ClassificationTypeForConstructionPackageViewModel _ when type is DocumentType.StackType or DocumentType.ClassificationType => true,
				HierarchicalTypeViewModel _ when type is DocumentType.StackType or DocumentType.HierarchicalType => true,
				ExpenseDetailsViewModel _ when type == DocumentType.ExpenseDetails => true,
				ReportExpenseDetailsViewModel _ when type == DocumentType.ReportExpenseDetails => true,
				ReportTemplateViewModel _ when type == DocumentType.ReportTemplate => true,
				_ => false
			};
		}

		/// <summary>
		/// Works one way only: ConvertBack always returns null.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
