/*
 * Plays the versus intro shown before a PvP battle by combining a SWF MovieClip asset (names,
 * aura, mode plates) with a uGUI canvas that holds, for each side, a chain of masked image layers:
 * background, rotated effect, sweeping effect, character and flash. Create makes one shared
 * instance on the stage, centred on screen. The enumerator returned by Build must run before Show
 * runs, because Show's tweens write the canvas images, name clips and plates that Build makes.
 * Show runs opponent, player and aura tracks in parallel and hands the callback to ExecCallBack.
 * It then destroys the canvas and finally removes the view and clears Instance.
 */
namespace BraleZo.ReversiD.Battles.Views
{
  using pumpkin.display;
  using pumpkin.text;
  using pumpkin.events;
  using System;
  using System.Collections;
  using BraleZo.ReversiD.Bridge;
  using BraleZo.ReversiD.Common;
  using BraleZo.ReversiD.Main.Utils;
  using BraleZo.ReversiD.Utils;
  using BraleZo.ReversiD.Views;
  using UnityEngine;
  using UnityEngine.Rendering;
  using BraleZo.ReversiD.Assets;
  using pumpkin.swf;
  using Object = UnityEngine.Object;
  using BraleZo.ReversiD.Utils;
  using BraleZo.ReversiD.Common;
  using BraleZo.ReversiD.Bridge;
  
  using obvato.unity.ui.uGUIProvider;
  using obvato.unity.ui.uGUIProvider.Component;

  using UnityEngine.UI;
  using UnityEngine.VR;
  using UnityEngine.SceneManagement;

  /// <summary>
  /// 対戦開始演出 画像3枚バージョン
  /// </summary>
  public class PvPStartView3Layers : DisplayObjectContainer, IPvPStartView
  {
    /// <summary>
    /// PvPStart素材
    /// </summary>
    private MovieClip Asset;

    /// <summary>
    /// uGUIキャンバス
    /// </summary>
    private uGUICanvas canvas;

    /// <summary>
    /// コントロールパネル
    /// </summary>
    private uGUIPanelComponent panel;
	
    /// <summary>
    /// 相手の名前文字列
    /// </summary>
    private MovieClip oppositeNameMC;

    /// <summary>
    /// 味方の名前文字列
    /// </summary>
    private MovieClip playerNameMC;

    /// <summary>
    /// フレンドプレート
    /// </summary>
    private MovieClip playerOfficialIconMC;

    /// <summary>
    /// フレンドプレート
    /// </summary>
    private MovieClip enemyOfficialIconMC;

    /// <summary>
    /// 対面先のレーティングプレート
    /// </summary>
    private MovieClip oppositeClassMatchIconMC;

    /// <summary>
    /// プレイヤーのレーティングプレート
    /// </summary>
    private MovieClip playerClassMatchIconMC;

    /// <summary>
    /// プレイヤーの栄錬ボードMC
    /// </summary>
    private MovieClip playerCupIconMC;

    /// <summary>
    /// 敵の栄錬ボードMC
    /// </summary>
    private MovieClip enemyCupIconMC;
    
    /// <summary>
    /// プレイヤーの白黒対局ボードMC
    /// </summary>
    private MovieClip bwPlayerTeamMC;
    
    /// <summary>
    /// 敵の白黒対局ボードMC
    /// </summary>
    private MovieClip bwOpponentTeamMC;

    /// <summary>
    /// 決めポーズ時のAura MovieClip.
    /// </summary>
    private MovieClip auraMC;

    /// <summary>
    /// プレイヤー画像オブジェクト
    /// </summary>
    private GameObject player;

    /// <summary>
    /// 対面先の画像オブジェクト
    /// </summary>
    private GameObject enemy;

    /// <summary>
    /// プレイヤーのBGオブジェクト
    /// </summary>
    private GameObject playerBg;

    /// <summary>
    /// 対面先のBGオブジェクト
    /// </summary>
    private GameObject enemyBg;

    /// <summary>
    /// 対戦相手画像
    /// </summary>
    private SplashImageComponent oppositeImage;

    /// <summary>
    /// 対戦相手画像
    /// </summary>
    private SplashImageComponent oppositeFlash;

    /// <summary>
    /// 対戦相手背景1
    /// </summary>
    private SplashImageComponent oppositeBGLayer1;

    /// <summary>
    /// 対戦相手背景2
    /// </summary>
    private SplashImageComponent oppositeBGLayer2;

    /// <summary>
    /// 対戦相手背景3
    /// </summary>
    private SplashImageComponent oppositeBGLayer3;

    /// <summary>
    /// 味方画像
    /// </summary>
    private SplashImageComponent playerImage;

    /// <summary>
    /// 味方画像
    /// </summary>
    private SplashImageComponent playerFlash;

    /// <summary>
    /// 味方背景1
    /// </summary>
    private SplashImageComponent playerBGLayer1;

    /// <summary>
    /// 味方背景2
    /// </summary>
    private SplashImageComponent playerBGLayer2;

    /// <summary>
    /// 味方背景3
    /// </summary>
    private SplashImageComponent playerBGLayer3;

    /// <summary>
    /// 全imageをループさせるコンポーネント
    /// </summary>
    private Loop loop;

    /// <summary>
    /// 名前の退避用変数
    /// </summary>
    private float temp_opnameX;
    /// <summary>
    /// temp_plnameX holds the player name's x captured when its exit tween starts, and temp_opnameX
    /// does the same for the opponent name. Both exits then move the name a full screen width away
    /// from that captured x.
    /// </summary>
    private float temp_plnameX;
    /// <summary>
    /// Local x, in the asset's space, of the global point 20 px left of the right screen edge.
    /// CreatePlayerNameTextField sets it, and Show's player entry tween ends the name there after
    /// starting 200 units to its right.
    /// </summary>
    private float temp_plnameX_st;
    /// <summary>
    /// Local x of the global point 20 px from the left screen edge, set by
    /// CreateEnemyNameTextField. The opponent entry tween slides the name from 200 units left of
    /// this value onto it, and the opponent plates are placed from it as well.
    /// </summary>
    private float temp_opnameX_st;

    /// <summary>
    /// 対戦タイプ
    /// </summary>
    private PvPType _pvpType;

    private string playerId;
    private string oppositeId;

    /// <summary>
    /// 背景画像の初期値(0始まり)
    /// </summary>
    private static float OPPOSITE_BG_LAYER1_START_POSITION = 0.3f;
    /// <summary>
    /// Starting ImagePosition of the player's first background layer, the sign-mirror of the
    /// opponent's 0.3. Show tweens each of the two first layers from its start value to 0.
    /// </summary>
    private static float PLAYER_BG_LAYER1_START_POSITION = -0.3f;

    /// <summary>
    /// テクスチャの縦横の大きさ
    /// </summary>
    private static int IMAGE_WIDTH = 1024;
    /// <summary>
    /// CreateImage and CalculatePosition scale by Screen.width / IMAGE_WIDTH and double both sizes.
    /// For a 1080 px wide screen the ratio is 1.0546875, so each layer is 2160 by 540.
    /// </summary>
    private static int IMAGE_HEIGHT = 256;

    /// <summary>
    /// 名前の表示領域
    /// </summary>
    private static readonly int NAME_TEXTFIELD_WIDTH = 700;
    /// <summary>
    /// The height applies to both name fields, but the width only to the opponent's field, because
    /// the player's field is as wide as the screen.
    /// </summary>
    private static readonly int NAME_TEXTFIELD_HEIGHT = 80;
    /// <summary>
    /// Font size of both name fields. CreatePlayerNameTextField also uses it plus 2 as the per-unit
    /// width when it places the official icon left of the right-aligned name.
    /// </summary>
    private static readonly int NAME_TEXTFIELD_FONTSIZE = 48;

