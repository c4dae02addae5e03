/*
 * Scrolls the attached DataGrid so that its currently selected item is in view whenever the
 * trigger fires; the parameter is ignored.
 */
using System;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Privizo.Function.KisoTankaSentaku.View
{
	/// <summary>
	/// DataGridのスクロールを実施するビヘイビアです。
	/// </summary>
	public class DataGridScrollAction : TriggerAction<DataGrid>
	{
		protected override void Invoke( Object parameter )
		{
			if ( AssociatedObject.SelectedItem != null )
				AssociatedObject.ScrollIntoView( AssociatedObject.SelectedItem );
		}
	}
}
