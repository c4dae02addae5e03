/*
 * Holds the unit popup's state: the unit list from UnitDBLibrary, the ordered units and up to ten
 * recent units from UnitDBContext, and a filtered list rebuilt as the user types. Each list has
 * its own selection property, while RpSelectedUnit holds whichever the view last focused.
 * AddSelectedUnitToRecent rewrites the recent-unit table with the chosen unit first and then
 * reloads every list through Init. Dispose clears the popup instance in Privizo.Common.DocumentManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Common.Utility;

namespace Privizo.Function.Popup.Unit.ViewModel
{
    public class UnitSelectViewModel : BindableBase, IDisposable
    {
        private string editingUnit;

        public ObservableCollection<UnitViewModel> FilteredUnits { get; } = new ObservableCollection<UnitViewModel>();
        public ObservableCollection<UnitViewModel> RecentUnits { get; } = new ObservableCollection<UnitViewModel>();
        public ObservableCollection<UnitViewModel> ListUnits { get; } = new ObservableCollection<UnitViewModel>();
        public ObservableCollection<UnitViewModel> OriginalUnits { get; } = new ObservableCollection<UnitViewModel>();
        public ReactiveProperty<UnitViewModel> RpSelectedFilteredUnit { get; } = new ReactiveProperty<UnitViewModel>();
        public ReactiveProperty<UnitViewModel> RpSelectedRecentUnit { get; } = new ReactiveProperty<UnitViewModel>();
        public ReactiveProperty<UnitViewModel> RpSelectedListUnit { get; } = new ReactiveProperty<UnitViewModel>();
        public ReactiveProperty<UnitViewModel> RpSelectedOriginalUnit { get; } = new ReactiveProperty<UnitViewModel>();
        public ReactiveProperty<UnitViewModel> RpSelectedUnit { get; } = new ReactiveProperty<UnitViewModel>();

        /// <summary>
        /// Clears and reloads the three source lists, selecting the first entry of each, or null
        /// when a list is empty. The two database reads are awaited in turn inside one context, so
        /// OriginalUnits fills before RecentUnits.
        /// </summary>
        private async Task Init()
        {
            OriginalUnits.Clear();
            RecentUnits.Clear();
            ListUnits.Clear();
            var uLib = new UnitDBLibrary();
            ListUnits.AddRange(uLib.Select().Select(x => new UnitViewModel(x.Unit)));
            RpSelectedListUnit.Value = ListUnits.FirstOrDefault();

            using (var db = new UnitDBContext())
            {
                OriginalUnits.AddRange((await db.Units.OrderBy(x => x.DisplayOrder).ToListAsync()).Select(x => new UnitViewModel(x.Unit)));
                RpSelectedOriginalUnit.Value = OriginalUnits.FirstOrDefault();
                RecentUnits.AddRange((await db.RecentUnits.OrderBy(x => x.DisplayOrder).ToListAsync()).Select(x => new UnitViewModel(x.Unit)).ToList());
                RpSelectedRecentUnit.Value = RecentUnits.FirstOrDefault();
            }
        }

        /// <summary>
        /// Moves the selected unit to the head of the recent list and keeps at most ten entries. A
        /// null or empty selection leaves the table untouched.
        /// </summary>
        public void AddSelectedUnitToRecent()
        {
            var unit = RpSelectedUnit.Value?.Name;

            if (string.IsNullOrEmpty(unit)) return;

            using (var db = new UnitDBContext())
            using (var trans = db.Database.BeginTransaction())
            {
                // Every row is deleted and the kept rows are added back in the new order inside
                // one transaction, so a failure before Commit leaves the old list in place.
                var records = db.RecentUnits.ToList();
                db.RecentUnits.RemoveRange(records);
                db.SaveChanges();
                // Any existing row for the same unit is dropped so the unit appears once. Example:
                // with recent [kg, m, L], choosing m gives [m, kg, L].
                var crnt = records.FirstOrDefault(x => x.Unit == unit);
                if (crnt != null) records.Remove(crnt);
                var record = new RecentUnitDbEntity { Unit = unit };
                records.Insert(0, record);
                // Only the first ten entries are added back, with DisplayOrder 1 to 10. With ten
                // stored units and a new one there are eleven entries, and the oldest is left out.
                foreach (var i in Enumerable.Range(0, Math.Min(records.Count, 10)))
                {
                    records[i].DisplayOrder = i + 1;
                    db.RecentUnits.Add(records[i]);
                }

                db.SaveChanges();
                trans.Commit();
                // The returned Task is not awaited, so only the part of Init before its first
                // await runs before this method returns.
                Init();
            }
        }
        private void SelectedChanged(UnitViewModel unit)
        {
            RpSelectedUnit.Value = unit;
        }

        /// <summary>
        /// Rebuilds FilteredUnits only when the text differs from the last call; null or empty text
        /// just clears it.
        /// </summary>
        public void UpdateEditingUnit(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                FilteredUnits.Clear();
            }
            else if (editingUnit != text)
            {
                var selected = RpSelectedListUnit.Value;
                FilteredUnits.Clear();
                // Contains is a case-sensitive substring test over the list units followed by the
                // ordered units, so a name found in both lists appears twice.
                FilteredUnits.AddRange(ListUnits.Concat(OriginalUnits).Where(x => x.Name.Contains(text)));
                // The filtered selection is taken from FilteredUnits: the entry named like the current
                // list selection, otherwise the first filtered unit.
                RpSelectedFilteredUnit.Value = FilteredUnits.Where(x => x.Name == selected?.Name).FirstOrDefault() ?? FilteredUnits.FirstOrDefault();
            }
            // Stored even when empty, so typing the earlier text again after clearing still
            // rebuilds the list.
            editingUnit = text;
        }
        
        public void Dispose()
        {
            Privizo.Common.DocumentManager.ClearPopupInstance();
        }

        /// <summary>
        /// Wraps one unit name; Name is fixed at construction and is the text the list boxes
        /// display.
        /// </summary>
        public class UnitViewModel : BindableBase
        {
            public UnitViewModel(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }
    }
}
