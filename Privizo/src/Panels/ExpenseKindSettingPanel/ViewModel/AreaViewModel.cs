/*
 * Holds one target area for display: an id, a name, a main-area flag, the other areas it can link
 * to and the link currently chosen. The entity constructor chains to the id/name constructor and
 * then keeps the entity, while the parameterless one starts empty through Clear.
 */
using Reactive.Bindings;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Managers;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Privizo.Panels.ExpenseKindSettingPanel.ViewModel
{
	public class AreaViewModel
	{
		public int Id { get; set; }
		public ReactiveProperty<string> RpName { get; } = new ReactiveProperty<string>();
		public ReactiveProperty<bool> RpIsMainArea { get; } = new ReactiveProperty<bool>(false);
		public IList<AreaViewModel> LinkAreas { get; } = new ObservableCollection<AreaViewModel>();
		public ReactivePropertySlim<AreaViewModel> RpSelectedLinkArea { get; } = new ReactivePropertySlim<AreaViewModel>();
		/// <summary>
		/// Null unless the area was built from an entity.
		/// </summary>
		public ExpenseTargetAreaEntity Entity { get; }
		public AreaViewModel()
		{
			Clear();
		}
		public AreaViewModel(int id, string name, bool isMainArea)
		{
			Id = id;
			RpName.Value = name;
			RpIsMainArea.Value = isMainArea;
		}
		public AreaViewModel(ExpenseTargetAreaEntity entity, bool isMainArea)
			: this(entity.ExpenseTargetAreaId, entity.ExpenseTargetAreaName, isMainArea)
		{
			Entity = entity;
		}

		/// <summary>
		/// A copy of another area, offered as a link choice.
		/// </summary>
		public AreaViewModel(AreaViewModel source)
			: this(source.Id, source.RpName.Value, source.RpIsMainArea.Value)
		{
			Entity = source.Entity;
		}

		public void Clear()
		{
			// An Id of -1 marks an empty area. Clear leaves LinkAreas and the selected link as
			// they are.
			Id = -1;
			RpName.Value = "";
			RpIsMainArea.Value = false;
		}

		public override string ToString()
		{
			return $"({Id}){RpName.Value} リンク={RpSelectedLinkArea.Value?.RpName.Value}";
		}
	}
}
