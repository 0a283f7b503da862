/*
 * A local notification with a push id that registers when required and returns a bool from
 * Unregister.
 */
#region Usage

using UnityEngine;

#endregion

namespace BraleZo.ReversiD.Main.Notifications
{
	public interface ILocalNotification
	{
		string pushId { get;}
		void RegisterIfRequired();
		bool Unregister();
	}
}
