/*
 * Lays out a class match's battle conditions on a supplied plate asset: the board, the per-element
 * correction values and the deck cost cap. Each part is built from a named child clip of the plate
 * plus one field of the class-match info, then added back onto the plate. Destroy tears down the
 * three sub-views before removing the plate's children, which relies on the constructor having
 * created all three.
 */
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// クラスマッチのバトル条件(盤面・属性補正・コスト上限)を表示する
	/// </summary>
	public class ClassMatchDailyBattleInfoPlate : AppDisplayObjectContainer
	{
		private ImmutableClassMatchInfoModel mClassMatchInfo;

		private MovieClip mPlate_mc;

		private BattleBoardView mBattleBoardView;
		private ClassMatchElementCorrectionView mClassMatchElementCorrectionView;
		private ClassMatchMaxCostView mClassMatchMaxCostView;

		/// <summary>
		/// 新しく ClassMatchDailyBattleInfoPlate のインスタンスを作成、初期化します。
		/// </summary>
		/// <param name="asset">参照アセット</param>
		public ClassMatchDailyBattleInfoPlate(MovieClip asset, ImmutableClassMatchInfoModel classMatchInfo)
			: base(asset)
		{
			// The plate is the same clip handed to the base constructor. The sub-views are looked
			// up in it and added to it.
			this.mPlate_mc = asset;
			this.mClassMatchInfo = classMatchInfo;
			AddChildren();
			Layout();
		}

		/// <summary>
		/// ほかからの参照をすべて解除します。
		/// </summary>
		public override void Destroy()
		{
			// Each sub-view is destroyed before the children are removed, so each one releases its
			// own displays first.
			mBattleBoardView.Destroy();
			mClassMatchElementCorrectionView.Destroy();
			mClassMatchMaxCostView.Destroy();
			removeAllChildren();

			base.Destroy();
		}

		/// <summary>
		/// このオブジェクトを指定した位置に配置します。
		/// </summary>
		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren()
		{
			// The order follows the plate's layout: board, element correction, then cost. Each
			// step only reads its own named child clip.
			AddBoard();
			AddDailyBattleInfo();
			AddCost();
		}

		private void AddBoard()
		{
			MovieClip asset = AppDisplayObjectContainer.AsMovieClip(mPlate_mc, "Board");
			// The board view takes the board id as a string.
			mBattleBoardView = new BattleBoardView(asset, mClassMatchInfo.BoardId.ToString());

			mPlate_mc.addChild(mBattleBoardView);
		}

		private void AddDailyBattleInfo()
		{
			MovieClip asset = AppDisplayObjectContainer.AsMovieClip(mPlate_mc, "ElementCorrectionView");
			// The element correction view receives the correction object itself and reads its six
			// coefficients.
			mClassMatchElementCorrectionView = new ClassMatchElementCorrectionView(asset, mClassMatchInfo.ElementCorrection);
			mPlate_mc.addChild(mClassMatchElementCorrectionView);
		}

		private void AddCost()
		{
			MovieClip asset = AppDisplayObjectContainer.AsMovieClip(mPlate_mc, "MaxCostView");
			// The cost view is given the deck cost from the same class-match info.
			mClassMatchMaxCostView = new ClassMatchMaxCostView(asset, mClassMatchInfo.DeckCost);
			mPlate_mc.addChild(mClassMatchMaxCostView);
		}
	}
}
