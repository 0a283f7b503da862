/*
 * Decides, when the app returns from the background, whether the time away counts as a disconnect.
 * Suspend(true) stores the current UTC Unix time in a static field. Suspend(false) compares the
 * elapsed seconds with SUSPEND_LIMIT_TIME: above it, a player disconnect is reported; otherwise
 * the stored time is cleared.
 */
using System;

namespace BraleZo.ReversiD.PvPs
{
	public class PvNPCConnection
	{
		#region 状態登録
		
		/// バックグラウンドに行っていた時間を見て切断処理と復旧処理の切り分けを行う
		private static readonly int SUSPEND_LIMIT_TIME = 10;
		
		private static System.DateTime UNIX_EPOCH = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		
		private long UnixTime
		{
			get{ return (long)(System.DateTime.Now.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;	}
		}
		
		/// <summary>
		/// Static, so the value is shared by every instance, and each constructor or Destroy clears
		/// it for all of them.
		/// </summary>
		private static long _resumeTime;
		
		#endregion
		
		public PvNPCConnection()
		{
			ResetTime();
		}
		
		
		#region 生存確認
		
		private void ResetTime()
		{
			_resumeTime = 0;
		}
		
		public void Suspend(bool onBackground, PvP pvp)
		{
			if( onBackground )
			{
				_resumeTime = UnixTime;
			}else{
				// A zero mark means no background entry was recorded, which gives 0 elapsed
				// seconds; 11 seconds away disconnects, while exactly 10 does not.
				long time = _resumeTime == 0 ? 0 : UnixTime - _resumeTime;
				if(time > SUSPEND_LIMIT_TIME)
				{
					pvp.PlayServer.InvokeDisconnectPlayerCallBack(null);
				}else{
					ResetTime();
				}
			}
		}
		
		#endregion
		
		public void Destroy()
		{
			ResetTime();
		}
	}
}
