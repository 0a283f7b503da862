using System;
using SimpleJSON;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;

namespace BraleZo.ReversiD.Main.Models
{
	// バナー情報
	public class ImmutableBannerModel : AppModel
	{

		public ImmutableBannerModel( JSONNode node )
		{
			Parse( node );
		}

		/// <summary>
		/// バナーのタイプ
		/// </summary>
		/// <value>エリアの種類.</value>
		public BattleBannerType Type { get; private set; }
		
		/// <summary>
		/// お知らせの内容
		/// </summary>
		/// <value>エリアの種類.</value>
		public BattleBannerContent Content { get; private set; }

		/// <summary>
		/// URL？
		/// </summary>
		/// <value>The UR.</value>
		public string URL { get; private set; }

		/// <summary>
		/// バナー画像URL？
		/// </summary>
		/// <value>The banner UR.</value>
		public string BannerURL { get; private set; }

		/// <summary>
		/// 終了時間
		/// </summary>
		/// <value>The name of the banner.</value>
		public double ToTime { get; private set; }
		/// <summary>
		/// 開始時間
		/// </summary>
		/// <value>The name of the banner.</value>
		public double FromTime { get; private set; }
		
		/// <summary>
		/// イベント
		/// </summary>
		/// <value>The name of the banner.</value>
		public ImmutableBattleAreaModel EventArea { get; private set; }

		/// <summary>
		/// 開催期間中？
		/// </summary>
		/// <value>The name of the banner.</value>
		public bool InSession
		{
			// Evaluated against the clock on every read.
			get{ return APIClock.Instance.IsInSession( FromTime, ToTime );}
		}

		/// <summary>
		/// ガチャ名
		/// </summary>
		/// <value>The name of the banner.</value>
		public string GachaName { get; private set; }

		/// <summary>
		/// String で status info.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			return string.Format( "[ImmutableBannerModel: Type={0}, Content={1}, URL={2}, BannerURL={3}, ToTime={4}, FromTime={5}, EventArea={6}]", Type, Content, URL, BannerURL, ToTime, FromTime, EventArea );
		}


		protected virtual ImmutableBattleAreaModel CreateBattleAreaModel( BattleAreaType areaType, JSONNode node )
		{
			return new ImmutableBattleAreaModel( areaType, node );
		}

		/// <summary>
		/// クラス内のParse
		/// </summary>
		/// <param name="node">ノード.</param>
		void Parse( JSONNode node )
		{
			Type = ParseEnum<BattleBannerType>( node, "type", BattleBannerType.UNKNOWN );
			Content = ParseEnum<BattleBannerContent>( node, "content", BattleBannerContent.UNKNOWN );
			URL = ParseJSONValue<string>( node, "url", null );
			BannerURL = ParseJSONValue<string>( node, "banner_url", null );
			FromTime = ParseJSONValue( node, "from_time", 0.0d );
			ToTime = ParseJSONValue( node, "to_time", double.MaxValue );
			GachaName = ParseJSONValue(node, "gacha_name", string.Empty);
			switch( Type )
			{
				case BattleBannerType.EVENT :
				case BattleBannerType.COLOSSEUM :
				case BattleBannerType.CUP :
					// Event, colosseum and cup banners build their area from the same node, always
					// typed as EVENT.
					EventArea = CreateBattleAreaModel( BattleAreaType.EVENT, node );
					break;
				case BattleBannerType.NOTICE:
					// NOTICE banners re-read content with NONE as the default instead of UNKNOWN.
					this.Content = ParseEnum<BattleBannerContent>( (string)node[ "content" ], BattleBannerContent.NONE );
					break;
				case BattleBannerType.TRAINING_MATCH_INCENTIVE:
					// Incentive banners replace the server-sent URLs with values from StaticData.
					BannerURL = StaticData.Instance.TrainingMatchIncentiveBannerURL;
					URL = StaticData.Instance.TrainingMatchIncentiveURL;
					break;
				case BattleBannerType.CLASS_MATCH_INCENTIVE:
					BannerURL = StaticData.Instance.ClassMatchBannerURL;
					URL = StaticData.Instance.ClassMatchURL;
					break;
				case BattleBannerType.UNKNOWN :
					Debug.LogError("BattleBannerType is invalid.");
					break;

			}
		}
	}
}
