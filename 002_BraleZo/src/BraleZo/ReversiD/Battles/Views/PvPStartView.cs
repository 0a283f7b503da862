/*
 * Plays the animated face-off intro shown before a PvP battle. Two stacks of masked splash images
 * (player below centre, opponent above) are built on a screen-space uGUI canvas, and names,
 * official icons and one set of mode badges are built on this SWF display container. The caller
 * uses Create to build the container and register the static Instance, runs Build to create every
 * piece, then runs Show, which animates them, invokes the callback via the aura clip's frame, and
 * tears down the canvas and then the display-list entry. Destroy separately unloads the SWF and
 * the two textures held in static fields, and the static properties persist ids and a state in
 * PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.utils;
using obvato.unity.ui.uGUIProvider.Component;
using obvato.unity.ui.uGUIProvider;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace BraleZo.ReversiD.Battles.Views
{
	public class PvPStartView : DisplayObjectContainer, IPvPStartView
	{
        /// <summary>
        /// Values that ControlPanel's buttons write to DebutState before reloading scene 0; INIT is
        /// 0, which is also what DebutState returns when its key was never written.
        /// </summary>
        public enum State
        {
            INIT,
            RELOAD
        }

        /// <summary>
        /// Assigned by Create and set back to null by DisposeUniSWFObject at the end of Show, so it
        /// refers to the most recently created view until that teardown runs.
        /// </summary>
        public static IPvPStartView Instance { get; private set; }

		/// <summary>
		/// Root clip of the intro; the PlayerName, EnemyName, Aura, PlayerClassIcon and
		/// EnemyClassIcon children are looked up from it by name.
		/// </summary>
		private MovieClip Asset;

        private uGUICanvas canvas;
        private uGUIPanelComponent panel;

        private MovieClip oppositeNameMC;
		private MovieClip playerNameMC;
        private MovieClip playerOfficialIconMC;
        private MovieClip enemyOfficialIconMC;
        private MovieClip oppositeClassMatchIconMC;
        private MovieClip playerClassMatchIconMC;
        private MovieClip playerCupIconMC;
        private MovieClip enemyCupIconMC;
        private MovieClip bwPlayerTeamMC;
        private MovieClip bwOpponentTeamMC;

        /// <summary>
        /// Hidden in the constructor and started by Show; its current frame is what ExecCallBack
        /// polls to decide when to invoke the caller's callback.
        /// </summary>
        private MovieClip auraMC;

        private GameObject player;
		private GameObject enemy;
		private GameObject playerBg;
		private GameObject enemyBg;
		/// <summary>
		/// Each side is a nested stack: BGLayer1 on the canvas, BGLayer3 inside it, the portrait
		/// Image inside that, and a texture-less Flash inside the image, built in that order by
		/// CreatePlayerImage and CreateOppositeImage.
		/// </summary>
		private SplashImageComponent oppositeImage;
        private SplashImageComponent oppositeFlash;
		private SplashImageComponent oppositeBGLayer1;
		private SplashImageComponent oppositeBGLayer3;
		private SplashImageComponent playerImage;
        private SplashImageComponent playerFlash;
		private SplashImageComponent playerBGLayer1;
		private SplashImageComponent playerBGLayer3;

        /// <summary>
        /// Component added to the canvas GameObject by uGUIRegion; DisposeUnityGameobject disposes
        /// it before destroying that GameObject.
        /// </summary>
        private Loop loop;

		/// <summary>
		/// Starting ImagePosition of each background layer; Show tweens both to 0, so the two
		/// backgrounds slide in from values of opposite sign.
		/// </summary>
		private static float OPPOSITE_BG_LAYER1_START_POSITION = 0.3f;
		private static float PLAYER_BG_LAYER1_START_POSITION = -0.3f;

		/// <summary>
		/// Base texture size; CreateImage scales every image so IMAGE_WIDTH maps to the screen
		/// width, doubled in both directions.
		/// </summary>
		private static int IMAGE_WIDTH = 1024;
		private static int IMAGE_HEIGHT = 256;

		/// <summary>
		/// The width applies only to the opponent's field; the player's field is made as wide as
		/// the screen instead.
		/// </summary>
		private readonly static int NAME_TEXTFIELD_WIDTH = 700;
		private readonly static int NAME_TEXTFIELD_HEIGHT = 80;
        private readonly static int NAME_TEXTFIELD_FONTSIZE = 48;

        /// <summary>
        /// Snapshots of the name clips' x taken when the exit tween starts, so the exit slide
        /// continues from wherever the per-frame drift left the name.
        /// </summary>
        private float temp_opnameX;
        private float temp_plnameX;

        /// <summary>
        /// Entry x of each name clip in the Asset's local space, computed from a screen point 20 px
        /// in from the right edge (player) or the left edge (opponent).
        /// </summary>
        private float temp_plnameX_st;
        private float temp_opnameX_st;

        /// <summary>
        /// Subtracted from the doubled image height in CalculatePosition to get the vertical
        /// spacing of the stacks.
        /// </summary>
        private static float MASK_VERTEX_DIFF = 212;

        /// <summary>
        /// Loaded once when the class is first used; every Material made by CreateImage uses this
        /// mask texture and shader.
        /// </summary>
        private static Texture MASK = Resources.Load<Texture>("Masks/mask");
        private static Shader SHADER = Resources.Load<Shader>("Masks/Shader/VFMaskShader");

        /// <summary>
        /// Set by Build as soon as it is called and read by Show while it composes its routines, so
        /// Build must be called before Show to get the mode badges animated.
        /// </summary>
        private PvPType _pvpType;

        /// <summary>
        /// Static so Destroy can release them; Build assigns them.
        /// </summary>
        private static Texture2D _tex_player;
        private static Texture2D _tex_opposite;

        /// <summary>
        /// Fallback ids that the PlayerId and OppositeId getters return when PlayerPrefs has no
        /// stored value.
        /// </summary>
        public static string playerDefaultId = "g006";
        public static string oppositeDefaultId = "e007";

        private string playerId;
        private string oppositeId;

        /// <summary>
        /// Stored in PlayerPrefs, so the value survives scene reloads; until it is first set the
        /// getter returns playerDefaultId.
        /// </summary>
        public static string PlayerId
        {
            get
            {
                return PlayerPrefs.HasKey("xx_PlayerId_xx") ? PlayerPrefs.GetString("xx_PlayerId_xx") : playerDefaultId;
            }
            set
            {
                var _value = string.IsNullOrEmpty(value) ? oppositeDefaultId : value;
                PlayerPrefs.SetString("xx_PlayerId_xx", _value);
            }
        }

        /// <summary>
        /// Same scheme as PlayerId under its own key; setting null or an empty string stores
        /// oppositeDefaultId.
        /// </summary>
        public static string OppositeId
        {
            get
            {
                return PlayerPrefs.HasKey("xx_OppositeId_xx") ? PlayerPrefs.GetString("xx_OppositeId_xx") : oppositeDefaultId; ;
            }
            set
            {
                var _value = string.IsNullOrEmpty(value) ? oppositeDefaultId : value;
                PlayerPrefs.SetString("xx_OppositeId_xx", _value);
            }
        }

        /// <summary>
        /// Integer persisted in PlayerPrefs that defaults to 0 when unset; ControlPanel stores a
        /// State value here just before it reloads scene 0.
        /// </summary>
        public static int DebutState
        {
            get
            {
                return PlayerPrefs.HasKey("xx_DebutState_xx") ? PlayerPrefs.GetInt("xx_DebutState_xx") : 0;
            }
            set
            {
                PlayerPrefs.SetInt("xx_DebutState_xx", value);
            }
        }


        /// <summary>
        /// Returns null without touching Instance when the MainMC clip cannot be created, so
        /// callers must check the result; otherwise it registers the view, puts it on the stage
        /// layer and centres it on screen, which makes the fixed y offsets used later (350, -395,
        /// 420 and so on) relative to the screen centre.
        /// </summary>
        public static IPvPStartView Create()
		{
			var asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PVP_START, "MainMC");
			if (asset == null) 
			{
				return null;
			}
			
			Instance = new PvPStartView(asset);
            
			// Cast needed because Instance is typed as the interface and the display-list and
			// position members belong to the class.
			PvPStartView instance = (PvPStartView)Instance;
			UniSWFUtils.AddToDisplayList(instance, true, Layer.STAGE);
			
			instance.x = Screen.width / 2;
			instance.y = Screen.height / 2;

			return Instance;
		}

		/// <summary>
		/// Adds the clip and freezes it on its current frame so its timeline does not run before
		/// Show; everything else is created later by Build.
		/// </summary>
		public PvPStartView(MovieClip asset)
		{
			this.Asset = asset;
			this.addChild(asset);
			asset.stop();

            auraMC = asset.getChildByName<MovieClip>("Aura");
            // The aura stays invisible until Show raises its alpha 1.3 s into the sequence.
            auraMC.alpha = 0;
		}

		/// <summary>
		/// Builds the player's stack with target -1, which CalculatePosition turns into an offset
		/// below the centre; inner layers get their anchored positions overwritten after creation.
		/// </summary>
		private void CreatePlayerImage(Texture tex, Tribe tribe)
		{
			var data = new BackgroundDataobject(tribe);

			this.playerBGLayer1 = this.CreateImage(this.canvas, data.Background, -1);
			this.playerBGLayer1.AnchoredPosition3D = new Vector3(this.playerBGLayer1.AnchoredPosition3D.x, this.playerBGLayer1.AnchoredPosition3D.y, this.playerBGLayer1.AnchoredPosition3D.z);
			
			this.playerBGLayer3 = this.CreateImage(this.playerBGLayer1, data.BackgroundEffect, -1);
			// The effect layer sits 4 units up inside the background and starts at ImagePosition
			// -1 until Show animates it.
			this.playerBGLayer3.AnchoredPosition3D = new Vector3(0, 4, 0);
			this.playerBGLayer3.ImagePosition = -1;

			this.playerImage = this.CreateImage(this.playerBGLayer3, tex, -1);
			this.playerImage.AnchoredPosition3D = new Vector3(0, 0, 0);

            // Null texture: this layer only ever has its ImageAlpha tweened by Show, producing the
            // brief flash over the portrait.
            this.playerFlash = this.CreateImage(this.playerImage, null, -1);
            this.playerFlash.AnchoredPosition3D = new Vector3(0, 0, 0);
        }

		/// <summary>
		/// Mirrors CreatePlayerImage with target 1 (above the centre), and also shifts the
		/// background layer 3 units and the effect layer 1 unit along z.
		/// </summary>
		private void CreateOppositeImage(Texture tex, Tribe tribe)
		{
			var data = new BackgroundDataobject(tribe);

			this.oppositeBGLayer1 = this.CreateImage(this.canvas, data.Background, 1);
			// Starts at the same value Show's first background tween begins from, so the slide has
			// no jump.
			this.oppositeBGLayer1.ImagePosition = OPPOSITE_BG_LAYER1_START_POSITION;
			this.oppositeBGLayer1.AnchoredPosition3D = new Vector3(this.oppositeBGLayer1.AnchoredPosition3D.x, this.oppositeBGLayer1.AnchoredPosition3D.y, this.oppositeBGLayer1.AnchoredPosition3D.z - 3);
			
			this.oppositeBGLayer3 = this.CreateImage(this.oppositeBGLayer1, data.BackgroundEffect, 1);
			this.oppositeBGLayer3.ImagePosition = -1;
			this.oppositeBGLayer3.AnchoredPosition3D = new Vector3(0, 4, -1);

			this.oppositeImage = this.CreateImage(this.oppositeBGLayer3, tex, 1);
			this.oppositeImage.AnchoredPosition3D = new Vector3(0, 0, 0);

            this.oppositeFlash = this.CreateImage(this.oppositeImage, null, 1);
            this.oppositeFlash.AnchoredPosition3D = new Vector3(0, 0, 0);
        }

		/// <summary>
		/// Right-aligned field as wide as the screen, placed so its right edge ends 20 px left of
		/// the PlayerName clip's origin; the text therefore extends leftwards from that point.
		/// </summary>
		private void CreatePlayerNameTextField(string name, bool isOfficial)
		{
			var tf = ReversidText.CreateTF(FontFace.MODEMIN, PvPStartView.NAME_TEXTFIELD_FONTSIZE, ReversidColor.WHITE, TextFieldAlign.RIGHT, 1.2f, 2f);	
			tf.width = Screen.width;
            tf.x = -tf.width - 20;
			tf.height = PvPStartView.NAME_TEXTFIELD_HEIGHT;
			tf.text = name;

			this.playerNameMC = Asset.getChildByName<MovieClip>("PlayerName");
			this.playerNameMC.addChild(tf);

            // The icon's x estimates the text's pixel width as the GetTextWidth result times (48 +
            // 2) / 2 = 25; for example a result of 6 gives 150, so the icon sits at -150 - 28 -
            // its own width, just left of the text.
            var nameWidth = Utils.CharUtils.GetTextWidth(tf.text);

            playerOfficialIconMC = IconFactory.Official();
            playerOfficialIconMC.x = -(nameWidth * (PvPStartView.NAME_TEXTFIELD_FONTSIZE + 2) / 2) - 8 - 20 - playerOfficialIconMC.width;
            playerOfficialIconMC.y -= 2;
            playerOfficialIconMC.visible = isOfficial;
            playerNameMC.addChild(playerOfficialIconMC);

            // Hidden and placed 350 below the centre; Show fades it in while sliding it.
            playerNameMC.alpha = 0;
            playerNameMC.y = 350;

            // Converts the screen point 20 px in from the right edge into the Asset's local space;
            // Show slides the name in from this x plus 200.
            Vector2 vec = new Vector2(Screen.width - 20, 0);
            temp_plnameX_st = Asset.globalToLocal(vec).x;
        }

		/// <summary>
		/// Left-aligned 700-wide field; when the official icon is shown the text is pushed right by
		/// the icon width plus 8, with the icon itself at x 0.
		/// </summary>
		private void CreateEnemyNameTextField(string name, bool isOfficial)
		{
            var tf = ReversidText.CreateTF(FontFace.MODEMIN, PvPStartView.NAME_TEXTFIELD_FONTSIZE, ReversidColor.WHITE, TextFieldAlign.LEFT, 1.2f, 2f);
            enemyOfficialIconMC = IconFactory.Official();

            tf.width = PvPStartView.NAME_TEXTFIELD_WIDTH;
			tf.height = PvPStartView.NAME_TEXTFIELD_HEIGHT;
			tf.text = name;
			tf.x = isOfficial ? enemyOfficialIconMC.width + 8 : 0;
			tf.y = 0;

            this.oppositeNameMC = Asset.getChildByName<MovieClip>("EnemyName");
            oppositeNameMC.alpha = 0;
            // Hidden and placed 395 above the centre.
            oppositeNameMC.y = -395;
			this.oppositeNameMC.addChild(tf);

            enemyOfficialIconMC.x = 0;
            enemyOfficialIconMC.y -= 2;
            enemyOfficialIconMC.visible = isOfficial;
            this.oppositeNameMC.addChild(enemyOfficialIconMC);

            // Local x of the point 20 px in from the screen's left edge; Show slides the opponent
            // name in from this x minus 200.
            Vector2 vec = new Vector2(20, 0);
            temp_opnameX_st = Asset.globalToLocal(vec).x;
        }

		/// <summary>
		/// Sizes an image to twice the base texture at screen scale, turns it to the main camera's
		/// rotation, places it at CalculatePosition(target), zeroes its local z and resets its
		/// scale to 1. Each image gets its own Material, so changing one image's material values
		/// does not affect the others.
		/// </summary>
		private SplashImageComponent CreateImage(uGUIGameObject parent, Texture tex, float target)
		{
			// For example, a 1280 px wide screen gives baseScale 1.25 and an image of 2560 x 640.
			var baseScale = (float)Screen.width / (float)IMAGE_WIDTH;
			var image = parent.AddChild<SplashImageComponent>();
			image.Width = PvPStartView.IMAGE_WIDTH * 2 * baseScale;
			image.Height = (PvPStartView.IMAGE_HEIGHT * 2) * baseScale;
			image.Transform.rotation = Camera.main.transform.rotation;
			var position = this.CalculatePosition(target);
			image.X = position.x;
			image.Y = position.y;
			image.RectTransform.localPosition = new Vector3(image.RectTransform.localPosition.x, image.RectTransform.localPosition.y, 0);
			image.RectTransform.localScale = new Vector3(1, 1, 1);

			var mat = new Material(SHADER);
			mat.SetTexture("_MaskTex", MASK);
			// _Alpha starts at 0 on every new material.
			mat.SetFloat("_Alpha", 0);
			image.Material = mat;
            image.Texture = tex;

            return image;
		}

        /// <summary>
        /// Returns an empty clip when classMatchId is null or its upper-cased form is not a
        /// ClassMatchId name, so callers can always add and animate the result; a valid id selects
        /// the plate frame equal to the enum's integer value.
        /// </summary>
        private MovieClip GetClassMatchIcon(string classMatchId = null, string classRankId = null)
        {
            var icon = new MovieClip();
            if (classMatchId == null) return icon;

            string id = classMatchId.ToUpper();
            if (!Enum.IsDefined(typeof(ClassMatchId), id)) return icon;

            var _id = (ClassMatchId)Enum.Parse(typeof(ClassMatchId), id);

            icon = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_CLASSMATCH_PLATE, "ClassPlateM");
            icon.gotoAndStop((int)_id);
            icon.scaleX = icon.scaleY = 0.5f;

            // Rank
            var rank = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_ClassRanking");

            // An empty or null rank id shows frame 101; otherwise the rank id is used as a frame
            // label.
            if (string.IsNullOrEmpty(classRankId))
            {
                rank.gotoAndStop(101);
            }
            else
            {
                rank.gotoAndStop(classRankId);
            }
            // The rank badge is placed near the plate's top-right using its unscaled size, and
            // only then enlarged to 1.4.
            rank.x = icon.width - (rank.width / 2) - 16;
            rank.y = rank.height * -1 + 5;
            rank.scaleX = rank.scaleY = 1.4f;

            icon.addChild(rank);

            return icon;
        }

        /// <summary>
        /// Added to this container rather than to the Asset, hidden and 420 below the centre; Show
        /// sets its x each frame.
        /// </summary>
        private void CreatePlayerClassMatchIcon(string classMatchId = null, string classRankId = null)
        {
            playerClassMatchIconMC = GetClassMatchIcon(classMatchId, classRankId);
            playerClassMatchIconMC.alpha = 0f;
            playerClassMatchIconMC.y = 420;
            this.addChild(playerClassMatchIconMC);
        }

        /// <summary>
        /// Opponent counterpart, 490 above the centre.
        /// </summary>
        private void CreateOppositeClassMatchIcon(string classMatchId = null, string classRankId = null)
        {
            oppositeClassMatchIconMC = GetClassMatchIcon(classMatchId, classRankId);
            oppositeClassMatchIconMC.alpha = 0f;
            oppositeClassMatchIconMC.y = -490;
            this.addChild(oppositeClassMatchIconMC);
        }

        /// <summary>
        /// Falls back to a fresh empty clip when the Asset has no PlayerClassIcon child, so
        /// CreateCupDisplay and Show always have a clip to work on.
        /// </summary>
        private void CreatePlayerCupInfo(int playerContinuousWinCount, int playerRanking)
        {
            playerCupIconMC = Asset.getChildByName<MovieClip>("PlayerClassIcon");
            if (playerCupIconMC == null) playerCupIconMC = new MovieClip();

            playerCupIconMC.alpha = 0f;
            playerCupIconMC.y = 440;
            CreateCupDisplay(playerCupIconMC, playerContinuousWinCount, playerRanking);
        }

        private void CreateOpponentCupInfo(int opponentContinuousWinCount, int opponentRanking)
        {
            enemyCupIconMC = Asset.getChildByName<MovieClip>("EnemyClassIcon");
            if (enemyCupIconMC == null) enemyCupIconMC = new MovieClip();

            enemyCupIconMC.alpha = 0f;
            // This x is replaced by Show's entry tween, which recomputes it from the opponent
            // name's start x.
            enemyCupIconMC.x = 100;
            enemyCupIconMC.y = -440;
            CreateCupDisplay(enemyCupIconMC, opponentContinuousWinCount, opponentRanking);
        }

        private void CreatePlayerBWInfo(BWMatchTeam playerTeam)
        {
            // Added directly to this container and hidden; Show fades it in beside the player
            // name.
            bwPlayerTeamMC = CreateBWIcon(playerTeam);
            base.addChild(bwPlayerTeamMC);
            bwPlayerTeamMC.y = 420;
            bwPlayerTeamMC.alpha = 0;
        }

        private void CreateOpponentBWInfo(BWMatchTeam opponentTeam)
        {
            bwOpponentTeamMC = CreateBWIcon(opponentTeam);
            base.addChild(bwOpponentTeamMC);
            bwOpponentTeamMC.y = -500;
            bwOpponentTeamMC.alpha = 0;
        }

        /// <summary>
        /// W and B select the white and black title clips; any other team, or a failed clip
        /// creation, yields an empty clip.
        /// </summary>
        private MovieClip CreateBWIcon(BWMatchTeam team)
        {
            string mcName = null;
            switch (team)
            {
                case BWMatchTeam.W: mcName = "BWMatchTitleWhite"; break;
                case BWMatchTeam.B: mcName = "BWMatchTitleBlack"; break;
            }

            MovieClip mc = null;
            if (mcName != null)
            {
                mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PVP_START, mcName);
            }
            if (mc == null) mc = new MovieClip();

            return mc;
        }

        /// <summary>
        /// Lays out a ranking icon and a "&lt;rank&gt;R" number, plus a streak icon and a
        /// "&lt;count&gt;S" number only when the count is above 1. For example ranking 12 and a
        /// streak of 3 give "12R" and "3S", while ranking 0 shows "-R" and a streak of 1 shows no
        /// streak.
        /// </summary>
        private void CreateCupDisplay(MovieClip parent, int continuousWinCount, int ranking)
        {
            MovieClip icon1 = MainBattleBridge.CreateCupRankingIcon();
            MovieClip icon2 = MainBattleBridge.CreateCupStreakIcon();
            icon2.y += 3;

            // Without a ranking icon nothing is added, including the streak part.
            if (icon1 != null)
            {
                parent.addChild(icon1);

                string rankText = (ranking == 0) ? "-" : ranking.ToString();

                var rankDisplay = BitmapFontDisplayFactory.Create(NumberStyle.GOLD100i, rankText + "R", 1.2f);
                rankDisplay.scaleX = rankDisplay.scaleY = 0.5f;
                // The number starts half the icon width plus 10 to the right and is lifted by half
                // its scaled height to centre it vertically.
                rankDisplay.x += (icon1.width / 2 + 10);
                rankDisplay.y -= rankDisplay.height / 2;
                parent.addChild(rankDisplay);

                if (continuousWinCount > 1 && icon2 != null)
                {
                    parent.addChild(icon2);
                    // The streak icon goes 50 past the end of the rank text, and its number 35 to
                    // the right of that icon.
                    icon2.x = rankDisplay.x + rankDisplay.width + 50;

                    var streakDisplay = BitmapFontDisplayFactory.Create(NumberStyle.ORANGE100i, continuousWinCount.ToString() + "S", 1.2f);
                    parent.addChild(streakDisplay);
                    streakDisplay.scaleX = streakDisplay.scaleY = 0.5f;
                    streakDisplay.x = icon2.x + 35;
                    streakDisplay.y -= streakDisplay.height / 2;
                }
            }
        }
        
        /// <summary>
        /// Vertical offset of an image stack: ((256 * 2) - 212) * unit / 2 * target, i.e. 150 *
        /// unit * target. For example, on a 1024 px wide screen unit is 1, so target 1 gives y 150
        /// and target -1 gives y -150.
        /// </summary>
        private Vector2 CalculatePosition(float target)
		{
            float unit = Screen.width / (float)IMAGE_WIDTH;

            float tex_height = ((IMAGE_HEIGHT * 2) - MASK_VERTEX_DIFF) * unit;
            float pos_unit = tex_height / 2;
            float pos_y = pos_unit * target;
            Vector2 position = new Vector2(0, pos_y);

            return position; 
		}

        /// <summary>
        /// Disposes the Loop first because it lives on the canvas GameObject that is destroyed
        /// next; relies on Build having created both.
        /// </summary>
        private void DisposeUnityGameobject()
        {
            loop.Dispose();
            GameObject.Destroy(canvas.GameObject);
        }

        /// <summary>
        /// Clears Instance after removing the view, so a later Create registers a fresh view.
        /// </summary>
        private void DisposeUniSWFObject()
        {
            UniSWFUtils.RemoveFromDisplayList(this);
            Instance = null;
        }

        /// <summary>
        /// Unloads the PvP start SWF and releases both textures stored by Build, nulling the static
        /// references; this is separate from the teardown steps at the end of Show.
        /// </summary>
        public void Destroy()
        {           
            LinkageSWF.UnloadSwf(LinkageSWF.BATTLE_PVP_START, false);

            Resources.UnloadAsset(_tex_player);
            UnityEngine.Object.Destroy(_tex_player);
            _tex_player = null;

            Resources.UnloadAsset(_tex_opposite);
            UnityEngine.Object.Destroy(_tex_opposite);
            _tex_opposite = null;
        }

        /// <summary>
        /// Stores the textures and mode immediately, then returns a routine whose single step
        /// creates the canvas, both image stacks and both name fields, followed by one mode's
        /// badges: class-match plates, cup info or BW titles. Any other mode gets no badges.
        /// </summary>
        public IEnumerator Build(
            Tribe playerTribe,
            Tribe opponentTribe,
            string playerName,
            string opponentName,
            bool is_player_official,
            bool is_opponent_official,
            Texture2D tex_player,
            Texture2D tex_opposite,
            string bossId_player,
            string bossId_opponent,
            PvPType pvpType = PvPType.UNKNOWN,
            string playerClassMatchId = null,
            string bossClassMatchId = null,
            int playerContinuousWinCount = 0,  // PvPType.CUP
            int playerRanking = 0,             // PvPType.CUP
            int opponentContinuousWinCount = 0, // PvPType.CUP
            int opponentRanking = 0, // PvPType.CUP
            string playerClassRankId = null,
            string oppositeClassRankId = null,
            BWMatchTeam bwOwnerTeam = BWMatchTeam.UNKNOWN,
            BWMatchTeam bwOpponentTeam = BWMatchTeam.UNKNOWN
            )
        {
            // These assignments run when Build is called, not when the returned routine is
            // iterated, so Show sees _pvpType as soon as Build has been called.
            _tex_player = tex_player;
            _tex_opposite = tex_opposite;
            _pvpType = pvpType;

            return Routine.Serial(
                Routine.Func(() =>
                {
                    this.uGUIRegion();
                    this.CreatePlayerImage(tex_player, playerTribe);
                    this.CreateOppositeImage(tex_opposite, opponentTribe);
                    this.CreatePlayerNameTextField(playerName, is_player_official);
                    this.CreateEnemyNameTextField(opponentName, is_opponent_official);

                    // The early returns make the three mode blocks mutually exclusive.
                    if (pvpType == PvPType.CLASS_MATCH)
                    {
                        CreatePlayerClassMatchIcon(playerClassMatchId, playerClassRankId);
                        CreateOppositeClassMatchIcon(bossClassMatchId, oppositeClassRankId);
                        return;
                    }

                    if (pvpType == PvPType.CUP)
                    {
                        CreatePlayerCupInfo(playerContinuousWinCount, playerRanking);
                        CreateOpponentCupInfo(opponentContinuousWinCount, opponentRanking);
                        return;
                    }
                    
                    if (pvpType == PvPType.BW)
                    {
                        CreatePlayerBWInfo(bwOwnerTeam);
                        CreateOpponentBWInfo(bwOpponentTeam);
                        return;
                    }
                })
            );
        }
        
        /// <summary>
        /// Runs three tracks at once: the opponent intro starting after 0.1 s, the player intro
        /// starting after 0.4 s, and the aura and teardown track. The aura track shows the aura at
        /// 1.3 s, then after a further 1.8 s jumps it to frame 25, waits for the callback frame and
        /// starts the delayed teardown. Which badge routine runs depends on _pvpType, which is read
        /// when Show is called.
        /// </summary>
        public IEnumerator Show(Action callback = null)
		{
			return Routine.Parallel(
                Routine.Parallel(

                    Routine.Serial(
                        Routine.Wait(0.1f), 
                        Routine.Parallel (

                            // Opp image
                            Tween.Create(0, 1, 0.3F, 0, Easing.easeInOutExpo)
                                .OnStart(() => 
                                {
                                    // The sound plays when the opponent fade-in starts.
                                    AudioManager.PlayAudioEvent("sfx_sys049");
                                })
                                .OnUpdate(v =>
                                {
                                    // The portrait and both background layers fade from 0 to 1
                                    // together over 0.3 s.
                                    this.oppositeImage.ImageAlpha = v;
                                    this.oppositeBGLayer1.ImageAlpha = v;
                                    this.oppositeBGLayer3.ImageAlpha = v;
                                }).ToRoutine(),
							Tween.Create(OPPOSITE_BG_LAYER1_START_POSITION, 0, 0.5F, 0, Easing.easeInOutExpo)
								.OnUpdate(v =>
								{
									// The background slides from 0.3 to 0 over 0.5 s.
									this.oppositeBGLayer1.ImagePosition = v;
								}).ToRoutine(),
							Routine.Serial(
								Tween.Create(-1, 1, 1.3F, 0, Easing.easeInOutExpo)
									.OnUpdate(v =>
									{
										// First sweep of the effect layer from -1 to 1 over 1.3 s;
										// the next tween repeats it after a 0.15 s delay.
										this.oppositeBGLayer3.ImagePosition = v;
									}).ToRoutine(),
								Tween.Create(-1, 1, 1.5F, 0.15F, Easing.easeInOutExpo)
									.OnUpdate(v =>
									{
										// Second sweep, restarting at -1, so the effect passes
										// across twice.
										this.oppositeBGLayer3.ImagePosition = v;
									}).ToRoutine()
							),
							Routine.Serial(
								Tween.Create(-0.5F, 0.08F, 0.5F, 0, Easing.easeInOutExpo)
									.OnUpdate(v =>
									{
										// The portrait moves in three stages: a quick move from
										// -0.5 to 0.08 in 0.5 s, a slow linear drift to 0.12 over
										// 2.8 s, then an exit to 0.5 over 2 s.
										this.oppositeImage.ImagePosition = v;
									}).ToRoutine(),
								Tween.Create(0.08F, 0.12F, 2.8F, 0, Easing.linear)
									.OnUpdate(v =>
									{
										this.oppositeImage.ImagePosition = v;
									}).ToRoutine(),
								Tween.Create(0.12F, 0.5F, 2, 0, Easing.easeOutExpo)
									.OnUpdate(v =>
									{
										this.oppositeImage.ImagePosition = v;
									}).ToRoutine()
							),
                            Routine2.Wait(0.1f),
                            Routine2.Parallel(
                                Routine2.Serial(
                                    Tween.Create(1, 0, 0.3f, 0, Easing.easeOutExpo)
                                     .OnUpdate(v =>
                                     {
                                         // The tween runs v from 1 to 0, so alpha rises from 0 to
                                         // 1 while x goes from start - 200 to start; for example,
                                         // at v 0.5 the alpha is 0.5 and x is start - 100.
                                         this.oppositeNameMC.alpha = 1.0f - v;
                                         this.oppositeNameMC.x = temp_opnameX_st - (200 * v);
                                     })
                                     .OnComplete(() =>
                                     {
                                         // After arriving, the name drifts 0.3 units right every
                                         // frame (the speed therefore depends on frame rate) until
                                         // the exit tween's OnComplete removes the listener.
                                         this.oppositeNameMC.addEventListener(CEvent.ENTER_FRAME, e => {
                                             this.oppositeNameMC.x += 0.3f;
                                         });
                                     }).ToRoutine(),
                                    Routine2.Wait(2.9f),
                                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                                     .OnStart(() =>
                                     {
                                         // Snapshot after 2.9 s of drift, so the exit starts from
                                         // the drifted position.
                                         temp_opnameX = this.oppositeNameMC.x;
                                     })
                                     .OnUpdate(v =>
                                     {
                                         this.oppositeNameMC.alpha = 1.0f - v;
                                         // Exits by moving one full screen width to the right
                                         // while fading out.
                                         this.oppositeNameMC.x = (Screen.width * v) + temp_opnameX;
                                     })
                                     .OnComplete(() =>
                                     {
                                         // Removes every ENTER_FRAME listener on the name clip,
                                         // including any listener added by the badge routine
                                         // below.
                                         this.oppositeNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                                     }).ToRoutine()
                                 ),
                                _pvpType == PvPType.CLASS_MATCH ? Routine2.Serial(
                                    Tween.Create(1, 0, 0.3f, 0, Easing.easeOutExpo)
                                     .OnUpdate(v =>
                                     {
                                         this.oppositeClassMatchIconMC.alpha = 1.0f - v;
                                         // The plate enters in step with the name, offset from the
                                         // name's start by 5 % of the name clip's width.
                                         this.oppositeClassMatchIconMC.x = temp_opnameX_st - (200 * v) + (oppositeNameMC.width * 0.05f);
                                     })
                                     .OnComplete(() =>
                                     {
                                         // Attaches a listener to the name clip so the plate
                                         // follows the name every frame during the drift.
                                         this.oppositeNameMC.addEventListener(CEvent.ENTER_FRAME, e => {
                                             this.oppositeNameMC.x += 0.3f;
                                             this.oppositeClassMatchIconMC.x = this.oppositeNameMC.x + oppositeNameMC.width * 0.05f;
                                         });
                                     }).ToRoutine(),
                                    Routine2.Wait(2.9f),
                                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                                     .OnStart(() =>
                                     {
                                         temp_opnameX = this.oppositeNameMC.x;
                                     })
                                     .OnUpdate(v =>
                                     {
                                         this.oppositeClassMatchIconMC.alpha = 1.0f - v;
                                         // Sets the name x with the same formula and snapshot as
                                         // the name routine, and puts the plate 5 % of the name
                                         // width past it.
                                         this.oppositeNameMC.x = (Screen.width * v) + temp_opnameX;
                                         this.oppositeClassMatchIconMC.x = this.oppositeNameMC.x + oppositeNameMC.width * 0.05f;
                                     })
                                     .OnComplete(() =>
                                     {
                                        this.oppositeNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                                     }).ToRoutine()
                                )
                                :
                                _pvpType == PvPType.CUP ? Routine2.Serial(
                                    Tween.Create(1, 0, 0.3f, 0, Easing.easeOutExpo)
                                     .OnUpdate(v =>
                                     {
                                         // Cup version of the same entry: the cup clip follows the
                                         // name's start, offset by 7 % of the cup clip's own
                                         // width.
                                         this.enemyCupIconMC.alpha = 1.0f - v;
                                         this.enemyCupIconMC.x = temp_opnameX_st - (200 * v) + (enemyCupIconMC.width * 0.07f);
                                     })
                                     .OnComplete(() =>
                                     {
                                         this.oppositeNameMC.addEventListener(CEvent.ENTER_FRAME, e => {
                                             this.oppositeNameMC.x += 0.3f;
                                             // The cup follows the drifting name each frame
                                             // through a listener on the name clip.
                                             this.enemyCupIconMC.x = this.oppositeNameMC.x + enemyCupIconMC.width * 0.07f;
                                         });
                                     }).ToRoutine(),
                                    Routine2.Wait(2.9f),
                                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                                     .OnStart(() =>
                                     {
                                         temp_opnameX = this.oppositeNameMC.x;
                                     })
                                     .OnUpdate(v =>
                                     {
                                         this.enemyCupIconMC.alpha = 1.0f - v;
                                         this.oppositeNameMC.x = (Screen.width * v) + temp_opnameX;
                                         this.enemyCupIconMC.x = this.oppositeNameMC.x + enemyCupIconMC.width * 0.05f;
                                     })
                                     .OnComplete(() =>
                                     {
                                         this.oppositeNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                                     }).ToRoutine()
                                 )
                                :
                                _pvpType == PvPType.BW ? Routine2.Serial(
                                    Tween.Create(1, 0, 0.3f, 0, Easing.easeOutExpo)
                                     .OnUpdate(v =>
                                     {
                                         this.bwOpponentTeamMC.alpha = 1.0f - v;
                                         // Only the alpha is tweened here; the title is placed at
                                         // the name's start x plus its own width for the whole
                                         // fade.
                                         this.bwOpponentTeamMC.x = temp_opnameX_st + bwOpponentTeamMC.width;
                                     })
                                     .OnComplete(() =>
                                     {
                                         this.oppositeNameMC.addEventListener(CEvent.ENTER_FRAME, e => {
                                             this.oppositeNameMC.x += 0.3f;
                                             // The title tracks the drifting name each frame.
                                             this.bwOpponentTeamMC.x = this.oppositeNameMC.x + bwOpponentTeamMC.width;
                                         });
                                     }).ToRoutine(),
                                    Routine2.Wait(2.9f),
                                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                                     .OnStart(() =>
                                     {
                                         temp_opnameX = this.oppositeNameMC.x;
                                     })
                                     .OnUpdate(v =>
                                     {
                                         this.bwOpponentTeamMC.alpha = 1.0f - v;
                                         this.oppositeNameMC.x = (Screen.width * v) + temp_opnameX;
                                         this.bwOpponentTeamMC.x = this.oppositeNameMC.x + bwOpponentTeamMC.width;
                                     })
                                     .OnComplete(() =>
                                     {
                                         this.oppositeNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                                     }).ToRoutine()
                                    )
                                :
                                Routine2.Empty()
                            ),
							Routine.Serial(
								Routine.Wait(1.35f),
								Routine.SerialTween(
									Tween.Create(0, 1, 0.15F, 0, Easing.easeInOutExpo)
										.OnUpdate(v =>
										{
											// The opponent flash starts 1.35 s into this group,
											// rising over 0.15 s and falling over 0.1 s.
											this.oppositeFlash.ImageAlpha = v;
										}),
									Tween.Create(1, 0, 0.1F, 0, Easing.easeInOutExpo)
										.OnUpdate(v =>
										{
											this.oppositeFlash.ImageAlpha = v;
										}))
							)
						)
                    ),
                    Routine.Serial(
                        Routine.Wait(0.4f),
                        Routine.Parallel(
                            // Player image
                            Routine.Serial(
                                Routine.Wait(0.1f),
                                Routine.Tween(
                                    Tween.Create(0, 1, 0.3F, 0, Easing.easeInOutExpo)
									    .OnUpdate(v =>
									    {
										    // The player side mirrors the opponent side; its fade
										    // waits an extra 0.1 s inside a track that already
										    // starts 0.4 s into Show.
										    this.playerImage.ImageAlpha = v;
										    this.playerBGLayer1.ImageAlpha = v;
										    this.playerBGLayer3.ImageAlpha = v;
									    })
							    )
							),
							Routine.Serial(
                                Routine.Wait(0.1f),
                                Routine.Tween(
                                    Tween.Create(PLAYER_BG_LAYER1_START_POSITION, 0, 0.5F, 0, Easing.easeInOutExpo)
								        .OnUpdate(v =>
								        {
									        // The player background slides from -0.3 to 0 over 0.5
									        // s.
									        this.playerBGLayer1.ImagePosition = v;
								        })
							    )
                            ),
							Routine.Serial(
                                Routine.Tween(
                                    Tween.Create(1, -1, 1.4F, 0, Easing.easeInOutExpo)
								        .OnUpdate(v =>
								        {
									        // The player's effect layer sweeps in the reverse
									        // direction, from 1 to -1 over 1.4 s, and then again
									        // with a 0.03 s delay.
									        this.playerBGLayer3.ImagePosition = v;
								        })
                                ),
                                Routine.Tween(
                                    Tween.Create(1, -1, 1.4F, 0.03F, Easing.easeInOutExpo)
								        .OnUpdate(v =>
								        {
									        this.playerBGLayer3.ImagePosition = v;
								        })
                                )
							),
							Routine.Serial(
								Tween.Create(0.5F, -0.08F, 0.5F, 0, Easing.easeInOutExpo)
									.OnUpdate(v =>
									{
										// Mirror of the opponent portrait: a quick move from 0.5
										// to -0.08, a 2.5 s drift to -0.12, then an exit to -0.5
										// over 2 s.
										this.playerImage.ImagePosition = v;
									}).ToRoutine(),
								Tween.Create(-0.08F, -0.12F, 2.5F, 0, Easing.linear)
									.OnUpdate(v =>
									{
										this.playerImage.ImagePosition = v;
									}).ToRoutine(),
								Tween.Create(-0.12F, -0.5F, 2, 0, Easing.easeOutExpo)
									.OnUpdate(v =>
									{
										this.playerImage.ImagePosition = v;
									}).ToRoutine()
							),
                            Routine2.Wait(0.2f),
                            Routine2.Parallel(
                                Routine2.Serial(
                                    Tween.Create(1, 0, 0.3f, 0, Easing.easeOutExpo)
                                     .OnUpdate(v =>
                                     {
                                         this.playerNameMC.alpha = 1.0f - v;
                                         // The name enters from start + 200 and moves left to
                                         // start while fading in.
                                         this.playerNameMC.x = temp_plnameX_st + (200 * v);
                                     })
                                     .OnComplete(() =>
                                     {
                                         this.playerNameMC.addEventListener(CEvent.ENTER_FRAME, e => {
                                             // Drifts 0.3 units left per frame until the exit
                                             // tween's OnComplete removes the listener.
                                             this.playerNameMC.x -= 0.3f;
                                         });
                                     }).ToRoutine(),
                                    Routine2.Wait(2.5f),
                                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                                     .OnStart(() =>
                                     {
                                         temp_plnameX = this.playerNameMC.x;
                                     })
                                     .OnUpdate(v =>
                                     {
                                         this.playerNameMC.alpha = 1.0f - v;
                                         // Exits one full screen width to the left from the
                                         // snapshot taken 2.5 s after the drift began.
                                         this.playerNameMC.x = temp_plnameX - (Screen.width * v);
                                     })
                                     .OnComplete(() =>
                                     {
                                         this.playerNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                                     }).ToRoutine()
                                ),
                                _pvpType == PvPType.CLASS_MATCH ? Routine2.Serial(
                                    Tween.Create(1, 0, 0.3f, 0, Easing.easeOutExpo)
                                     .OnUpdate(v =>
                                     {
                                         this.playerClassMatchIconMC.alpha = 1.0f - v;
                                         // The plate's right edge is kept at the name's x, so the
                                         // plate sits to the left of the name anchor.
                                         this.playerClassMatchIconMC.x = (temp_plnameX_st + (200 * v)) - this.playerClassMatchIconMC.width;
                                     })
                                     .OnComplete(() =>
                                     {
                                         this.playerNameMC.addEventListener(CEvent.ENTER_FRAME, e => {
                                             this.playerNameMC.x -= 0.3f;
                                             this.playerClassMatchIconMC.x = this.playerNameMC.x - this.playerClassMatchIconMC.width;
                                         });
                                     }).ToRoutine(),
                                    Routine2.Wait(2.5f),
                                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                                     .OnStart(() =>
                                     {
                                         temp_plnameX = this.playerNameMC.x;
                                     })
                                     .OnUpdate(v =>
                                     {
                                         this.playerClassMatchIconMC.alpha = 1.0f - v;
                                         this.playerNameMC.x = temp_plnameX - (Screen.width * v);
                                         // During the exit, the plate stays one plate width left
                                         // of the name as the name slides away.
                                         this.playerClassMatchIconMC.x = this.playerNameMC.x - this.playerClassMatchIconMC.width;
                                     })
                                     .OnComplete(() =>
                                     {
                                         this.playerNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                                     }).ToRoutine()
                                )
                                :
                                _pvpType == PvPType.CUP ? Routine2.Serial(
                                    Tween.Create(1, 0, 0.3f, 0, Easing.easeOutExpo)
                                     .OnUpdate(v =>
                                     {
                                         this.playerCupIconMC.alpha = 1.0f - v;
                                         // The cup clip's right edge follows the name's entry x.
                                         this.playerCupIconMC.x = (temp_plnameX_st + (200 * v)) - this.playerCupIconMC.width;
                                     })
                                     .OnComplete(() =>
                                     {
                                         this.playerNameMC.addEventListener(CEvent.ENTER_FRAME, e => {
                                             this.playerNameMC.x -= 0.3f;
                                             this.playerCupIconMC.x = this.playerNameMC.x - this.playerCupIconMC.width;
                                         });
                                     }).ToRoutine(),
                                    Routine2.Wait(2.5f),
                                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                                     .OnStart(() =>
                                     {
                                         temp_plnameX = this.playerNameMC.x;
                                     })
                                     .OnUpdate(v =>
                                     {
                                         this.playerCupIconMC.alpha = 1.0f - v;
                                         // During the exit the cup moves from the name snapshot by
                                         // the screen width, keeping its own width to the left.
                                         this.playerCupIconMC.x = temp_plnameX - (Screen.width * v) - this.playerCupIconMC.width;
                                     })
                                     .OnComplete(() =>
                                     {
                                         this.playerNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                                     }).ToRoutine()
                                 )
                                :
                                _pvpType == PvPType.BW ? Routine2.Serial(
                                    Tween.Create(1, 0, 0.3f, 0, Easing.easeOutExpo)
                                     .OnUpdate(v =>
                                     {
                                         this.bwPlayerTeamMC.alpha = 1.0f - v;
                                         // The title sits 20 units left of the name's start x
                                         // while it fades in.
                                         this.bwPlayerTeamMC.x = temp_plnameX_st - 20;
                                     })
                                     .OnComplete(() =>
                                     {
                                         this.playerNameMC.addEventListener(CEvent.ENTER_FRAME, e => {
                                             this.playerNameMC.x -= 0.3f;
                                             this.bwPlayerTeamMC.x = this.playerNameMC.x - 20;
                                         });
                                     }).ToRoutine(),
                                    Routine2.Wait(2.5f),
                                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                                     .OnStart(() =>
                                     {
                                         temp_plnameX = this.playerNameMC.x;
                                     })
                                     .OnUpdate(v =>
                                     {
                                         this.bwPlayerTeamMC.alpha = 1.0f - v;
                                         // During the exit the title reads the name's live x,
                                         // which the name routine moves.
                                         this.bwPlayerTeamMC.x = this.playerNameMC.x - 20;
                                     })
                                     .OnComplete(() =>
                                     {
                                         this.playerNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                                     }).ToRoutine()
                                    )
                                :
                                Routine2.Empty()
                            ),
							Routine.Serial(
								Routine.Wait(1),
								Routine.SerialTween(
									Tween.Create(0, 1, 0.1F, 0, Easing.easeInOutExpo)
										.OnUpdate(v =>
										{
											// The player flash starts 1 s into this group, with
											// 0.1 s rises and falls.
											this.playerFlash.ImageAlpha = v;
										}),
									Tween.Create(1, 0, 0.1F, 0, Easing.easeInOutExpo)
										.OnUpdate(v =>
										{
											this.playerFlash.ImageAlpha = v;
										}))
							)
						)
					)
				),
				Routine.Serial(
					Routine.Wait(1.3F),
                    Routine.Func(() => 
                    {
                        // Makes the aura visible and starts its timeline 1.3 s into Show.
                        auraMC.alpha = 100;
                        auraMC.play();
                    }),
					Routine.Wait(1.8F),
					Routine.Parallel(
                        ExecCallBack(auraMC, callback),
                        Routine.Func(() =>
                        {
                            // Jumps the aura to frame 25 at the same time ExecCallBack begins
                            // polling its frame.
                            auraMC.gotoAndPlay(25);
                        }),
                        Routine.Then(0.41f, 
                            Routine.Func(() =>
                            {
                                // Destroys the canvas, taking both image stacks with it, and hides
                                // the two names; the SWF view is removed from the display list
                                // only after the further 3 s wrapper.
                                this.DisposeUnityGameobject();
                                this.playerNameMC.alpha = 0;
                                this.oppositeNameMC.alpha = 0;
                            }),
                            Routine.Then(3, 
                                Routine.Func(this.DisposeUniSWFObject)
                            )
                        )
                    )
				)
			);
        }

        /// <summary>
        /// Invokes the callback once the clip's frame leaves the range 2 to 45. If the clip is
        /// already past frame 45 when polling starts, the callback is never invoked.
        /// </summary>
        private IEnumerator ExecCallBack(MovieClip mc, Action callback)
        {
            if (mc.currentFrame > 45)
            {
                yield break;
            }

            // For example, after gotoAndPlay(25) this loop waits through frames 25 to 45 and then
            // invokes the callback on frame 46, or on frame 1 if the timeline wraps there.
            while (mc.currentFrame > 1 && mc.currentFrame <= 45)
            {
                yield return null;
            }
            if (callback != null) callback();
        }

        /// <summary>
        /// Must run before any CreateImage call, because the background layers are parented to this
        /// canvas; the main camera renders the canvas in screen-space-camera mode.
        /// </summary>
        private void uGUIRegion()
        {
            this.canvas = nGUIUtils.Initialize();
            this.canvas.RenderMode = RenderMode.ScreenSpaceCamera;
            this.canvas.WorldCamera = Camera.main;
            this.loop = this.canvas.GameObject.AddComponent<Loop>();
        }
        
        /// <summary>
        /// Builds two small, nearly transparent 40 x 40 buttons on a separate canvas, which needs a
        /// GameObject named "2D Camera". Both buttons reload scene 0 and differ only in the
        /// DebutState they store first: RELOAD for the first button and INIT for the second.
        /// </summary>
        private void ControlPanel()
        {
            uGUICanvas canvas = nGUIUtils.Initialize();
            canvas.WorldCamera = GameObject.Find("2D Camera").GetComponent<Camera>();

            this.panel = canvas.AddChild<uGUIPanelComponent>();

            // Moves the panel down by the full canvas height; the button offsets below are set
            // relative to this panel.
            this.panel.Y = canvas.Height * -1f;

            uGUIButtonComponent btnPrev = panel.AddChild<uGUIButtonComponent>();
            btnPrev.Width = 40;
            btnPrev.Height = 40;
            btnPrev.X = (canvas.Width - btnPrev.Width) / 2 - 60;
            btnPrev.Y = (canvas.Height - btnPrev.Height) / 2 - 5;
            btnPrev.Color = Color.black;
            btnPrev.Alpha = 0.1f;
            btnPrev.uGUIText.Text = string.Empty;
            btnPrev.OnClick.AddListener(() =>
            {
                // 前画面へ
                DebutState = (int)State.RELOAD;
                // DebutState is written before the load so that the reloaded scene can read it
                // from PlayerPrefs.
                SceneManager.LoadScene(0);
            });

            uGUIButtonComponent btnRefresh = panel.AddChild<uGUIButtonComponent>();
            btnRefresh.Width = 40;
            btnRefresh.Height = 40;
            btnRefresh.X = (canvas.Width - btnRefresh.Width) / 2 - 5;
            btnRefresh.Y = (canvas.Height - btnRefresh.Height) / 2 - 5;
            btnRefresh.Color = Color.black;
            btnRefresh.Alpha = 0.2f;
            btnRefresh.uGUIText.Text = string.Empty;
            btnRefresh.OnClick.AddListener(() =>
            {
                // リロード
                DebutState = (int)State.INIT;
                SceneManager.LoadScene(0);
            });
        }
    }
}
