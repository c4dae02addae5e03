/*
 * The rounding settings dialog. The tree of the view model lists the sections; choosing a leaf
 * shows that section's view model, made on first choice and kept. On OK every section that
 * changed (all of them once individual settings were removed) writes its settings back, the
 * stacks' individual flags are cleared first when asked, and the estimate is recalculated, all as
 * one undoable step. The window's placement is saved on closing and restored on opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Interfaces.StackRoundSetting;
using Privizo.Core.UndoRedo;
using Privizo.Function.HasuuSettei.Model;
using Privizo.Function.HasuuSettei.ViewModel;
using Privizo.Types;

namespace Privizo.Function.HasuuSettei.View
{
    public partial class HasuuSetteiView : Window, IDisposable
    {
        /// <summary>
        /// Cache of section view models, keyed by tree node and filled by GetSection. Entries are
        /// kept until Dispose, so a section keeps its edits when the user switches away and back,
        /// and WindowClose can check every section that was opened.
        /// </summary>
        private readonly Dictionary<HasuuBunruiNode, HasuuSetteiChildViewModelBase> sections = new Dictionary<HasuuBunruiNode, HasuuSetteiChildViewModelBase>();

        /// <summary>
        /// Set through the view model's SetNonIndividualRoundSetting callback and never reset. Once
        /// it is true, WindowClose writes back every leaf section, changed or not, and first clears
        /// the stacks' individual flags.
        /// </summary>
        private bool isNonIndividualRoundSetting = false;

        /// <summary>
        /// Throws InvalidCastException when DataContext is not a HasuuSetteiViewModel, instead of
        /// returning null.
        /// </summary>
        private HasuuSetteiViewModel VM => (this.DataContext as HasuuSetteiViewModel) ?? throw new InvalidCastException();

        public HasuuSetteiView()
        {
            InitializeComponent();
            DataContext = new HasuuSetteiViewModel();
            // These callbacks let the view model drive the window: switching the shown section,
            // asking for the removal of individual settings, and closing.
            VM.SwitchSetteiView = SwitchSetteiView;
            VM.SetNonIndividualRoundSetting = () => isNonIndividualRoundSetting = true;
            VM.Close = WindowClose;
        }

        private void SetteiTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A selected tree item that is not a HasuuBunruiNode is passed on as null.
            VM.RpSelectTreeItem.Value = e.NewValue as HasuuBunruiNode;
        }

        /// <summary>
        /// A node with children only groups its leaves and shows nothing.
        /// </summary>
        private void SwitchSetteiView(HasuuBunruiNode node)
        {
            // Only a node whose Children is null counts as a leaf. A node with an empty Children
            // list is still a group and shows nothing.
            SetteiContent.Content = node == null || node.Children != null ? null : GetSection(node);
        }

        private HasuuSetteiChildViewModelBase GetSection(HasuuBunruiNode node)
        {
            // The first choice of a node builds its section; later choices of the same node return
            // that same instance with its unsaved edits.
            if (!sections.TryGetValue(node, out var section))
            {
                switch (node.SetteiViewType)
                {
                    case HasuuSetteiViewType.Uchiwake: section = new HasuuUchiwakeViewModel(node); break;
                    case HasuuSetteiViewType.Bugakari: section = new HasuuBugakariViewModel(node); break;
                    case HasuuSetteiViewType.Kikai: section = new HasuuKikaiViewModel(node); break;
                    case HasuuSetteiViewType.Sekopa: section = new HasuuSekopaViewModel(node); break;
                    case HasuuSetteiViewType.MarketUnitPrice: section = new HasuuMarketUnitPriceViewModel(node); break;
                    case HasuuSetteiViewType.UnitPriceCorrection: section = new HasuuUnitPriceCorrectionViewModel(node); break;
                    // Sonota, and any view type not listed above, gets the Sonota section.
                    default: section = new HasuuSonotaViewModel(node); break;
                }
                sections.Add(node, section);
            }
            return section;
        }

        /// <summary>
        /// Flattens the tree depth first and keeps tree order. For example, roots A (children B and
        /// C) and D yield B, C, D, and a group nested inside a group is expanded recursively.
        /// </summary>
        private static IEnumerable<HasuuBunruiNode> GetLeaves(IEnumerable<HasuuBunruiNode> nodes)
            => nodes.SelectMany(x => x.Children == null ? new[] { x } : GetLeaves(x.Children));

        private void WindowClose(bool dialogResult)
        {
            if (dialogResult)
            {
                if (isNonIndividualRoundSetting)
                {
                    // Building the section of every leaf, including leaves never opened, puts all
                    // of them in the cache so each one writes its settings below.
                    foreach (var leaf in GetLeaves(VM.SetteiBunruiTreeNodeList))
                    {
                        GetSection(leaf);
                    }
                }

                // ToArray fixes the set of sections before any of them writes.
                var targets = sections.Values.Where(x => isNonIndividualRoundSetting || x.IsChanged()).ToArray();
                // When nothing changed and no removal was asked for, no undo step is recorded and
                // nothing is recalculated, but the dialog still closes with the result.
                if (targets.Any())
                {
                    var viewType = App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value;
                    // Every AddUndo between here and ExitTransactionMode joins one step under this
                    // id, recorded as ConstructionRoundSetting with the view type read above as
                    // both views.
                    var id = UndoRedo.StartTransactionMode();
                    // Undone last, after the settings are back, so the figures follow them.
                    UndoRedo.AddUndo(() => { }, Recalculate);
                    if (isNonIndividualRoundSetting)
                    {
                        // Clearing runs inside the transaction, so undoing the step restores the
                        // flags together with the settings.
                        ClearIndividualRoundSettings();
                    }
                    foreach (var section in targets)
                    {
                        section.ReflectRoundSetting();
                    }
                    // Recalculate is the forward action of the last entry and pairs with the first
                    // entry, whose backward action recalculates; the other sides are empty.
                    UndoRedo.AddUndo(Recalculate, () => { });
                    UndoRedo.ExitTransactionMode(id, AddUndoStackReasonType.ConstructionRoundSetting, new UndoRedoStackView(viewType, viewType));
                }
            }

            // Also reached when dialogResult is false; in that case nothing is written back.
            this.DialogResult = dialogResult;
            this.Close();
        }

        /// <summary>
        /// Turns every individual flag of the stacks' branch round settings off, so the sections'
        /// settings reach every stack.
        /// </summary>
        private static void ClearIndividualRoundSettings()
        {
            var stacks = App.RpConstructionManager.Value.Construction.StackNodes.Select(x => x.Stack).ToArray();
            // Gathers only flags that are currently true, from yardstick, machine-operation and
            // classification stacks. Undo turns those same flags back on, so flags that were
            // already false stay false.
            var flags = stacks.OfType<IYardstickStackCore>().Select(x => (ICommonBranchStackRoundSetting)x.RoundSetting)
                .Concat(stacks.OfType<IMachineOperationStackCore>().Select(x => (ICommonBranchStackRoundSetting)x.RoundSetting))
                .Concat(stacks.OfType<ClassificationStackEntity>().Select(x => (ICommonBranchStackRoundSetting)x.RoundSettings))
                .SelectMany(x => new[]
                {
                    x.IsIndividualRoundSettingTitleUnitPrice,
                    x.IsIndividualRoundSettingTitleSundryExpenseRound,
                    x.IsIndividualRoundSettingTitleSundryExpenseRateRound,
                    x.IsIndividualRoundSettingDetailsUnitPrice,
                    x.IsIndividualRoundSettingDetailsPrice,
                })
                .Where(x => x.Value)
                .ToArray();
            // The first action turns the captured flags off and the second turns them back on.
            UndoRedo.AddUndo(
                () => { foreach (var flag in flags) flag.Value = false; },
                () => { foreach (var flag in flags) flag.Value = true; });
        }

        private static void Recalculate()
        {
            // Works from the root stack: calculates the lower stacks, aggregates them, calculates
            // the upper stacks, evaluates the lower errors, and then recalculates all expenses.
            var manager = App.RpConstructionManager.Value;
            var rootStackId = manager.Construction.StackNodes.RootNode.Stack.StackId;
            manager.StackManager.CalculateLower(rootStackId, false);
            manager.StackManager.AggregateLower(rootStackId);
            manager.StackManager.CalculateUpper(rootStackId, false);
            manager.StackManager.EvaluateLowerErrors(rootStackId);
            manager.Construction.Expense.CalculateAll();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // When another handler has cancelled the close, the window stays open and its
            // placement is not saved.
            if (e.Cancel) { return; }

            var settings = new Privizo.Common.Windows.WindowSettings();
            settings.Save(this);
            Privizo.Properties.Settings.Default.HasuuSetteiViewSetting = settings;
            Privizo.Properties.Settings.Default.Save();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Runs once the window handle exists and before the window is shown. If no placement
            // was ever saved, the window keeps its default placement.
            Privizo.Properties.Settings.Default.HasuuSetteiViewSetting?.Load(this);
        }

        public void Dispose()
        {
            // Disposes every cached section and empties the cache, then disposes the view model if
            // it is disposable.
            foreach (var section in sections.Values)
            {
                section.Dispose();
            }
            sections.Clear();
            (DataContext as IDisposable)?.Dispose();
        }
    }
}
