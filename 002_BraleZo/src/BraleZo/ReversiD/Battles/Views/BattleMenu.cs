/*
 * Builds the in-battle options menu from an SWF asset. The menu is a centred panel with effect,
 * BGM and SE toggles, an optional stamp toggle, and give-up and close buttons, labelled either
 * with the PvP opponent or with quest area and stage text. Create makes and scales the panel, and
 * BuildAsPvP or BuildAsQuest then sets the starting toggle states and adds the text. Show attaches
 * the mouse handlers and adds the panel to the overlay, and Close detaches them and removes it.
 * Each toggle keeps its state in its asset's frame (2 on, 1 off), but the stamp toggle sends its
 * taps through the shared touch mediator and flips when the message comes back.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using Asset = BraleZo.ReversiD.Assets.LinkageSWF;

namespace BraleZo.ReversiD.Battles.Views
{
	//[REVERSID-2442]３つ目のアイコンを追加する変更
	public class BattleMenu : MovieClip
	{
		private readonly ToggleBtn effect;
		private readonly ToggleBtn bgm;
		private readonly ToggleBtn se;
		/// <summary>
		/// Null when the chosen layout has no toggle_stamp child, which is why every use of it is
		/// guarded.
		/// </summary>
		private readonly ToggleBtnColleague stamp;

		/// <summary>
		/// Created only in BuildAsQuest and stays null on the PvP path.
		/// </summary>
		private UnityTTFBitmapTextField progress;

		public BattleMenu(MovieClip asset, bool isPvP, PvPType pvpType)
		{
			asset.mouseEnabled = false;
			this.addChild (asset);

			var cont = asset.getChildByName<MovieClip> ("cont");
			// Frame 1 is for quests, 3 for class matches and 2 for any other PvP type. The frame
			// is set before the named buttons are looked up inside cont.
			cont.gotoAndStop (!isPvP ? 1 : pvpType == PvPType.CLASS_MATCH ? 3 : 2);	// 2:相性対戦専用
			this.effect = new ToggleBtn (cont.getChildByName<MovieClip> ("btn0")) { name = "effect" };
			this.addChild (this.effect);
			this.bgm = new ToggleBtn (cont.getChildByName<MovieClip> ("btn1")) { name = "bgm" };
			this.addChild (this.bgm);
			this.se = new ToggleBtn (cont.getChildByName<MovieClip> ("btn2")) { name = "se" };
			this.addChild (this.se);

			//[REVERSID-2442]３つ目のアイコンを追加する変更
			var stampDraw = cont.getChildByName<MovieClip> ("toggle_stamp");
			// Without a stamp clip in this layout the field stays null.
			if (stampDraw != null)
			{
				this.stamp = new ToggleBtnColleague (stampDraw) { name = "stamp" };
				this.addChild (this.stamp);
			}

			// Give-up and close are plain buttons told apart only by their names, and no handlers
			// are attached to them here.
			var giveup = new Btn (cont.getChildByName<MovieClip> ("giveup")) { name = "giveup" };
			this.addChild (giveup);

			var close = new Btn (cont.getChildByName<MovieClip> ("close")) { name = "close" };
			this.addChild (close);
		}

		public static BattleMenu Create(bool isPvP, PvPType pvpType)
		{
			var mc = new BattleMenu (
				Asset.CreateMovieClip (Asset.EMBED_ALERT, "battleMenu"),
				isPvP,
				pvpType
			);
			mc.x = UnityEngine.Screen.width / 2;
			mc.y = UnityEngine.Screen.height / 2;
			// Scales the unscaled panel to the screen height, then to 80% of it. With a 1080-pixel
			// screen and a 1350-unit panel, scale is 0.8 and the final factor is 0.64, giving a
			// panel 864 pixels tall.
			var scale = 1f / (mc.height / UnityEngine.Screen.height);
			mc.scaleX = scale * 0.8f;
			mc.scaleY = scale * 0.8f;
			return mc;
		}

		public void BuildAsPvP(string opponentName, bool withEffect, bool enabledBGM, bool enabledSE, bool isMuteStamp, string pvpType = null)
		{
			this.effect.Value = withEffect;
			this.bgm.Value = enabledBGM;
			this.se.Value = enabledSE;

			//[REVERSID-2442]３つ目のアイコンを追加する変更
			if (this.stamp != null)
			{
				// The stamp toggle shows on when stamps are not muted, so it stores the inverse of
				// isMuteStamp.
				this.stamp.Value = !isMuteStamp;
			}

			var opponentField = ReversidText.CreateTF (FontFace.MODEMIN, 60, ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 2);
			opponentField.width = 800;
			opponentField.height = 120;
			// Offsetting by half the width centres the text on the panel's origin, which Create
			// placed at screen centre, and the negative y puts it above that centre.
			opponentField.x = -opponentField.width / 2;
			opponentField.y = -385;
			opponentField.text = opponentName;
			this.addChild (opponentField);

			// The type label is added only for a non-empty pvpType.
			if (!string.IsNullOrEmpty(pvpType))
			{
				var typeField = ReversidText.CreateTF (FontFace.MODEMIN, 35, ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 0);
				typeField.width = 800;
				typeField.height = 100;
				typeField.x = -typeField.width / 2;
				typeField.y = -555;
				typeField.text = pvpType;
				this.addChild (typeField);
			}
		}

		/// <summary>
		/// Unlike the PvP path, this leaves the stamp toggle at the off state set by its
		/// constructor.
		/// </summary>
		public void BuildAsQuest(bool enabledBGM, bool enabledSE, bool reqEffect, string areaName, string stageName, Env env, int areaID, string stageID)
		{
			this.bgm.Value = enabledBGM;
			this.se.Value = enabledSE;
			this.effect.Value = reqEffect;

			var areaNameField = ReversidText.CreateTF (FontFace.MODEMIN, 36, ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 2);
			areaNameField.width = 800;
			areaNameField.height = 60;
			areaNameField.x = -areaNameField.width / 2;
			areaNameField.y = -558;
			areaNameField.text = areaName;
			this.addChild (areaNameField);

			var stageNameField = ReversidText.CreateTF (FontFace.MODEMIN, 58, ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 0);
			stageNameField.width = 800;
			stageNameField.height = 100;
			stageNameField.x = -stageNameField.width / 2;
			stageNameField.y = -496;
			stageNameField.text = stageName;
			this.addChild (stageNameField);

			var placeField = ReversidText.CreateTF (FontFace.MARVERICK, 30, ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 2);
			placeField.width = 800;
			placeField.height = 400;
			placeField.x = -stageNameField.width / 2;
			placeField.y = -392;
			// Event stages get a fixed label. Otherwise area 3 and stage "2" give "AREA3  STAGE2".
			placeField.text = env != Env.EVENT ? string.Format ("AREA{0}  STAGE{1}", areaID, stageID) : "EVENT STAGE";
			this.addChild (placeField);

			// Left empty here and filled later by Initialize(int, int).
			this.progress = ReversidText.CreateTF (FontFace.MARVERICK, 72, ReversidColor.BATTLE_MENU, TextFieldAlign.CENTER, 1.2f, 2);
			this.progress.width = 800;
			this.progress.height = 100;
			this.progress.x = -stageNameField.width / 2;
			this.progress.y = -320;
			this.addChild (this.progress);

		}

		public void Initialize()
		{
		}

		/// <summary>
		/// Needs BuildAsQuest to have run first, because that is where progress is created. A
		/// battleId of 2 and battleTotal of 5 show "BATTLE 2/5".
		/// </summary>
		public void Initialize(int battleId, int battleTotal)
		{
			this.progress.text = string.Format ("BATTLE {0}/{1}", battleId, battleTotal);
			this.Initialize ();
		}

		/// <summary>
		/// Each call adds one new MOUSE_DOWN listener per toggle. A second Show without a Close in
		/// between would make every tap toggle twice and leave the value unchanged.
		/// </summary>
		public void Show()
		{
			this.effect.Initialize ();
			this.bgm.Initialize ();
			this.se.Initialize ();
			//[REVERSID-2442]３つ目のアイコンを追加する変更
			if (this.stamp != null)
			{
				this.stamp.Initialize ();
			}
			Overlay2DCamera.AddToDisplayList (this, false, Layer.STAGE);
		}

		public void Close()
		{
			// Removes the toggles' mouse listeners and the stamp toggle's mediator registration,
			// but keeps the values they hold.
			this.effect.Reset ();
			this.bgm.Reset ();
			this.se.Reset ();
			//[REVERSID-2442]３つ目のアイコンを追加する変更
			if (this.stamp != null)
			{
				this.stamp.Reset ();
			}
			UniSWFUtils.RemoveFromDisplayList (this);
		}

		/// <summary>
		/// Does the same as Close and releases nothing else.
		/// </summary>
		public void Destroy()
		{
			this.Close ();
		}
	}

	public class Btn : MovieClip
	{
		public Btn(MovieClip asset)
		{
			this.addChild (asset);
			// The asset's children take no mouse events, so hits land on the button itself.
			this.mouseChildrenEnabled = false;
		}
	}

	public class ToggleBtn : MovieClip
	{
		protected readonly MovieClip mc;

		public ToggleBtn(MovieClip asset)
		{
			this.addChild (asset);
			this.mc = asset;
			this.mouseChildrenEnabled = false;
			// Every toggle starts off (frame 1) until a Build method sets it.
			Value = false;
		}

		public bool Value
		{
			// The state lives in the asset's frame, so any code that moves that clip's frame also
			// changes Value.
			get{ return this.mc.currentFrame == 2; }
			set{ this.mc.gotoAndStop (value ? 2 : 1); }
		}

		public virtual void Initialize()
		{
			// Flips on each press. Reset later removes this listener along with any other
			// MOUSE_DOWN listener.
			this.addEventListener (MouseEvent.MOUSE_DOWN, (e) => {
				Value = !Value;
			});
		}

		public virtual void Reset()
		{
			this.removeAllEventListeners (MouseEvent.MOUSE_DOWN);
		}
	}

	//[REVERSID-2442]３つ目のアイコンを追加する変更
	public class ToggleBtnColleague : ToggleBtn, IColleague
	{
		public ToggleBtnColleague(MovieClip asset) : base(asset)
		{
		}

		/// <summary>
		/// Does not call the base, so a press never flips the value directly. It only sends a
		/// message through the mediator, and the flip happens in Receive.
		/// </summary>
		public override void Initialize()
		{
			TouchEventMediator.Instance.AddColleague (this);
			this.addEventListener (MouseEvent.MOUSE_DOWN, OnMouseDownHandler);
		}

		public override void Reset()
		{
			base.Reset ();
			this.DestroyColleague ();
		}

		private void OnMouseDownHandler(CEvent e)
		{
			this.SendMessage (new UniSWFTouchMessage(BattleUIEvent.TapStampToggleButton, this, e));
		}

		public void SendMessage(ITouchMessage message = null)
		{
			TouchEventMediator.Instance.Listen (message);
		}

		public void Receive(ITouchMessage message)
		{
			if (message.TouchEvent == BattleUIEvent.TapStampToggleButton)
			{
				// Sets this toggle to the opposite of the sender's value, so when the sender is
				// this button the value flips once.
				this.Value = !((ToggleBtn)message.Colleague).Value;
			}
			else if (message.TouchEvent == BattleUIEvent.Destroy)
			{
				// A Destroy event unregisters the toggle the same way Reset does.
				DestroyColleague ();
			}
		}

		public bool Receivable
		{
			get{ return true; }
		}

		public void DestroyColleague()
		{
			TouchEventMediator.Instance.RemoveColleague (this);
			this.removeAllEventListeners (MouseEvent.MOUSE_DOWN);
		}
	}
}
