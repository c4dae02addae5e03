/*
 * Shows the details of the selected estimate line by swapping a single child view into ShowGrid
 * based on the line's StackType, and sets the main window's panel title to match. The view model
 * in the XAML DataContext decides when to redraw and calls back through ShowPropertyAction, which
 * the constructor points at ShowProperty. Before each swap the header of the old view's selected
 * tab is read, the old view is disposed and removed, and the same header is selected again in the
 * new view if it has one. Loading the control triggers the first display.
 */
using Prism.Events;
using Prism.Unity;
using Privizo.Function.PropertyPanel.Bugakari.View;
using Privizo.Function.PropertyPanel.Common.Interfaces;
using Privizo.Function.PropertyPanel.Kikai.View;
using Privizo.Function.PropertyPanel.Kisotanka.View;
using Privizo.Function.PropertyPanel.Sekopa.View;
using Privizo.Function.PropertyPanel.SystemKisotanka.View;
using Privizo.Function.PropertyPanel.Uchiwake.View;
using Privizo.Function.PropertyPanel.Unknown.View;
using Privizo.Function.PropertyPanel.ViewModel;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Privizo.Function.PropertyPanel.View
{
    /// <summary>
    /// PropertyPanelView.xaml の相互作用ロジック
    /// </summary>
    public partial class PropertyPanelView : UserControl, IDisposable
    {
        private bool disposedValue;
        /// <summary>
        /// Maps each StackType to its title suffix and a factory for a new view. Lookup takes the
        /// first entry that matches, so each type should appear only once. A type that isn't listed
        /// gets no view.
        /// </summary>
        private static readonly List<(StackType StackType, string Title, Func<UIElement> CreateFunc)> StackTypeToViews = new() {
            (StackType.Classification, "内訳", () => new UchiwakePropertyView()),
            (StackType.Yardstick, "歩掛", () => new BugakariPropertyView()),
            (StackType.SpecialYardstick, "特別歩掛", () => new TokubetuBugakariPropertyView()),
            (StackType.OriginalYardstick, "オリジナル歩掛", () => new OriginalBugakariPropertyView()),
            (StackType.MachineOperation, "機械運転単価表", () => new KikaiPropertyView()),
            (StackType.SpecialMachineOperation, "特別機械運転単価表", () => new TokubetuKikaiPropertyView()),
            (StackType.OriginalMachineOperation, "オリジナル機械運転単価表", () => new OriginalKikaiPropertyView()),
            (StackType.ConstructionPackage, "施工パッケージ", () => new SekopaPropertyView()),
            (StackType.SpecialConstructionPackage, "特別施工パッケージ", () => new TokubetuSekopaPropertyView()),
            (StackType.OriginalConstructionPackage, "オリジナル施工パッケージ", () => new OriginalSekopaPropertyView()),
            (StackType.ConstructionPackageDetails, "施工パッケージ明細行", () => new SekopaMeisaiView()),
            (StackType.SpecialConstructionPackageDetails, "特別施工パッケージ明細行", () => new TokubetuSekopaMeisaiView()),
            (StackType.BasicUnitPrice, "基礎単価", () => new KisotankaPropertyView()),
            (StackType.OriginalBasicUnitPrice, "オリジナル基礎単価", () => new OriginalKisotankaPropertyView()),
            (StackType.RegistrationBasicUnitPrice, "登録基礎単価", () => new TourokuKisotankaPropertyView()),
            (StackType.SpecialBasicUnitPrice, "特別基礎単価", () => new TokubetuKisotankaPropertyView()),
            (StackType.SundryExpense, "諸雑費", () => new SyozappiView()),
            (StackType.RateDetail, "率詳細", () => new JigyosonsituView()),
            (StackType.Memo, "メモ行", () => new MemogyoView()),
            (StackType.AdjustmentPrice, "調整費", () => new TyouseikingakuView()),
            (StackType.Unknown, "アンノウン行", () => new UnknownPropertyView())
        };

        public PropertyPanelView()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            // InitializeComponent must run first, because the DataContext holding the view model
            // is created by the XAML.
            ViewModel.ShowPropertyAction = ShowProperty;
        }

        private PropertyPanelViewModel ViewModel => DataContext as PropertyPanelViewModel;

        private void OnLoaded(object sender, RoutedEventArgs e) => ViewModel.ShowPropertyView();

        private void ShowProperty(StackType stackType)
        {
            // The tab header is read before clearing, because clearing removes the view that owns
            // the tab control.
            var selectedTabTitle = GetSelectedTabTitle();
            ClearShowGridChild();

            // Stays null when the type has no entry, which leaves ShowGrid empty and the title
            // without a suffix.
            string? title = null;
            if (StackTypeToViews.Any(x => x.StackType == stackType))
            {
                var property = StackTypeToViews.First(x => x.StackType == stackType);
                title = property.Title;
                // A new view is built on every call, even when the stack type has not changed.
                ShowGrid.Children.Add(property.CreateFunc());
                // Tabs are matched by header text, not by index, because each view has its own set
                // of tabs. If the new view has no tab with that header, its own default selection
                // stays.
                if (selectedTabTitle != null)
                    SelectTab(selectedTabTitle);
            }

            ChangeTitle(title);
        }

        private static void ChangeTitle(string? value)
        {
            // For example, "歩掛" gives "プロパティパネル（歩掛）", and null or empty gives the bare "プロパティパネル".
            if (string.IsNullOrEmpty(value))
                App.PrivizoMainWindow.ChangePropertyPanelTitle("プロパティパネル");
            else
                App.PrivizoMainWindow.ChangePropertyPanelTitle($"プロパティパネル（{value}）");

        }

        private void ClearShowGridChild()
        {
            // Children are disposed before they are removed, so each one can release its view
            // model and event handlers.
            foreach (IDisposable disposable in ShowGrid.Children.OfType<IDisposable>())
                disposable.Dispose();
            ShowGrid.Children.Clear();
        }

        private string? GetSelectedTabTitle()
        {
            // ShowGrid holds at most one child, because ShowProperty always clears it before
            // adding a view.
            if (ShowGrid.Children.Count == 0)
                return null;

            var tab = (ShowGrid.Children[0] as IPropertyPanelView)!.PropertyTabControl;

            // SelectedIndex is -1 when no tab is selected. A header that isn't a string also gives
            // null.
            if (tab.SelectedIndex == -1)
                return null;
            var tabItem = tab.Items[tab.SelectedIndex] as TabItem;
            return tabItem?.Header as string;
        }

        private void SelectTab(string tabTitle)
        {
            if (ShowGrid.Children.Count == 0)
                return;

            var tab = (ShowGrid.Children[0] as IPropertyPanelView)!.PropertyTabControl;
            // The first tab whose header matches wins, and the loop stops there.
            foreach (var tabItem in tab.Items.OfType<TabItem>())
            {
                if (tabItem.Header as string == tabTitle)
                {
                    tab.SelectedIndex = tab.Items.IndexOf(tabItem);
                    break;
                }
            }
        }


        #region IDisposable Support

        protected virtual void Dispose(bool disposing)
        {
            // The disposedValue flag makes repeated calls do nothing, so the view model is
            // unsubscribed only once.
            if (!disposedValue)
            {
                ViewModel.Dispose();
                if (disposing)
                    ClearShowGridChild();
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
            Dispose(true);
        }
        #endregion
    }
}
