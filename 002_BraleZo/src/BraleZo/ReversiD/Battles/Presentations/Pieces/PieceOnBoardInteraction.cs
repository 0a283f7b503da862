/*
 * Board piece touch behaviour: a long press on a non-secret piece shows its detail, first clearing
 * backstage selection and highlighting puttable cells except in how-to-battle mode.
 */
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Presentations.Pieces{
	
	public class PieceOnBoardInteraction : PieceInteraction{
		
		public PieceOnBoardInteraction ()
		{
		}

		protected override void ShowCharacterDetailPanel (ITouchMessage message)
		{
			//タップしたオブジェクトのgameObject取得
			if (!CheckShowCharacterCondition (message)) {
				return;
			}

			//バックステージカードの選択状態リセット
			if (!ApplicationSettings.IsGameModeHowToBattle){
				BackstagePresentation.PlayerBS.UnSelectGameFigure();
				ComboablePresentation.HighlightPuttableCells();
			}

			ShowCharaDetail ();
		}
	}
}
