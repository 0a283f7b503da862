#region Usage

using System.Timers;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using Timer = System.Timers.Timer;

#endregion

namespace BraleZo.ReversiD.Services
{
	/// <summary>
	/// 生存確認信号
	/// </summary>
	internal interface ILiveStatus
	{
		/// 生存確認の開始
		void Start();

		/// 生存確認の停止
		void Stop();

		/// リセット
		void Reset();

		/// 放棄
		void Discard();
	}
}
