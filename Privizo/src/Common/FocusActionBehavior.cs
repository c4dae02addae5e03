/*
 * Attached boolean properties act as one-shot focus triggers. Setting one to true focuses a
 * target, and a queued dispatcher call then sets it back to false so the next true fires again.
 * The plain trigger focuses the element itself. The two search triggers first check the element's
 * row category against a fixed set of display names. Rows outside that set focus themselves. Rows
 * inside it walk up to the grid's rows presenter and scan its text boxes forward for a code box,
 * or backward for a name box, of the nearest entry outside the set. The focused entry's StackId
 * becomes the shared CoreContext selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Privizo.Elements;
using Privizo.Core;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;

namespace Privizo.Common
{
public static class FocusActionBehavior
{
    public static readonly DependencyProperty IsFocusedProperty =
        DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusActionBehavior),
            new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

    public static bool GetIsFocused(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsFocusedProperty);
    }

    public static void SetIsFocused(DependencyObject obj, bool value)
    {
        obj.SetValue(IsFocusedProperty, value);
    }

    /// <summary>
    /// <para><see cref="IsFocusedProperty"/>の変更時の挙動です。</para>
    /// </summary>
    private static void OnIsFocusedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is UIElement element)
        {
            // `bool` 変更時は `Focus` します
            if ((bool)e.NewValue)
            {
                element.Focus();
                // SetCurrentValue resets the flag without replacing a binding on it, and queuing
                // the reset lets this change finish first. Without the reset, a second true would
                // raise no change and nothing would be focused.
                Dispatcher.CurrentDispatcher.BeginInvoke(
                    new Action(() => { element.SetCurrentValue(IsFocusedProperty, false); }));
            }
        }
    }

    /// <summary>
    /// These are the display names of the P, K, R and Z detail types. Rows whose category text
    /// equals one of them are skipped by the search triggers. Matching is an exact string
    /// comparison, so a category held in any other form never matches.
    /// </summary>
    public static List<string> ListConstructionPackageStackMoveDetailTypes = new()
    {
        ConstructionPackageDetailType.P.GetDisplayName(),
        ConstructionPackageDetailType.K.GetDisplayName(),
        ConstructionPackageDetailType.R.GetDisplayName(),
        ConstructionPackageDetailType.Z.GetDisplayName()
    };

    public static bool IsConstructionPackageStackMove(string displayName)
    {
        return ListConstructionPackageStackMoveDetailTypes.Contains(displayName);
    }

    public static readonly DependencyProperty
        IsSearchAndFocusedCodeProperty =
            DependencyProperty.RegisterAttached("IsSearchAndFocusedCode", typeof(bool), typeof(FocusActionBehavior),
                new UIPropertyMetadata(false, OnIsSearchAndFocusedCodePropertyChanged));

    public static bool GetIsSearchAndFocusedCode(DependencyObject obj)
    {
        return (bool) obj.GetValue(IsSearchAndFocusedCodeProperty);
    }

    public static void SetIsSearchAndFocusedCode(DependencyObject obj, bool value)
    {
        obj.SetValue(IsSearchAndFocusedCodeProperty, value);
    }

    /// <summary>
    /// <para><see cref="IsSearchAndFocusedCodeProperty"/>の変更時の挙動です。</para>
    /// </summary>
    private static void OnIsSearchAndFocusedCodePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is UIElement element)
        {
            // `bool` 変更時は `Focus` します
            if ((bool)e.NewValue)
            {
                var focusElementCode = GetFocusElementCode(element);

                // When the search finds nothing, focus and selection stay unchanged, but the flag
                // is still reset below.
                if (focusElementCode is not null)
                {
                    focusElementCode.Focus();
                    // The target is either the element itself or a TextBox from the search, so the
                    // cast holds, and the selection follows the entry that now has focus.
                    CoreContext.Construction.RpSelectedStackId.Value = ((ConstructionPackageDetailStackNodeViewModel)((TextBox)focusElementCode).DataContext).StackId;
                }

                Dispatcher.CurrentDispatcher.BeginInvoke(
                    new Action(() => { element.SetCurrentValue(IsSearchAndFocusedCodeProperty, false); }));
            }
        }
    }
    
    /// <summary>
    /// The element must be a TextBox whose DataContext is a detail-node view model. When the
    /// element's category is outside the set, the element itself is the answer. Otherwise the
    /// result is a code box of a later entry, or null when none follows.
    /// </summary>
    private static UIElement GetFocusElementCode(UIElement element)
    {
        var elementVM = (ConstructionPackageDetailStackNodeViewModel)((TextBox)element).DataContext;
        if (!IsConstructionPackageStackMove(elementVM.RpMachineLaborMaterialCategory.Value)) return element;
        
        DependencyObject bottomElement = element;
        // The loop climbs visual parents until it reaches the DataGrid's rows presenter, so every
        // row's text boxes can be scanned from there.
        while (bottomElement.GetType() != typeof(DataGridRowsPresenter))
        {
            bottomElement = VisualTreeHelper.GetParent(bottomElement);
        }

        // The boxes come in the order the helper yields them. Take entries A (in the set,
        // current), B (in the set) and C (outside it). The first SkipWhile drops boxes until A's,
        // the second drops A's, and the third drops B's. The scan then returns the first box named
        // DetailDisplayCodeTextBox from C onward.
        return UIHelpers.TryFindChilds<TextBox>((Visual)bottomElement)
            .SkipWhile(t => ((ConstructionPackageDetailStackNodeViewModel)t.DataContext).StackId.Value !=
                               elementVM.StackId.Value)
            .SkipWhile(t => ((ConstructionPackageDetailStackNodeViewModel)t.DataContext).StackId.Value ==
                               elementVM.StackId.Value)
            .SkipWhile(t => IsConstructionPackageStackMove(
                ((ConstructionPackageDetailStackNodeViewModel)t.DataContext).RpMachineLaborMaterialCategory.Value))
            .Where(t => t.Name == "DetailDisplayCodeTextBox").FirstOrDefault();
    }
    
    public static readonly DependencyProperty
        IsSearchAndFocusedStandardProperty =
            DependencyProperty.RegisterAttached("IsSearchAndFocusedStandard", typeof(bool), typeof(FocusActionBehavior),
                new UIPropertyMetadata(false, OnIsSearchAndFocusedStandardPropertyChanged));

    public static bool GetIsSearchAndFocusedStandard(DependencyObject obj)
    {
        return (bool) obj.GetValue(IsSearchAndFocusedStandardProperty);
    }

    public static void SetIsSearchAndFocusedStandard(DependencyObject obj, bool value)
    {
        obj.SetValue(IsSearchAndFocusedStandardProperty, value);
    }

    /// <summary>
    /// <para><see cref="IsSearchAndFocusedStandardProperty"/>の変更時の挙動です。</para>
    /// </summary>
    private static void OnIsSearchAndFocusedStandardPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is UIElement element)
        {
            // `bool` 変更時は `Focus` します
            if ((bool)e.NewValue)
            {
                var focusElementCode = GetFocusElementStandard(element);

                if (focusElementCode is not null)
                {
                    focusElementCode.Focus();
                    CoreContext.Construction.RpSelectedStackId.Value = ((ConstructionPackageDetailStackNodeViewModel)((TextBox)focusElementCode).DataContext).StackId;
                }
                
                Dispatcher.CurrentDispatcher.BeginInvoke(
                    new Action(() => { element.SetCurrentValue(IsSearchAndFocusedStandardProperty, false); }));
            }
        }
    }
    
    /// <summary>
    /// This mirrors the code search but scans backward. For entries C (outside the set), B (in the
    /// set) and A (current, in the set), it returns C's DetailStandardNameTextBox, or null when no
    /// earlier entry qualifies.
    /// </summary>
    private static UIElement GetFocusElementStandard(UIElement element)
    {
        var elementVM = (ConstructionPackageDetailStackNodeViewModel)((TextBox)element).DataContext;
        if (!IsConstructionPackageStackMove(elementVM.RpMachineLaborMaterialCategory.Value)) return element;
        
        DependencyObject bottomElement = element;
        while (bottomElement.GetType() != typeof(DataGridRowsPresenter))
        {
            bottomElement = VisualTreeHelper.GetParent(bottomElement);
        }

        // Because the sequence is reversed, the boxes inside the landing entry are also checked
        // last to first before the name filter picks one.
        return UIHelpers.TryFindChilds<TextBox>((Visual)bottomElement)
            .Reverse()
            .SkipWhile(t => ((ConstructionPackageDetailStackNodeViewModel)t.DataContext).StackId.Value !=
                               elementVM.StackId.Value)
            .SkipWhile(t => ((ConstructionPackageDetailStackNodeViewModel)t.DataContext).StackId.Value ==
                               elementVM.StackId.Value)
            .SkipWhile(t => IsConstructionPackageStackMove(
                ((ConstructionPackageDetailStackNodeViewModel)t.DataContext).RpMachineLaborMaterialCategory.Value))
            .Where(t => t.Name == "DetailStandardNameTextBox").FirstOrDefault();
    }
}
}
