/*
 * Turns a stored catalogue location into breadcrumb items. CreateItems clears Paths and then
 * rebuilds it. It adds a label-only item for the category, followed by one item per node with a
 * positive id. Each of those items carries a path entity built from the location's catalogue keys
 * plus the node ids from the first node up to that node. Items that have a path enable a command
 * that asks the main window to switch to that location. Only basic-unit-price and price-table
 * locations produce items; any other kind, a null location, or a missing unit-price database
 * leaves Paths empty.
 */
using Prism.Commands;
using Prism.Mvvm;
using Privizo.Core;
using Privizo.Core.Entities.Location;
using Privizo.Core.StackData;
using Privizo.Model.Location.Entities;
using System.Collections.ObjectModel;
using System.Linq;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public class LocationViewModel : BindableBase
    {
        /// <summary>
        /// A single shared instance that starts with no paths. Every holder of it sees the same
        /// Paths collection.
        /// </summary>
        public static readonly LocationViewModel NoLocation = new LocationViewModel();

        public ObservableCollection<LocationPathViewModel> Paths { get; } = new ObservableCollection<LocationPathViewModel>();

        public void CreateItems(BaseLocationEntity baseLocation)
        {
            // Clearing first makes each call replace the breadcrumb instead of appending to it. It
            // also makes the early return below leave an empty list.
            this.Paths.Clear();

            if (baseLocation == null || !CoreContext.Construction.ExistsUnitPriceKindDB.Value)
                return;

            // Nodes with an id of zero or less are dropped, so the breadcrumb depth equals the
            // number of positive nodes.
            var locations = baseLocation.Nodes.Where(x => x.Node.Value > 0).ToList();
            if (baseLocation is BasicUnitPriceLocationEntity basicUnitPriceLocation)
            {
                this.Paths.Add(new LocationPathViewModel(basicUnitPriceLocation.BasicUnitPriceCategoryName.Value));
                foreach (var item in locations)
                {
                    // Each path carries the node ids up to and including the current node. For
                    // example, nodes 5, 12 and 30 give paths [5], [5,12] and [5,12,30].
                    var path = new BasicUnitPriceLocationPathEntity(
                        basicUnitPriceLocation.HierarchyCategoryType.Value,
                        basicUnitPriceLocation.BasicUnitPriceYear.Value,
                        basicUnitPriceLocation.BasicUnitPriceMonth.Value,
                        basicUnitPriceLocation.BasicUnitPriceRevision.Value,
                        basicUnitPriceLocation.BasicUnitPriceCategoryCode.Value,
                        basicUnitPriceLocation.BasicUnitPriceCode.Value,
                        locations.Take(locations.IndexOf(item) + 1).Select(x => x.Node.Value),
                        basicUnitPriceLocation.TargetNode.Value);

                    this.Paths.Add(new LocationPathViewModel(item.LocationName.Value, path));
                }
            }
            else if (baseLocation is PriceTableLocationEntity priceTableLocation)
            {
                this.Paths.Add(new LocationPathViewModel(priceTableLocation.PriceTableOrdererCategoryName.Value));

                // When there is no positive node, only an original price table gets a jump item.
                // It points at the standard category with the node list {0}. Other price tables
                // end with just the orderer label.
                if (!locations.Any())
                {
                    if (priceTableLocation.PriceTableElementType.Value.IsOriginalPriceTable())
                    {
                        var path = new PriceTableLocationPathEntity(
                            priceTableLocation.PriceTableStandardYear.Value,
                            priceTableLocation.PriceTableStandardMonth.Value,
                            priceTableLocation.PriceTableStandardRevision.Value,
                            priceTableLocation.PriceTableYear.Value,
                            priceTableLocation.PriceTableMonth.Value,
                            priceTableLocation.PriceTableRevision.Value,
                            priceTableLocation.PriceTableOrdererCategoryCode.Value,
                            priceTableLocation.PriceTableStandardCategoryCode.Value,
                            priceTableLocation.PriceTableCode.Value,
                            priceTableLocation.PriceTableElementType.Value,
                            new long[] { 0 },
                            priceTableLocation.TargetNode.Value);

                        this.Paths.Add(new LocationPathViewModel(priceTableLocation.PriceTableStandardCategoryName.Value, path));
                    }
                    return;
                }

                // When nodes exist, the standard category becomes a label-only item, and the jump
                // items come from the nodes.
                this.Paths.Add(new LocationPathViewModel(priceTableLocation.PriceTableStandardCategoryName.Value));

                foreach (var item in locations)
                {
                    var path = new PriceTableLocationPathEntity(
                        priceTableLocation.PriceTableStandardYear.Value,
                        priceTableLocation.PriceTableStandardMonth.Value,
                        priceTableLocation.PriceTableStandardRevision.Value,
                        priceTableLocation.PriceTableYear.Value,
                        priceTableLocation.PriceTableMonth.Value,
                        priceTableLocation.PriceTableRevision.Value,
                        priceTableLocation.PriceTableOrdererCategoryCode.Value,
                        priceTableLocation.PriceTableStandardCategoryCode.Value,
                        priceTableLocation.PriceTableCode.Value,
                        priceTableLocation.PriceTableElementType.Value,
                        locations.Take(locations.IndexOf(item) + 1).Select(x => x.Node.Value),
                        priceTableLocation.TargetNode.Value);

                    this.Paths.Add(new LocationPathViewModel(item.LocationName.Value, path));
                }
            }
        }

        public class LocationPathViewModel : BindableBase
        {
            public LocationPathViewModel(string name)
            {
                this.Name = name;
            }

            public LocationPathViewModel(string name, BaseLocationPathEntity path) : this(name)
            {
                this.Path = path;
            }

            /// <summary>
            /// A new command is created each time this property is read. It can execute only when a
            /// path was given, so label items stay disabled.
            /// </summary>
            public DelegateCommand RcOpen => new DelegateCommand(this.Open, () => this.Path != null);

            public string Name { get; }

            public BaseLocationPathEntity Path { get; }

            private void Open()
            {
                // Hands the whole path entity to the main window, which selects the panel to show.
                App.PrivizoMainWindow.SwitchPanelByLocation(this.Path);
            }
        }
    }
}
