/*
 * Radio menu for choosing a deck master for deck assist: each deck master becomes a row named by
 * DeckMasterHelper and checked when it matches the active one. When a card list was given, a row
 * is enabled only if DeckMasterHelper reports no disable reasons for it. Selecting a row stores it
 * in ActiveDeckMaster, and reset sets DeckMaster.UNKNOWN. Every row gets an info button that opens
 * an alert with the description and, for a disabled row, why it can't be chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
	/// <summary>
	/// デッキアシストの、デッキマスターを設定するためのコントローラ
	/// </summary>
	public class DeckAssistDeckMasterMenuViewController : RadioButtonMenuViewController
	{
		public DeckMaster ActiveDeckMaster { get; private set; }

		List<DeckMaster> mList;

		List<ImmutableCardModel> mCardList;

		public DeckAssistDeckMasterMenuViewController(DisplayObjectContainer container_mc, List<DeckMaster> deckMasterList, DeckMaster activeDeckMaster, List<ImmutableCardModel> cardList) : base(container_mc)
		{
			Title = "デッキアシスト";
			mList = deckMasterList;
			ActiveDeckMaster = activeDeckMaster;
			// May be null; CreateInfo then leaves ButtonEnabled as RadioButtonInfo set it.
			mCardList = cardList;
			// Built after ActiveDeckMaster and mCardList are assigned, because CreateInfo reads
			// both.
			SelectMenuInfoList = CreateSelectMenuList();
			FooterType = SelectMenuFooterType.RESET_COMPLETE;
		}

		protected override void OnSelectMenuCell(SelectMenuCell cell)
		{
			// Cell index equals list index, because the rows were built from mList in order.
			ActiveDeckMaster = mList[cell.Index];
			base.OnSelectMenuCell(cell);
		}

		protected override void OnSelectReset()
		{
			ActiveDeckMaster = DeckMaster.UNKNOWN;
			UncheckAll();
			base.OnSelectReset();
		}

		protected override DisplayObject CreateTitleIconAt(int index)
		{
			var deckMaster = mList[index];
			return IconFactory.CreateDeckMaster(deckMaster, 56);
		}

		protected override MovieClip CreateRightIconButtonAtIndex(int index)
		{
			return SelectMenuIconFactory.Info();
		}

		protected override void OnSelectRightIconButton(SelectMenuCell sender)
		{
			var deckMaster = mList[sender.Index];

			// デッキマスターの説明を表示する
			var title = AlertDefinition.EnumToTitle(AlertDefinition.Title.DECK_EDIT);
			var message = DeckMasterHelper.GetDescription(deckMaster);
			// Reason text is appended only for disabled rows; enabled rows show just the
			// description.
			if (!sender.ButtonEnabled)
			{
				// Only the DECK case reads these reasons; the other cases name one fixed
				// requirement.
				var disableReasons = DeckMasterHelper.GetDeckMasterDisableReasons(deckMaster, mCardList);
				switch (deckMaster)
				{
					case DeckMaster.COMBINATION:
						message += "神駒を10体以上所持していないため、選択できません。";
						break;
					case DeckMaster.CONTROL:
						message += "魔駒を10体以上所持していないため、選択できません。";
						break;
					case DeckMaster.BEATDOWN:
						message += "竜駒を10体以上所持していないため、選択できません。";
						break;
					// Lists every short kind; for example, short god and dragon pieces give
					// "神駒・竜駒・", and the Trim removes the trailing separator.
					case DeckMaster.DECK:
						var skip = string.Empty;
						if (disableReasons.Contains(DeckMasterDisableReason.SHORT_GOD))
						{
							skip += "神駒・";
						}
						if (disableReasons.Contains(DeckMasterDisableReason.SHORT_DEMON))
						{
							skip += "魔駒・";
						}
						if (disableReasons.Contains(DeckMasterDisableReason.SHORT_DRAGON))
						{
							skip += "竜駒・";
						}
						skip = skip.Trim('・');
						message += skip + "を4体以上所持していないため選択できません。";
						break;
				}
			}
			// Informational alert with no result handler and one close button.
			Alert.Create(CameraHelper.AlertLayer, title, message, (Action<IAlert, int>)null, "閉じる", "sfx_sys005");

			// After the alert, the base raises SelectMenuCellRightIconCallback if one is set.
			base.OnSelectRightIconButton(sender);
		}

		private List<ISelectMenuInfo> CreateSelectMenuList()
		{
			var sampleList = mList.Select<DeckMaster, RadioButtonInfo>(deckMaster =>
			{
				var info = CreateInfo(deckMaster);
				return info;
			}).Cast<ISelectMenuInfo>().ToList();
			return sampleList;
		}

		private RadioButtonInfo CreateInfo(DeckMaster deckMaster)
		{
			var info = new RadioButtonInfo(DeckMasterHelper.GetName(deckMaster), false);
			info.Checked = ActiveDeckMaster == deckMaster;
			if (mCardList != null)
			{
				// A row is enabled only when the helper returns an empty reason list for the given
				// cards.
				info.ButtonEnabled = DeckMasterHelper.GetDeckMasterDisableReasons(deckMaster, mCardList).Count == 0;
			}
			return info;
		}
	}
}
