/*
 * Defines login bonus item states, with UNKNOWN as 0, and a view that has Build and a Show taking
 * a completion callback.
 */
#region Usage

using System;
using UnityEngine;
using BraleZo.ReversiD.Models;

#endregion

namespace BraleZo.ReversiD.Main.Views
{
	public enum LoginBonusItemStatus
	{
		UNKNOWN = 0,
		END, //ログインボーナス終了
		ACTIVE, // 該当日にログインボーナス
		STILL, //まだ
	}

	interface ILoginBonusView
	{
		void Build();
		void Show(Action callback);
	}
}
