/*
 * A shop variant of the navigation bar that, after the base bar builds its children, calls
 * SetRightItem with null and 12f.
 */
using System;
using UnityEngine;
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Views
{
	public class NavigationBarShop : NavigationBar {

		public NavigationBarShop(Action<NavigationBar> selectedCallback) : base(selectedCallback) {}

		#region funcitons

		override protected void AddChildren() {
			base.AddChildren();
			SetRightItem(null, 12f);
		}

		#endregion
	}
}