    /// <summary>
    /// マスクシェーダー用 縦幅の差分
    /// </summary>
    private static float MASK_VERTEX_DIFF = 212f;

    /// <summary>
    /// マスクシェーダー
    /// </summary>
    private static Texture MASK = Resources.Load<Texture>("Masks/mask");

    /// <summary>
    /// シェーダー
    /// </summary>
    private static Shader SHADER = Resources.Load<Shader>("Masks/Shader/VFMaskShader");

#pragma warning disable 1591
    /// <summary>
    /// Fallback IDs. The getters below return them when no PlayerPrefs key exists, and the setters
    /// store them in place of a null or empty value.
    /// </summary>
    public static string playerDefaultId = "g006";
    public static string oppositeDefaultId = "e007";

    /// <summary>
    /// DebugMenu用。Rebootで対戦状況を再現
    /// </summary>
    public static string PlayerId
    {
      // Reads the stored ID when the key exists. Otherwise it returns the default without writing
      // it, so the key stays absent until the setter runs.
      get
      {
        string ret;
        if (PlayerPrefs.HasKey("xx_PlayerId_xx"))
        {
          ret = PlayerPrefs.GetString("xx_PlayerId_xx");
        }
        else
        {
          //未登録の場合は暫定IDを取得する
          ret = playerDefaultId;
        }


        return ret;
      }
      set
      {
        // A null or empty value is replaced by playerDefaultId, so this setter never stores an
        // empty string.
        string registeredValue = !string.IsNullOrEmpty(value) ? value : playerDefaultId;

        PlayerPrefs.SetString("xx_PlayerId_xx", registeredValue);
      }
    }

    /// <summary>
    /// Same pattern as PlayerId, with its own key and oppositeDefaultId as the fallback.
    /// </summary>
    public static string OppositeId
    {
      get
      {
        string ret;
        if (PlayerPrefs.HasKey("xx_OppositeId_xx"))
        {
          ret = PlayerPrefs.GetString("xx_OppositeId_xx");
        }
        else
        {
          //未登録の場合は暫定IDを取得する
          ret = oppositeDefaultId;
        }

        return ret;
      }
      set
      {
        // A null or empty value falls back to oppositeDefaultId before it is stored.
        string registeredValue = !string.IsNullOrEmpty(value) ? value : oppositeDefaultId;

        PlayerPrefs.SetString("xx_OppositeId_xx", registeredValue);
      }
    }

    /// <summary>
    /// Values that ControlPanel's buttons write to DebutState: the reload button stores RELOAD (1)
    /// and the OK button stores INIT (0).
    /// </summary>
    public enum State
    {
      INIT = 0,
      RELOAD,
    }

    /// <summary>
    /// 初期化状態。DebugMenu用。
    /// </summary>
    public static int DebutState
    {
      // Returns 0, the INIT value, when the key has never been written.
      get
      {
        int ret;
        if (PlayerPrefs.HasKey("xx_DebutState_xx"))
        {
          ret = PlayerPrefs.GetInt("xx_DebutState_xx");
        }
        else
        {
          ret = 0;
        }

        return ret;
      }
      set
      {
        // Stores any int as given; nothing here checks it against State.
        PlayerPrefs.SetInt("xx_DebutState_xx", value);
      }
    }
#pragma warning restore 1591

    /// <summary>
    /// インスタンス
    /// </summary>
    public static IPvPStartView Instance { get; private set; }

    /// <summary>
    /// 生成
    /// </summary>
    /// <returns></returns>
    public static IPvPStartView Create()
    {
      // Returns the live instance unchanged, so a second call during an intro gets the same view.
      // Instance is only cleared by DisposeUniSWFObject at the end of Show.
      if (Instance != null)
      {
        return Instance;
      }

      var _asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PVP_START, "MainMC");
      // When the SWF symbol cannot be created, null is returned and Instance stays null, so a
      // later call tries again.
      if (_asset == null)
      {
        return null;
      }

      Instance = new PvPStartView3Layers(_asset);
      // The view is added to the stage layer and then moved to the screen centre, so the fixed y
      // values used for names and plates (350, -395, 420, -490 and so on) are offsets around the
      // centre.
      UniSWFUtils.AddToDisplayList((PvPStartView3Layers)Instance, true, Layer.STAGE);

      ((PvPStartView3Layers)Instance).x = Screen.width / 2;
      ((PvPStartView3Layers)Instance).y = Screen.height / 2;

      return Instance;
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="asset"></param>
    public PvPStartView3Layers(MovieClip asset)
    {
      // Keeps the SWF asset for later lookups of the name and cup clips, adds it as a child, and
      // stops its timeline so nothing plays before Show.
      Asset = asset;
      addChild(asset);
      asset.stop();

      // The asset is expected to contain a child named Aura. It is hidden here, and Show's aura
      // track shows it again 1.3 s after Show starts.
      auraMC = asset.getChildByName<MovieClip>("Aura");
      auraMC.alpha = 0.0f;
    }

    /// <summary>
    /// 味方背景画像生成
    /// </summary>
    private void CreatePlayerImage(Texture tex, Tribe tribe)
    {
      // Builds the player's layers as a parent chain: the background on the canvas, an effect
      // rotated 180 degrees under it, a second effect under that, the character under that, and an
      // untextured flash under the character. All of them use target -1, the opposite sign from
      // the opponent's +1 in CalculatePosition.
      BackgroundDataobject resource = new BackgroundDataobject(tribe);
	    playerBGLayer1 = CreateImage(canvas, resource.Background, -1);
	    playerBGLayer1.AnchoredPosition3D = new Vector3(playerBGLayer1.AnchoredPosition3D.x, playerBGLayer1.AnchoredPosition3D.y, playerBGLayer1.AnchoredPosition3D.z);

      playerBGLayer2 = CreateImage(playerBGLayer1, resource.BackgroundEffect, -1);
      playerBGLayer2.RectTransform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 180.0f));
      playerBGLayer2.AnchoredPosition3D = new Vector3(0, 3.0f, -1);
      // Starts transparent; Show's fade-in and the loop pulse drive its alpha later.
      playerBGLayer2.ImageAlpha = 0;

      playerBGLayer3 = CreateImage(playerBGLayer2, resource.BackgroundEffect, -1);
      playerBGLayer3.AnchoredPosition3D = new Vector3(0, 4.0f, 0.0f);
      playerImage = CreateImage(playerBGLayer3, tex, -1); // bottom
      playerImage.AnchoredPosition3D = new Vector3(0, 0.0f, -1.0f);

