using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// バナー情報.
	/// </summary>
	public class ImmutableBannerListModel : AppModel, System.Collections.IEnumerable
	{
		protected List<ImmutableBannerModel> mBanners;
		protected List<ImmutableBannerModel> mBannersInSession;

		/// <summary>
		/// 最小限のコンストラクタ.
		/// </summary>
		/// <param name="node">JSONノードの参照.</param>
		public ImmutableBannerListModel( JSONNode node )
		{
			Parse( node );
		}

		/// <summary>
		/// バナー情報リストのサイズ.
		/// 開催期間中のバナーのみカウントされます。
		/// </summary>
		/// <value>バナー情報リストのサイズ.</value>
		public int Count { get { return mBannersInSession.Count; } }

		/// <summary>
		/// 指定したインデックスのバナー情報を取得[get]
		/// </summary>
		/// <param name="index">インデックス.</param>
		/// <value>Index of the card.</value>
		public ImmutableBannerModel this [int index] { get { return mBannersInSession[index]; } }

		/// <summary>
		/// 開催期間中のバナーの Enumerator を取得する.
		/// </summary>
		/// <returns>The enumerator.</returns>
		public System.Collections.IEnumerator GetEnumerator( )
		{
			return new ListEnumerator<ImmutableBannerModel>( mBannersInSession );
		}

		/// <summary>
		/// バナー情報モデルを生成する
		/// </summary>
		/// <param name="node">JSONノードの参照.</param>
		protected virtual ImmutableBannerModel CreateBannerModel( JSONNode node )
		{
			return new ImmutableBannerModel( node );
		}
		
		/// <summary>
		/// class の中にある Parse()
		/// </summary>
		/// <param name="node">Node.</param>
		private void Parse( JSONNode node )
		{

			mBanners = new List<ImmutableBannerModel>();
			mBannersInSession = new List<ImmutableBannerModel>();
			
			// A null node leaves both lists empty rather than null.
			if( node == null ) {
				return;
			}

			foreach( JSONNode n in node.AsArray ) {
				ImmutableBannerModel banner = CreateBannerModel ( n );
				// && binds tighter than ||, so this accepts any non-UNKNOWN type. The NOTICE
				// clause adds nothing.
				if( banner.Type != BattleBannerType.UNKNOWN || banner.Type == BattleBannerType.NOTICE && banner.Content != BattleBannerContent.UNKNOWN )
				{
				    mBanners.Add( banner );
					// In-session state is captured once here and is not re-evaluated later.
					if( banner.InSession )
					{
						mBannersInSession.Add( banner );
					}
				}
			}
		}
	}
}
