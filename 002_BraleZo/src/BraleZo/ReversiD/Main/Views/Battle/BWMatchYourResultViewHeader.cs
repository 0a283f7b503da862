/*
 * Builds the team header for the result view: sets the base clip to the frame for the team and
 * adds a right-aligned name line made of a team colour word and the team name.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	/// <summary>
	/// チーム表示ビュー
	/// </summary>
	public class BWMatchYourResultViewHeader : AppDisplayObjectContainer
	{
		/// <summary>
		/// 名前
		/// </summary>
		private UnityTTFBitmapTextField mName_txt;

		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="asset_mc">アセット</param>
		/// <param name="team">チーム</param>
		/// <param name="teamName">チーム名</param>
		public BWMatchYourResultViewHeader(MovieClip asset_mc, BWMatchTeam team, string teamName)
			: base(asset_mc)
		{
			AddChildren(team, teamName);
		}

		/// <summary>
		/// 子要素の追加
		/// </summary>
		/// <param name="team">チーム</param>
		/// <param name="teamName">チーム名</param>
		private void AddChildren(BWMatchTeam team, string teamName)
		{
			MovieClip top_mc = AsMovieClip(mAsset_mc, "base");
			// The enum value is used directly as the frame number, so the base clip's frames must
			// follow the BWMatchTeam numbering.
			top_mc.gotoAndStop((int)team);

			var textFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO
				, ColorUtils.HexToColor(0xF1F1F1)
				, 30
				, TextFieldAlign.RIGHT
				, false, 1.2f);
			mName_txt = ReversidText.CreateField(textFormat);
			// Right alignment across a width of 970 starting at x 0 puts the end of the text at x
			// 970.
			mName_txt.width = 970;
			mName_txt.x = 0;
			mName_txt.y = 30;
            // B maps to 黒 and W to 白; any other team gives an empty prefix. For example, W with
            // "Alpha" shows "白チーム：Alpha".
            string top_team = team == BWMatchTeam.B ? "黒" : team == BWMatchTeam.W ? "白" : string.Empty;
			mName_txt.text = top_team + "チーム：" + teamName;
			mAsset_mc.addChild(mName_txt);
		}
	}
}