      // The flash layer gets no texture. Show fades its ImageAlpha from 0 to 1 and back once.
      playerFlash = CreateImage(playerImage, null, -1); // bottom
      playerFlash.AnchoredPosition3D = new Vector3(0, 0.0f, -1.0f);
    }

    /// <summary>
    /// 対面先背景画像生成
    /// </summary>
    private void CreateOppositeImage(Texture tex, Tribe tribe)
    {
      // Same chain as the player's, with target +1, but with three differences. The second layer
      // uses the plain background instead of the effect texture, the first layer starts at
      // ImagePosition 0.3 and is pushed 3 further along z, and the third layer starts at -1.
      BackgroundDataobject resource = new BackgroundDataobject(tribe);
	    oppositeBGLayer1 = CreateImage(canvas, resource.Background, 1);
      oppositeBGLayer1.ImagePosition = OPPOSITE_BG_LAYER1_START_POSITION;
      oppositeBGLayer1.AnchoredPosition3D = new Vector3(oppositeBGLayer1.AnchoredPosition3D.x, oppositeBGLayer1.AnchoredPosition3D.y, oppositeBGLayer1.AnchoredPosition3D.z-3.0f);

      oppositeBGLayer2 = CreateImage(oppositeBGLayer1, resource.Background, 1);
      oppositeBGLayer2.RectTransform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 180.0f));
      oppositeBGLayer2.AnchoredPosition3D = new Vector3(0, 4.0f, -1);
      oppositeBGLayer2.ImageAlpha = 0;

      oppositeBGLayer3 = CreateImage(oppositeBGLayer2, resource.BackgroundEffect, 1);
      // -1 matches the first value of this layer's sweep tween in Show, so the layer does not jump
      // when that tween starts.
      oppositeBGLayer3.ImagePosition = -1;
      oppositeBGLayer3.AnchoredPosition3D = new Vector3(0, 4.0f, -1.0f);
      oppositeImage = CreateImage(oppositeBGLayer3, tex, 1);
      oppositeImage.AnchoredPosition3D = new Vector3(0, 0.0f, -2.0f);

      oppositeFlash = CreateImage(oppositeImage, null, 1); // bottom
      oppositeFlash.AnchoredPosition3D = new Vector3(0, 0.0f, -1.0f);
    }

    /// <summary>
    /// Creates a right-aligned name field as wide as the screen and puts it inside the asset's
    /// PlayerName clip, with the official icon to the left of the text.
    /// </summary>
    private void CreatePlayerNameTextField(string name, bool isOfficial = true)
    {
      var tf = ReversidText.CreateTF(FontFace.MODEMIN, NAME_TEXTFIELD_FONTSIZE, ReversidColor.WHITE, TextFieldAlign.RIGHT, 1.2f, 2.0f);
      tf.width = UnityEngine.Screen.width;
      // The right edge sits 20 units left of the clip origin. On a 1080 px screen x is -1100, so
      // the text ends at -20.
      tf.x = -tf.width - 20;

      var longName = name;

      tf.height = NAME_TEXTFIELD_HEIGHT;
      tf.text = longName;

      playerNameMC = Asset.getChildByName<MovieClip>("PlayerName");
      playerNameMC.addChild(tf);

      float nameWidth = CharUtils.GetTextWidth(tf.text);

      playerOfficialIconMC = IconFactory.Official();
      // Places the icon left of the right-aligned text. If CharUtils.GetTextWidth returns 6, the
      // text offset is 6 * 50 / 2 = 150, so x is -150 - 28 minus the icon width.
      playerOfficialIconMC.x = -nameWidth * (NAME_TEXTFIELD_FONTSIZE + 2.0f) / 2 - 8f - 20f -
                               playerOfficialIconMC.width;
      playerOfficialIconMC.y -= 2;
      // The icon is always added and only hidden for non-official players, so the layout is the
      // same either way.
      playerOfficialIconMC.visible = isOfficial;
      playerNameMC.addChild(playerOfficialIconMC);

      playerNameMC.alpha = 0; // 非表示
      playerNameMC.y = 350; // 作戦のポジション
      var globalPl = new Vector2(UnityEngine.Screen.width - 20, 0);
      // Converts the global point 20 px left of the right screen edge into the asset's local space
      // to get the resting x for the entry tween.
      temp_plnameX_st = Asset.globalToLocal(globalPl).x;
    }

    /// <summary>
    /// Creates the opponent's left-aligned, fixed-width name field inside the asset's EnemyName
    /// clip, with the official icon at x 0 and the text shifted right past it.
    /// </summary>
    private void CreateEnemyNameTextField(string name, bool isOfficial = true)
    {
      var tf = ReversidText.CreateTF(FontFace.MODEMIN, NAME_TEXTFIELD_FONTSIZE, ReversidColor.WHITE, TextFieldAlign.LEFT, 1.2f, 2.0f);
      // Created before the text field is positioned, because its width decides the text's x.
      enemyOfficialIconMC = IconFactory.Official();

      tf.width = NAME_TEXTFIELD_WIDTH;
      tf.height = NAME_TEXTFIELD_HEIGHT;
      tf.text = name;
      // Official names start at the icon width + 8. Non-official names start at 0, and the hidden
      // icon takes no space.
      tf.x = isOfficial ? 8 + enemyOfficialIconMC.width : 0;
      tf.y = 0;

      oppositeNameMC = Asset.getChildByName<MovieClip>("EnemyName");
      oppositeNameMC.alpha = 0; // 非表示
      // -395 puts the opponent name on the other side of the centre from the player's 350.
      oppositeNameMC.y = -395; // 作戦のポジション
      oppositeNameMC.addChild(tf);

      enemyOfficialIconMC.x = 0;
      enemyOfficialIconMC.y -= 2;
      enemyOfficialIconMC.visible = isOfficial;
      oppositeNameMC.addChild(enemyOfficialIconMC);

      var globalPl = new Vector2(20, 0);
      // Resting x for the opponent entry tween: the global point 20 px from the left edge,
      // converted into the asset's space.
      temp_opnameX_st = Asset.globalToLocal(globalPl).x;
    }

    /// <summary>
    /// uGUIイメージ画像生成
    /// </summary>
    private SplashImageComponent CreateImage(uGUIGameObject parent, Texture tex, float target)
    {
      // The ratio comes from the screen width only, so every layer in a chain gets the same size
      // whatever its parent is.
      float ratio = (float)Screen.width / IMAGE_WIDTH;
      SplashImageComponent image = parent.AddChild<SplashImageComponent>();
      image.Width = IMAGE_WIDTH * 2 * ratio;
      image.Height = IMAGE_HEIGHT * 2 * ratio;
      // Matches the image's world rotation to the main camera's, which the canvas also renders
      // through after uGUIRegion.
      image.Transform.rotation = Camera.main.transform.rotation;

      Vector2 positon = CalculatePosition(target);
      image.X = positon.x;
      image.Y = positon.y;
      // Resets local z to 0 after X and Y are set; the callers then set their own z through
      // AnchoredPosition3D.
      image.RectTransform.localPosition = new Vector3(image.RectTransform.localPosition.x, image.RectTransform.localPosition.y, 0);
      image.RectTransform.localScale = new Vector3(1, 1, 1);

      // Because each image gets its own new material, each layer has its own _Alpha, starting at
      // 0. The shared mask texture is bound as _MaskTex.
      Material mat = new Material(SHADER);
      mat.SetTexture("_MaskTex", MASK);
      mat.SetFloat("_Alpha", 0.0f);
      image.Material = mat;

      image.Texture = tex;
      return image;
    }

    /// <summary>
    /// PlayerのクラスマッチマッチIDのIconMCを生成する
    /// </summary>
    /// <param name="classMatchId"></param>
    private MovieClip GetClassMatchIcon(string classMatchId = null, string classRankId = null)
    {
      // Starts with an empty clip, so every early return still gives the caller something to fade,
      // place and add.
      var classMatchIconMC = new MovieClip();

      if (classMatchId == null)
      {
        return classMatchIconMC;
      }

      // Upper-cased before the lookup because Enum.IsDefined with a string is case-sensitive. An
      // unknown ID returns the empty clip.
      var ucClassMatchId = classMatchId.ToUpper();

      if (Enum.IsDefined(typeof(ClassMatchId), ucClassMatchId) == false)
      {
        return classMatchIconMC;
      }

      ClassMatchId classMatchIndex = (ClassMatchId)Enum.Parse(typeof(ClassMatchId), ucClassMatchId);

      // プレート生成
      classMatchIconMC = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_CLASSMATCH_PLATE, "ClassPlateM");
      // The plate frame is the enum member's integer value.
      classMatchIconMC.gotoAndStop((int)classMatchIndex);
      classMatchIconMC.scaleY = classMatchIconMC.scaleX = 0.5f;

      // アイコン作成
      var icons = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_ClassRanking");
      // Without a rank ID the icon shows frame 101; otherwise it jumps to the frame labelled by
      // the ID.
      if (string.IsNullOrEmpty(classRankId))
      {
        icons.gotoAndStop(101);
      }
      else
      {
        icons.gotoAndStop(classRankId);
      }

      // The position uses the icon's size before it is scaled by 1.4. With a plate width of 200
      // and an icon of 40 by 30, x is 200 - 20 - 16 = 164 and y is -25.
      icons.x = classMatchIconMC.width - (icons.width / 2) - 16;
      icons.y = icons.height * -1 + 5;

      icons.scaleY = icons.scaleX = 1.4f;
      classMatchIconMC.addChild(icons);

      return classMatchIconMC;
    }

    private void CreatePlayerClassMatchIcon(string classMatchId = null, string classRankId = null)
    {
      // The player plate sits at y 420 as a child of this view rather than of the asset. It starts
      // transparent, and Show sets its horizontal position.
      playerClassMatchIconMC = GetClassMatchIcon(classMatchId, classRankId);
      playerClassMatchIconMC.alpha = 0;
      playerClassMatchIconMC.y = 420;
      addChild(playerClassMatchIconMC);
    }

    /// <summary>
    /// 相手のクラスマッチIDのIconMCを生成する
    /// </summary>
    /// <param name="classMatchId"></param>
    private void CreateOppositeClassMatchIcon(string classMatchId = null, string classRankId = null)
    {
      // The opponent plate sits at y -490; it is also a child of this view and stays transparent
      // until Show.
      oppositeClassMatchIconMC = GetClassMatchIcon(classMatchId, classRankId);
      oppositeClassMatchIconMC.alpha = 0;
      oppositeClassMatchIconMC.y = -490;
      addChild(oppositeClassMatchIconMC);
    }

    /// <summary>
    /// プレイヤーの栄錬ボードを生成する。
    /// </summary>
    /// <param name="playerContinuousWinCount"></param>
    /// <param name="playerRanking"></param>
    private void CreatePlayerCupInfo(int playerContinuousWinCount, int playerRanking)
    {
      // Uses the asset's PlayerClassIcon child when present, otherwise a fresh empty clip, so the
      // rest of the method always has a target.
      playerCupIconMC = Asset.getChildByName<MovieClip>("PlayerClassIcon");
      if (playerCupIconMC == null)
      {
        playerCupIconMC = new MovieClip();
      }
      playerCupIconMC.alpha = 0;
      playerCupIconMC.y = 440;
      CreateCupDisplay(playerCupIconMC, playerContinuousWinCount, playerRanking);
    }

    /// <summary>
    /// 敵の栄錬ボードを生成する。
    /// </summary>
    /// <param name="playerContinuousWinCount"></param>
    /// <param name="playerRanking"></param>
    private void CreateOpponentCupInfo(int opponentContinuousWinCount, int opponentRanking)
    {
      // Same as the player's version but with EnemyClassIcon. The x of 100 is overwritten once
      // Show's cup tween runs.
      enemyCupIconMC = Asset.getChildByName<MovieClip>("EnemyClassIcon");
      if (enemyCupIconMC == null)
      {
        enemyCupIconMC = new MovieClip();
      }
      enemyCupIconMC.alpha = 0;
      enemyCupIconMC.x = 100f;
      enemyCupIconMC.y = -440;
      CreateCupDisplay(enemyCupIconMC, opponentContinuousWinCount, opponentRanking);
    }

    /// <summary>
    /// プレイヤーのチームの記したプレートを生成する
    /// </summary>
    /// <param name="opponentTeam"></param>
    private void CreatePlayerBWInfo(BWMatchTeam playerTeam)
    {
      // Team plate at y 420, a child of this view, invisible until Show's BW track.
      bwPlayerTeamMC = CreateBWIcon(playerTeam);
      addChild(bwPlayerTeamMC);

      bwPlayerTeamMC.y = 420;
      bwPlayerTeamMC.alpha = 0;
    }
    
    /// <summary>
    /// 対戦相手のチームを記したプレートを生成する
    /// </summary>
    /// <param name="opponentTeam"></param>
    private void CreateOpponentBWInfo(BWMatchTeam opponentTeam)
    {
      // Opponent team plate at y -500, also transparent until Show.
      bwOpponentTeamMC = CreateBWIcon(opponentTeam);
      addChild(bwOpponentTeamMC);

      bwOpponentTeamMC.y = -500;
      bwOpponentTeamMC.alpha = 0;
    }
    
    /// <summary>
    /// W and B map to their SWF symbols. Any other team, or a failed creation, yields an empty
    /// clip.
    /// </summary>
    private MovieClip CreateBWIcon(BWMatchTeam team)
    {
      string name = null;
      switch(team)
      {
        case BWMatchTeam.W:
          name = "BWMatchTitleWhite";
          break;
        case BWMatchTeam.B:
          name = "BWMatchTitleBlack";
          break;
      }
      
      MovieClip bwMatchIcon = null;
      if(name != null)
      {
        bwMatchIcon = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PVP_START, name);
      }
      if(bwMatchIcon == null){ bwMatchIcon = new MovieClip(); }
      
      return bwMatchIcon;
    }

    /// <summary>
    /// 栄錬ボードを作成する。
    /// </summary>
    /// <param name="playerContinuousWinCount"></param>
    /// <param name="playerRanking"></param>
    private void CreateCupDisplay(MovieClip parent, int continuousWinCount, int ranking)
    {
      // Adds the ranking icon with a "<rank>R" text, plus a streak icon with "<count>S" only when
      // the count is 2 or more. If the ranking icon cannot be created, nothing is added. Ranking
      // 12 with streak 3 gives "12R" then "3S"; streak 1 shows only "12R"; ranking 0 shows "-R".
      var moveRank = MainBattleBridge.CreateCupRankingIcon();
      var moveCount = MainBattleBridge.CreateCupStreakIcon();
      moveCount.y += 3;

      if (moveRank != null)
      {
        parent.addChild(moveRank);

        var rankingStr = ranking == 0 ? @"-" : ranking.ToString();

        var rankingTextfield = BitmapFontDisplayFactory.Create(NumberStyle.GOLD100i, rankingStr + "R", 1.2f);
        rankingTextfield.scaleX = rankingTextfield.scaleY = 0.5f;
        // The text sits half the icon's width plus 10 to the right and is centred vertically by
        // moving it up half its height.
        rankingTextfield.x += moveRank.width / 2 + 10;
        rankingTextfield.y -= rankingTextfield.height / 2;

        parent.addChild(rankingTextfield);

        if (continuousWinCount > 1 && moveCount != null)
        {
          parent.addChild(moveCount);

          // The streak icon goes 50 to the right of the end of the ranking text, and its number 35
          // further right.
          moveCount.x = rankingTextfield.x + rankingTextfield.width + 50f;

          var continuousWinBitmapfield = BitmapFontDisplayFactory.Create(NumberStyle.ORANGE100i, continuousWinCount.ToString() + "S", 1.2f);
          parent.addChild(continuousWinBitmapfield);
          continuousWinBitmapfield.scaleX = continuousWinBitmapfield.scaleY = 0.5f;

          continuousWinBitmapfield.x = moveCount.x + 35f;
          continuousWinBitmapfield.y -= continuousWinBitmapfield.height / 2;
        }
      }
    }

    /// <summary>
    /// Produces only a vertical offset; x is always 0. With a 1024 px screen the ratio is 1 and
    /// diff is 512 - 212 = 300, so target 1 gives y 150 and target -1 gives -150.
    /// </summary>
    private Vector2 CalculatePosition(float target)
    {
      // Screenの横サイズが幅になる倍率
      var ratio = Screen.width / (float)IMAGE_WIDTH;
      // 圧縮される差分の計算式
      var diff = (IMAGE_HEIGHT * 2 - MASK_VERTEX_DIFF) * ratio;
      // 動かす量
      var movedPositonY = diff / 2 * target;
      // 左区切り文字列画像背景の位置
      var globalLeft = new Vector2(0, movedPositonY);
      return globalLeft;
    }

    /// <summary>
    /// Objectの参照を切る
    /// </summary>
    private void DisposeUnityGameobject()
    {
      // Disposes the loop that holds both alpha pulses, then destroys the canvas GameObject. Every
      // image layer goes with it, since they are all parented under the canvas.
      loop.Dispose();
      UnityEngine.Object.Destroy(this.canvas.GameObject);
    }

    /// <summary>
    /// 参照を切る
    /// </summary>
    private void DisposeUniSWFObject()
    {
      // Removes the view from the stage and clears Instance, so the next Create builds a new view.
      UniSWFUtils.RemoveFromDisplayList(this);
      Instance = null;
    }

    /// <summary>
    /// リソースを解放
    /// </summary>
    public void Destroy()
    {
      // Unloads and destroys the two textures held in the static fields and nulls them. Show's own
      // teardown does not call this.
      Resources.UnloadAsset(_tex_player);
      Object.Destroy(_tex_player);
      _tex_player = null;

      Resources.UnloadAsset(_tex_opposite);
      Object.Destroy(_tex_opposite);
      _tex_opposite = null;
    }

    /// <summary>
    /// 一枚目のテクスチャを保持しておく
    /// 二枚目のロード時に一枚目のテクスチャも使える状態にしておくため
    /// </summary>
    static Texture2D _tex_player = null;
    static Texture2D _tex_opposite = null;

    /// <summary>
    /// 作戦演出のビルド
    /// </summary>
    /// <param name="playerTribeId"></param>
    /// <param name="opponentTribeId"></param>
    /// <param name="playerName"></param>
    /// <param name="opponentName"></param>
    /// <param name="is_player_official"></param>
    /// <param name="is_opponent_official"></param>
    /// <param name="tex_player"></param>
    /// <param name="tex_opposite"></param>
    /// <param name="bossId_player"></param>
    /// <param name="bossId_opponent"></param>
    /// <param name="pvpType"></param>
    /// <param name="playerClassMatchId"></param>
    /// <param name="bossClassMatchId"></param>
    /// <param name="playerContinuousWinCounut"></param>
    /// <param name="playerRanking"></param>
    /// <param name="opponentContinuousWinCount"></param>
    /// <param name="opponentRanking"></param>
    public IEnumerator Build(
      Tribe playerTribe, Tribe opponentTribe,
      string playerName, string opponentName,
      bool is_player_official, bool is_opponent_official,
      Texture2D tex_player, Texture2D tex_opposite, string bossId_player, string bossId_opponent,
      PvPType pvpType = PvPType.UNKNOWN, string playerClassMatchId = null, string bossClassMatchId = null,
      int playerContinuousWinCount = 0, int playerRanking = 0, int opponentContinuousWinCount = 0, int opponentRanking = 0,
      string playerClassRankId = null, string oppositeClassRankId = null,
      BWMatchTeam bwOwnerTeam = BWMatchTeam.UNKNOWN, BWMatchTeam bwOpponentTeam = BWMatchTeam.UNKNOWN
    )
    {
      // These assignments happen as soon as Build is called, but the layers, names and plates are
      // only made when the returned routine runs. _pvpType has to be set before Show is called,
      // because Show picks its mode branches while it builds its routine tree.
      _tex_player = tex_player;
      _tex_opposite = tex_opposite;
      _pvpType = pvpType;
      return Routine.Serial(

        // 基本情報のビルド
        Routine.Func(() =>
        {
          // Must come first: CreateImage parents the first layers to the canvas, and Show's pulses
          // attach to the loop component created here.
          uGUIRegion();

          // プレーヤー情報のビルド
          CreatePlayerImage(tex_player, playerTribe);
          CreateOppositeImage(tex_opposite, opponentTribe);

          // 名前情報のビルド
          CreatePlayerNameTextField(playerName, is_player_official);
          CreateEnemyNameTextField(opponentName, is_opponent_official);

          // クラスマッチビルド
          if (pvpType == PvPType.CLASS_MATCH)
          {
            CreatePlayerClassMatchIcon(playerClassMatchId, classRankId:playerClassRankId);
            CreateOppositeClassMatchIcon(bossClassMatchId, classRankId:oppositeClassRankId);
          }
          // 栄錬ボード
          else if (pvpType == PvPType.CUP)
          {
            CreatePlayerCupInfo(playerContinuousWinCount, playerRanking);
            CreateOpponentCupInfo(opponentContinuousWinCount, opponentRanking);
          }
          // 白黒対局
          else if(pvpType == PvPType.BW)
          {
            CreatePlayerBWInfo(bwOwnerTeam);
            CreateOpponentBWInfo(bwOpponentTeam);
          } 
        })

      );
    }

    /// <summary>
    /// 表示
    /// </summary>
    public IEnumerator Show(Action callback = null)
    {
      // Three tracks run in parallel: the opponent's after 0.1 s, the player's after 0.4 s, and
      // the aura's after 1.3 s, which also drives the callback and teardown.
      return Routine.Parallel(

        // 対戦相手
        Routine.Serial(
          Routine.Wait(0.1f),

          // 対戦相手
          Routine.Parallel(
            // 対戦相手・画像全体
            Tween.Create(0.0f, 1.0f, 0.3f, 0, Easing.easeInOutExpo)
              .OnStart(() => AudioManager.PlayAudioEvent("sfx_sys049"))
              .OnUpdate(v =>
              {
                // Fades in the opponent's character and all three background layers together,
                // playing the sound event when the tween starts.
                oppositeImage.ImageAlpha = v;
                oppositeBGLayer1.ImageAlpha = v;
                oppositeBGLayer2.ImageAlpha = v;
                oppositeBGLayer3.ImageAlpha = v;
              })
              .ToRoutine(),

            // 対戦相手・背景
            Tween.Create(OPPOSITE_BG_LAYER1_START_POSITION, 0.0f, 0.5f, .0f, Easing.easeInOutExpo)
              .OnUpdate(v =>
              {
                // The first background moves from 0.3 to 0 on the easeInOutExpo curve.
                oppositeBGLayer1.ImagePosition = v;
              })
            .ToRoutine(),

            // 対戦相手・背景エフェクト
            Routine.Func(() =>
            {
              // Alphaを0～1を繰り返す(テスト用)
              bool flg = true;
              // Each loop update moves the second layer's alpha by 0.1. It rises until it reaches
              // 1 and falls until it drops below 0, so it keeps pulsing until
              // DisposeUnityGameobject disposes the loop. Both sides add a handler to this same
              // loop.
              loop.OnUpdate += () =>
              {
                if (oppositeBGLayer2.ImageAlpha >= 1.0f)
                {
                  flg = false;
                }
                else if (oppositeBGLayer2.ImageAlpha < 0.0f)
                {
                  flg = true;
                }
                float money = flg == false ? -0.1f : 0.1f;
                oppositeBGLayer2.ImageAlpha += money;
              };
            }),

            //対戦相手BGエフェクト
            Routine.Serial(
              Tween.Create(-1.0f, 1.0f, 1.3f, 0, Easing.easeInOutExpo).OnUpdate(v =>
              {
                // The third layer sweeps from -1 to 1 twice in a row, the second pass with
                // different timing values.
                oppositeBGLayer3.ImagePosition = v;
              }).ToRoutine(),

              Tween.Create(-1.0f, 1.0f, 1.5f, 0.15f, Easing.easeInOutExpo).OnUpdate(v =>
              {
                oppositeBGLayer3.ImagePosition = v;
              }).ToRoutine()
            ),

            // 対戦相手・人
            Routine.Serial(
              Tween.Create(-0.5f, 0.08f, 0.5f, 0, Easing.easeInOutExpo)
                .OnUpdate(v =>
                {
                  // The character moves from -0.5 to 0.08, drifts linearly to 0.12, then eases out
                  // to 0.5.
                  oppositeImage.ImagePosition = v;
                })
                .ToRoutine(),

              Tween.Create(0.08f, 0.12f, 2.8f, 0.0f, Easing.linear)
                .OnUpdate(v =>
                {
                  oppositeImage.ImagePosition = v;
                })
                .ToRoutine(),

              Tween.Create(0.12f, 0.5f, 2.0f, 0, Easing.easeOutExpo)
                .OnUpdate(v =>
                {
                  oppositeImage.ImagePosition = v;
                })
                .ToRoutine()
            ),

            Routine2.Wait(0.1f),

            // 相手のアイコンと名前
            Routine2.Parallel(
              Routine2.Serial(
                // 名前非表示
                Tween.Create(1.0f, 0.0f, 0.3f, 0f, Easing.easeOutExpo)
                  .OnUpdate(v =>
                  {
                    // v runs from 1 to 0, so alpha rises from 0 to 1 while x slides from 200 left
                    // of the resting x onto it.
                    oppositeNameMC.alpha = 1.0f - v;
                    oppositeNameMC.x = temp_opnameX_st - 200.0f * v;
                  })
                  .OnComplete(() =>
                  {
                    // 名前 ずりずり
                    oppositeNameMC.addEventListener(CEvent.ENTER_FRAME, e => {
                      // Drifts the name right by 0.3 each frame until the exit tween removes the
                      // listener. In CLASS_MATCH, CUP and BW, the plate branch adds a second
                      // listener to this same clip, so the drift there is 0.6 per frame.
                      oppositeNameMC.x += 0.3f;
                    });
                  })
                  .ToRoutine(),

                Routine2.Wait(2.9f),

                // 名前一時停止
                Tween.Create(0f, 1, 0.2f, 0, Easing.easeInExpo)
                  .OnStart(() => {
                    // The captured x is where the exit starts; the name then moves a full screen
                    // width to the right while fading.
                    temp_opnameX = oppositeNameMC.x;
                  })
                  .OnUpdate(v =>
                  {
                    oppositeNameMC.alpha = 1.0f - v;
                    oppositeNameMC.x = UnityEngine.Screen.width * v + temp_opnameX;
                  })
                  .OnComplete(() =>
                  {
                    // Removes every ENTER_FRAME listener on the name, including any added by the
                    // plate branch.
                    oppositeNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                  })
                  .ToRoutine()
               ),

              _pvpType == PvPType.CLASS_MATCH ?
                // 対戦相手のクラスマッチIDが中央から現れて去る演出
                Routine2.Serial(
                  // 名前非表示
                  Tween.Create(1.0f, 0.0f, 0.3f, 0f, Easing.easeOutExpo)
                    .OnUpdate(v =>
                    {
                      oppositeClassMatchIconMC.alpha = 1.0f - v;
                      // The plate fades in with the name, offset by 5% of the name clip's width
                      // from the name's path. After that, the drift listener keeps it on the name.
                      oppositeClassMatchIconMC.x = temp_opnameX_st - 200.0f * v + oppositeNameMC.width * 0.05f;
                    })
                    .OnComplete(() =>
                    {
                      // 名前 ずりずり
                      oppositeNameMC.addEventListener(CEvent.ENTER_FRAME, e =>
                      {
                        oppositeNameMC.x += 0.3f;
                        oppositeClassMatchIconMC.x = oppositeNameMC.x + oppositeNameMC.width * 0.05f;
                      });
                    })
                    .ToRoutine(),

                  Routine2.Wait(2.9f),

                  // 名前一時停止
                  Tween.Create(0f, 1f, 0.2f, 0f, Easing.easeInExpo)
                    .OnStart(() => {
                      // This branch and the name branch capture temp_opnameX at the same moment
                      // and write the same name x during the exit.
                      temp_opnameX = oppositeNameMC.x;
                    })
                    .OnUpdate(v =>
                    {
                      oppositeClassMatchIconMC.alpha = 1.0f - v;
                      oppositeNameMC.x = UnityEngine.Screen.width * v + temp_opnameX;
                      oppositeClassMatchIconMC.x = oppositeNameMC.x + oppositeNameMC.width * 0.05f;
                    })
                    .OnComplete(() =>
                    {
                      oppositeNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                    })
                    .ToRoutine()
                )
                : _pvpType == PvPType.CUP ?
                  // 対戦相手の栄錬ボードの演出
                  Routine2.Serial(
                    // 名前非表示
                    Tween.Create(1.0f, 0.0f, 0.3f, 0f, Easing.easeOutExpo)
                      .OnUpdate(v =>
                      {
                        enemyCupIconMC.alpha = 1.0f - v;
                        // The cup board offset is 7% of its own width during entry and drift, and
                        // 5% during the exit stage.
                        enemyCupIconMC.x = temp_opnameX_st - 200.0f * v + enemyCupIconMC.width * 0.07f;
                      })
                      .OnComplete(() =>
                      {
                        // 名前 ずりずり
                        oppositeNameMC.addEventListener(CEvent.ENTER_FRAME, e =>
                        {
                          oppositeNameMC.x += 0.3f;
                          enemyCupIconMC.x = oppositeNameMC.x + enemyCupIconMC.width * 0.07f;
                        });
                      })
                      .ToRoutine(),

                    Routine2.Wait(2.9f),

                    // 名前一時停止
                    Tween.Create(0f, 1f, 0.2f, 0f, Easing.easeInExpo)
                      .OnStart(() => {
                        temp_opnameX = oppositeNameMC.x;
                      })
                      .OnUpdate(v =>
                      {
                        enemyCupIconMC.alpha = 1.0f - v;
                        oppositeNameMC.x = UnityEngine.Screen.width * v + temp_opnameX;
                        enemyCupIconMC.x = oppositeNameMC.x + enemyCupIconMC.width * 0.05f;
                      })
                      .OnComplete(() =>
                      {
                        oppositeNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                      })
                      .ToRoutine()
                  )
                : _pvpType == PvPType.BW ?
                  //対戦相手の白黒対局のチーム情報の演出
                  Routine2.Serial(
                    Tween.Create(1.0f, 0.0f, 0.3f, 0, Easing.easeOutExpo)
                      .OnUpdate(v =>
                      {
                        bwOpponentTeamMC.alpha = 1.0f - v;
                        // During entry the team plate only fades; its x stays fixed at the resting
                        // x plus its own width.
                        bwOpponentTeamMC.x = temp_opnameX_st + bwOpponentTeamMC.width;
                      })
                      .OnComplete(()=>
                      {
                        oppositeNameMC.addEventListener(CEvent.ENTER_FRAME, e =>
                        {
                          oppositeNameMC.x += 0.3f;
                          // Keeps the plate its own width to the right of the moving name.
                          bwOpponentTeamMC.x = oppositeNameMC.x + bwOpponentTeamMC.width;
                        });
                      })
                      .ToRoutine(),
                      
                      Routine2.Wait(2.9f),
                      
                      Tween.Create(0f, 1f, 0.2f, 0, Easing.easeInExpo)
                        .OnStart(() =>
                        {
                          temp_opnameX = oppositeNameMC.x;
                        })
                        .OnUpdate(v =>
                        {
                          bwOpponentTeamMC.alpha = 1.0f - v;
                          oppositeNameMC.x = UnityEngine.Screen.width * v + temp_opnameX;
                          bwOpponentTeamMC.x = oppositeNameMC.x + bwOpponentTeamMC.width;
                        })
                        .OnComplete(() => 
                        {
                          oppositeNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                        })
                        .ToRoutine() 
                  )
                : Routine2.Empty()
            ),

            // 対戦相手・フラッシュ
            Routine.Serial(
              Routine.Wait(1.35f),
              Routine.SerialTween(
                Tween.Create(0.0f, 1, 0.15f, 0, Easing.easeInOutExpo).OnUpdate(v =>
                {
                  // The opponent flash starts 1.35 s into this track, which is 1.45 s after Show
                  // begins, and pulses from 0 to 1 then back to 0.
                  oppositeFlash.ImageAlpha = v;
                }),
                Tween.Create(1.0f, 0, 0.1f, 0, Easing.easeInOutExpo)
                .OnUpdate(v =>
                {
                  oppositeFlash.ImageAlpha = v;
                })
              )
            )
          )
        ),

        // プレイヤー
        Routine.Serial(
          Routine.Wait(0.4f),

          Routine.Parallel(

            // プレイヤー・画像全体
            Routine.Serial(
              Routine.Wait(0.1f),

              Routine.Tween(
                Tween.Create(0.0f, 1.0f, 0.3f, 0, Easing.easeInOutExpo)
                  .OnUpdate(v =>
                  {
                    // The player fade-in starts 0.5 s after Show begins (0.4 plus 0.1).
                    playerImage.ImageAlpha = v;
                    playerBGLayer1.ImageAlpha = v;
                    playerBGLayer2.ImageAlpha = v;
                    playerBGLayer3.ImageAlpha = v;
                  })
              )
            ),

            // プレイヤー・背景
            Routine.Serial(
              Routine.Wait(0.1f),
              Routine.Tween(
                Tween.Create(PLAYER_BG_LAYER1_START_POSITION, 0.0f, 0.5f, 0, Easing.easeInOutExpo)
                  .OnUpdate(v =>
                  {
                    // The player background moves from -0.3 to 0, mirroring the opponent's 0.3.
                    playerBGLayer1.ImagePosition = v;
                  })
              )
            ),
            
            // プレイヤー・背景エフェクト
            Routine.Serial(
              Routine.Func(() =>
                           {
                             // Alphaを0～1を繰り返す(テスト用)
                             bool flg = true;
                             // A second handler on the shared loop, pulsing the player's second
                             // layer in the same 0.1 steps.
                             loop.OnUpdate += () =>
                             {
                               if (playerBGLayer2.ImageAlpha >= 1.0f)
                               {
                                 flg = false;
                               }
                               else if (playerBGLayer2.ImageAlpha < 0.0f)
                               {
                                 flg = true;
                               }
                               float money = flg == false ? -0.1f : 0.1f;
                               playerBGLayer2.ImageAlpha += money;
                             };
                           })
            ),

            //プレイヤーBGエフェクト
            Routine.Serial(
              Routine.Tween(
                Tween.Create(1.0f, -1.0f, 1.4f, 0, Easing.easeInOutExpo)
                  .OnUpdate(v =>
                {
                  // Sweeps from 1 to -1 twice, the reverse direction of the opponent's third
                  // layer.
                  playerBGLayer3.ImagePosition = v;
                  })),

              Routine.Tween(
                Tween.Create(1.0f, -1.0f, 1.4f, 0.03f, Easing.easeInOutExpo)
                  .OnUpdate(v =>
                {
                  playerBGLayer3.ImagePosition = v;
              }))
            ),

            // プレイヤー・人
            Routine.Serial(

              // 手前のみ少し手前に表示(現在は100%→20%→0%(次のload())
              Tween.Create(0.5f, -0.08f, 0.5f, 0, Easing.easeInOutExpo)
                .OnUpdate(v =>
                {
                  // Mirrors the opponent's character path with the signs flipped: 0.5, -0.08,
                  // -0.12, -0.5.
                  playerImage.ImagePosition = v;
                })
              .ToRoutine(),

              Tween.Create(-0.08f, -0.12f, 2.5f, 0, Easing.linear)
                .OnUpdate(v =>
                {
                  playerImage.ImagePosition = v;
                })
              .ToRoutine(),

              Tween.Create(-0.12f, -0.5f, 2.0f, 0, Easing.easeOutExpo)
                .OnUpdate(v =>
                {
                  playerImage.ImagePosition = v;
                })
              .ToRoutine()
              ),

            Routine2.Wait(0.2f),

            // アイコンと名前
            Routine2.Parallel(
              Routine2.Serial(
                // 名前非表示
                Tween.Create(1.0f, 0.0f, 0.3f, 0, Easing.easeOutExpo)
                  .OnUpdate(v =>
                  {
                    playerNameMC.alpha = 1.0f - v;
                    // Slides from 200 right of the resting x onto it while fading in.
                    playerNameMC.x = temp_plnameX_st + 200.0f * v;
                  })
                  .OnComplete(() =>
                  {
                    // 名前 ずりずり
                    playerNameMC.addEventListener(CEvent.ENTER_FRAME, (e) => {
                      // Drifts left by 0.3 per frame. With a class, cup or BW plate, a second
                      // listener doubles this to 0.6.
                      playerNameMC.x -= 0.3f;
                    });
                  })
                .ToRoutine(),

                Routine2.Wait(2.5f),

                // 名前一時停止
                Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                  .OnStart(() => {
                    temp_plnameX = playerNameMC.x;
                  })
                  .OnUpdate(v =>
                {
                  playerNameMC.alpha = 1.0f - v;
                  // The exit moves the name a full screen width to the left of the captured x.
                  playerNameMC.x = temp_plnameX - UnityEngine.Screen.width * v;
                })
                  .OnComplete(() =>
                  {
                    playerNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                  }).ToRoutine()
              ),

              _pvpType == PvPType.CLASS_MATCH ?
                // プレイヤーのクラスマッチIDが中央から現れて去る演出
                Routine2.Serial(
                  // アイコン非表示
                  Tween.Create(1.0f, 0.0f, 0.3f, 0f, Easing.easeOutExpo)
                    .OnUpdate(v =>
                    {
                      playerClassMatchIconMC.alpha = 1.0f - v;
                      // The class plate sits its own width to the left of the name clip's x.
                      playerClassMatchIconMC.x = temp_plnameX_st + 200.0f * v - playerClassMatchIconMC.width;
                    })
                    .OnComplete(() =>
                    {
                      // アイコン ずりずり
                      playerNameMC.addEventListener(CEvent.ENTER_FRAME, (e) => {
                        playerNameMC.x -= 0.3f;
                        // アイコン 表示位置をnameに追従
                        playerClassMatchIconMC.x = playerNameMC.x - playerClassMatchIconMC.width;
                      });
                    })
                    .ToRoutine(),

                  Routine2.Wait(2.5f),

                  // アイコン一時停止
                  Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                    .OnStart(() => {
                      temp_plnameX = playerNameMC.x;
                    })
                    .OnUpdate(v =>
                  {
                    playerClassMatchIconMC.alpha = 1.0f - v;
                    playerNameMC.x = temp_plnameX - UnityEngine.Screen.width * v;
                    playerClassMatchIconMC.x = playerNameMC.x - playerClassMatchIconMC.width;
                  })
                    .OnComplete(() =>
                    {
                      playerNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                    })
                  .ToRoutine()
                )
                // プレイヤーのレーティングが中央から現れて去る演出
                : _pvpType == PvPType.CUP ?
                  Routine2.Serial(
                    // アイコン非表示
                    Tween.Create(1.0f, 0.0f, 0.3f, 0f, Easing.easeOutExpo)
                      .OnUpdate(v =>
                      {
                        playerCupIconMC.alpha = 1.0f - v;
                        // The cup board also sits its own width to the left of the name.
                        playerCupIconMC.x = temp_plnameX_st + 200.0f * v - playerCupIconMC.width;
                      })
                      .OnComplete(() =>
                      {
                        // アイコン ずりずり
                        playerNameMC.addEventListener(CEvent.ENTER_FRAME, (e) => {
                          playerNameMC.x -= 0.3f;
                          // アイコン 表示位置をnameに追従
                          playerCupIconMC.x = playerNameMC.x - playerCupIconMC.width;
                        });
                      })
                      .ToRoutine(),

                    Routine2.Wait(2.5f),

                    // アイコン一時停止
                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                      .OnStart(() => {
                        temp_plnameX = playerNameMC.x;
                      })
                      .OnUpdate(v =>
                      {
                        playerCupIconMC.alpha = 1.0f - v;
                        // This exit branch places the cup from temp_plnameX directly; the name
                        // branch moves the name itself.
                        playerCupIconMC.x = temp_plnameX - UnityEngine.Screen.width * v - playerCupIconMC.width;
                      })
                      .OnComplete(() =>
                      {
                        playerNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                      })
                      .ToRoutine()
                  )
                : _pvpType == PvPType.BW ?
                  // プレイヤーの白黒対局のチーム情報の演出
                  Routine2.Serial(
                    // アイコン非表示
                    Tween.Create(1.0f, 0.0f, 0.3f, 0f, Easing.easeOutExpo)
                      .OnUpdate(v =>
                      {
                        bwPlayerTeamMC.alpha = 1.0f - v;
                        // During entry the team plate only fades, fixed 20 to the left of the
                        // resting x.
                        bwPlayerTeamMC.x = temp_plnameX_st - 20;
                      })
                      .OnComplete(() =>
                      {
                        playerNameMC.addEventListener(CEvent.ENTER_FRAME, (e) => {
                          playerNameMC.x -= 0.3f;
                          bwPlayerTeamMC.x = playerNameMC.x - 20;
                        });
                      })
                    .ToRoutine(),

                    Routine2.Wait(2.5f),
                    
                   Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                     .OnStart(() => {
                       temp_plnameX = playerNameMC.x;
                     })
                     .OnUpdate(v =>
                     {
                       bwPlayerTeamMC.alpha = 1.0f - v;
                       // In this exit the plate stays 20 to the left of the name as the name
                       // moves, fading out.
                       bwPlayerTeamMC.x = playerNameMC.x - 20;
                     })
                     .OnComplete(() =>
                     {
                       playerNameMC.removeAllEventListeners(CEvent.ENTER_FRAME);
                     }).ToRoutine()
                  )
                : Routine2.Empty()
            ),

            // プレイヤー・フラッシュ
            Routine.Serial(
              Routine.Wait(1.0f),
              Routine.SerialTween(
                Tween.Create(0, 1, 0.1f, 0, Easing.easeInOutExpo).OnUpdate(v =>
                {
                  // The player flash begins 1.4 s after Show starts (0.4 plus 1.0).
                  playerFlash.ImageAlpha = (float)v;
                }),
                Tween.Create(1.0f, 0, 0.1f, 0, Easing.easeInOutExpo).OnUpdate(v =>
                {
                  playerFlash.ImageAlpha = (float)v;
                })
              )
            )
          )
        ),

        // 決めポーズ Aura の演出
        Routine.Serial(
          Routine.Wait(1.3f),
          Routine.Func(() =>
          {
            // The aura becomes visible and plays 1.3 s after Show starts, then runs for 1.8 s
            // before the callback stage.
            auraMC.alpha = 100.0f;
            auraMC.play();
          }),
          // Auraが表示されてる間
          Routine.Wait(1.8f),

          // コールバック実行 wait終了と同時にローディング画面を消す为
          // ExecCallBackを実行するが早すぎるとAnimationが飛ぶため調整
          
          Routine.Parallel(
            ExecCallBack(auraMC, callback),

            Routine.Func(() =>
            {
              // データ削除、先に次のフレームを出す
              auraMC.gotoAndPlay(25);
            }),

            // ここから立ち絵、演出終わり処理
            Routine.Then(
              0.41f,
              Routine.Func(() =>
              {
                // Destroys the canvas, its images and the loop. The names are hidden here because
                // they live in the SWF asset, which stays until DisposeUniSWFObject runs in the
                // nested 3.0 step.
                DisposeUnityGameobject();
                playerNameMC.alpha = 0f;
                oppositeNameMC.alpha = 0f;
              }),

              // 演出終了後画像などを削除し、インスタンスの解放
              Routine.Then(
                3.0f,
                Routine.Func(DisposeUniSWFObject)
              )
            )
          )
        )
      );
    }

    /// <summary>
    /// ロード時プロパティがない場合は
    /// 48フレーム以上に行く事も1フレームから動くこともない
    /// こうしない場合、シーンが作られないと再生されないため48フレーム以降でコールバックする
    /// </summary>
    /// <returns></returns>
    private IEnumerator ExecCallBack(MovieClip mc, Action callback)
    { 
      // If the aura is already past frame 45, this returns without calling the callback.
      if (mc.currentFrame > 45)
        yield break;

      // Waits while the frame is between 2 and 45. After the jump to frame 25 that runs beside it,
      // this holds until the clip reaches 46 or returns to frame 1.
      while (mc.currentFrame > 1 && mc.currentFrame <= 45)
      {
        yield return null;
      }

      // A null callback is skipped.
      if (callback != null)
        callback();
    }

    /// <summary>
    /// uGUI表示登録
    /// </summary>
    private void uGUIRegion()
    {
      // Creates the canvas that CreateImage parents the first layers to and renders it through the
      // main camera. The Loop component goes on the canvas GameObject, so destroying the canvas
      // also removes the loop.
      canvas = nGUIUtils.Initialize();
      
      canvas.RenderMode = RenderMode.ScreenSpaceCamera;
      canvas.WorldCamera = UnityEngine.Camera.main;

      loop = canvas.GameObject.AddComponent<Loop>();
    }

    /// <summary>
    /// 作戦演出をやり直すコントロールパネル
    /// </summary>
    private void ControlPanel()
    {
      // 2Dカメラの底部にuGUIキャンバスを表示させる
      uGUICanvas panelcanvas = nGUIUtils.Initialize();
      // A separate canvas rendered by the camera named "2D Camera", with the panel moved down by
      // the canvas height.
      panelcanvas.WorldCamera = GameObject.Find("2D Camera").GetComponent<Camera>();

      panel = panelcanvas.AddChild<uGUIPanelComponent>();
      panel.Y = panelcanvas.Height * -1;

      // リロードボタン(状態が保持されない)
      uGUIButtonComponent reloadBtn = panel.AddChild<uGUIButtonComponent>();
      reloadBtn.Width = 40; // ボタンの横幅
      reloadBtn.Height = 40; // ボタンの縦幅
      // Both 40 by 40 buttons are placed relative to the canvas centre. On a 1080 wide canvas, the
      // reload button's X is 460 and the OK button's is 515.
      reloadBtn.X = (panelcanvas.Width - reloadBtn.Width) / 2 - 60; // X座標
      reloadBtn.Y = (panelcanvas.Height - reloadBtn.Height) / 2 - 5; // Y座標
      reloadBtn.Color = Color.black;
      reloadBtn.Alpha = 0.1f;
      reloadBtn.uGUIText.Text = string.Empty;
      reloadBtn.OnClick.AddListener(() =>
      {
        // リロードボタン(何回もおすと演出が被る)
        PvPStartView3Layers.DebutState = (int)State.RELOAD;
        // Stores RELOAD, then loads the scene at build index 0.
        SceneManager.LoadScene(0);
      });

      // OK!
      uGUIButtonComponent okBtn = panel.AddChild<uGUIButtonComponent>();
      okBtn.Width = 40; // ボタンの横幅
      okBtn.Height = 40; // ボタンの縦幅
      okBtn.X = (panelcanvas.Width - okBtn.Width) / 2 - 5; // X座標
      okBtn.Y = (panelcanvas.Height - okBtn.Height) / 2 - 5; // Y座標
      okBtn.Color = Color.black;
      okBtn.Alpha = 0.2f;
      okBtn.uGUIText.Text = string.Empty;
      okBtn.OnClick.AddListener(() =>
      {
        // リロードボタン(状態維持)
        PvPStartView3Layers.DebutState = (int)State.INIT;
        // Stores INIT, then loads the scene at build index 0.
        SceneManager.LoadScene(0);
      });
    }
  }
}
