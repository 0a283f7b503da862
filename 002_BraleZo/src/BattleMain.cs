/*
 * Runs one battle scene in Unity. Awake sets the frame rate, anti-aliasing and the carried-over
 * battle data. Start frees memory and picks one of three entry paths: quest recovery, showing a
 * recovered PvP result, or a fresh start. Update then hands every frame to a BattleState. Between
 * stages, Reset moves the GameMaster's battle, environment, rewards and player HP into the Prev*
 * fields, and the next GameStart builds a new GameMaster from them. OnDestroy tears down the
 * static presenters, pools and registries the battle used, and in PvP against a human the scene
 * also tracks disconnects in two offline flags.
 */
using System;

using UnityEngine;
using TouchScript.Layers;

using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Stages;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Battles;

public class BattleMain : MonoBehaviour
{
    public static readonly string BOSS_UID = "BOSS";

    /// <summary>
    /// Null until Start or a StartRecovery call creates it; Update skips the frame while it is
    /// null.
    /// </summary>
    private BattleState state;
    /// <summary>
    /// Player HP carried into the next GameStart; 0 means nothing to carry, since GameStart only
    /// applies it when it is above zero.
    /// </summary>
    private int prevHP;

    public GameMaster GameMaster { get; set; }
    public GameObject OtherCam { get; private set; }
    public static FullscreenLayer FullscreenLayer { get; private set; }
    public static bool IsBackgroundApp { get; private set; }
    public static BattleSnapShoot PvPSnapShoot { get; set; }

    public Battle PrevBattle { get; private set; }
    public BattleInitialInfo PrevBattleEnv { get; private set; }
    private RewardRegistry PrevRewardRegistry { get; set; }

    public bool IsPlayerOffline { get; private set; }
    public bool IsOpponentOffline { get; private set; }

    /// <summary>
    /// Write-only: forwards the flag to an FPSView on the same GameObject and does nothing if there
    /// is none.
    /// </summary>
    public bool WarningMonoHeap
    {
        set
        {
            FPSView fpsComponent = gameObject.GetComponent<FPSView>();
            if(fpsComponent != null)
                fpsComponent.WarningMonoHeap = value;
        }
    }

    void Awake()
    {
        FPSManager.ChangeFPS(FPS.LOW);
        // Anti-aliasing is raised on every platform except Android, and OnDestroy sets it back to
        // 0 under the same check.
        if (Application.platform != RuntimePlatform.Android)
        { QualitySettings.antiAliasing = 4; }

        OtherCam = GameObject.Find("OtherCam");

        PrevBattle = new Battle();
        // These Prev* values seed the first GameStart; Reset and the recovery entry points refresh
        // them later.
        PrevBattleEnv = MainBattleBridge.ClearTempBattleEnv();
        PrevRewardRegistry = new RewardRegistry();

        // An NPC opponent is marked offline at once and gets no disconnect handlers; only a human
        // opponent is tracked through the play server.
        if (PvP.Instance.IsOpponentNPC)
        {
            this.IsOpponentOffline = true;
        }
        else
        {
            this.ListenOfflineEvent();
        }
    }

    void Start()
    {
        LogSenderUI.Create();

        NumberMCPool.Instance.ClearAll();
        BitmapFontMCPool.Instance.ClearAll();
        Resources.UnloadUnusedAssets();
        // Collect, wait for finalizers, collect again: the second pass reclaims objects whose
        // finalizers ran during the wait.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();

        UniSWFUtils.Initialize();
        ResourceLoader.Initialize();

        FullscreenLayer = GameObject.Find("TouchScript").GetComponent<FullscreenLayer>();
        // The fullscreen touch layer stays reachable through the static property but starts
        // disabled.
        FullscreenLayer.enabled = false;
        Destroy(GameObject.Find("QADebug"));

        BattleAnimationScheduler.Initialize();

        //リカバリー状態だったらリカバリー。
        if (BattleRecovery.IsRequiredRecoveryQuest)
        {
            ApplicationUtils.RemoveIndicator();
            BattleTransition.Instance.ResetStatus();
            BattleRecovery.RecoveryQuest(this);
        }
        //PvP復帰時
        else if (ApplicationSettings.IsGameModePvP && PvPSnapShoot != null)
        {
            Debug.Log("[Recovery] PvPの結果表示");
            BattleSnapShoot shootcopy = PvPSnapShoot;  //最終ターン終了時にバトル終了後データの保存を行うので　PvPSnapShootにnullを代入するとnullpoになる
            // Clearing the static slot keeps a later load of this scene from showing the same PvP
            // result again.
            PvPSnapShoot = null;

            shootcopy.Mode = SnapShootMode.RECOVERY;
            // Starting at END shows the stored result instead of replaying the match.
            shootcopy.StartAt = State.END;

            this.GameMaster = shootcopy.GameMaster;
            MainBattleBridge.SetMainBackDestinationPvP(PvP.Instance.PvPType);
            StartFromEndState(shootcopy);
        }
        else
        {
            StartFromBegin();
        }
    }

    // リカバリモード時のゲーム開始処理
    public void StartRecovery(GameMaster gameMaster, BattleSnapShoot snapshoot)
    {
        // Environment and rewards come from the saved GameMaster, then GameStart adopts the passed
        // master as is, without Initialize or the font cache.
        this.PrevBattleEnv = snapshoot.GameMaster.BattleEnv;
        this.PrevRewardRegistry = snapshoot.GameMaster.RewardRegistry;
        GameStart(gameMaster);

        // A give-up or an already finished game resumes at END with the snapshot; anything else
        // restarts from START_UP with it.
        if (snapshoot.GameMaster.Battle.Result == BattleResult.GIVEUP)
        {
            StartFromEndState(snapshoot);
        }
        else if (gameMaster.CheckEndOfGame())
        {
            StartFromEndState(snapshoot);
        }
        else
        {
            StartFromBegin(snapshoot);
        }
    }

    public void StartRecovery(BattleSnapShoot snapshoot)
    {
        //多段ならば次の段階へ
        if (snapshoot.IsStartupOnMultipleBattleStage)
        {
            // Multi-stage battle: advance to the next stage and keep the player's current HP so
            // GameStart can carry it over.
            snapshoot.GameMaster.Battle.NextBattle();
            prevHP = snapshoot.GameMaster.PlayersDeck.CurrentHP;
        }
        this.PrevBattleEnv = snapshoot.GameMaster.BattleEnv;
        this.PrevBattle = snapshoot.GameMaster.Battle;
        this.PrevRewardRegistry = snapshoot.GameMaster.RewardRegistry;
        StartFromBegin(snapshoot);
    }

    /// <summary>
    /// Each call replaces the whole BattleState, so the previous state object stops receiving
    /// Update.
    /// </summary>
    private void StartFromBegin(BattleSnapShoot snapshoot = null)
    {
        this.state = new BattleState(this, snapshoot);
        this.state.ChangeState(State.START_UP);
    }

    private void StartFromEndState(BattleSnapShoot snapshoot = null)
    {
        this.state = new BattleState(this, snapshoot);
        this.state.ChangeState(State.END);
    }

    void Update()
    {
        if (this.state != null)
        {
            this.state.Update();
        }
    }

    void OnDestroy()
    {
        LogSenderUI.Destroy();

        if (Application.platform != RuntimePlatform.Android)
        { QualitySettings.antiAliasing = 0; }

        BattleAudioBank.UnoadAll();
        PlayerUI.Dispose();
        EnemyUI.Destroy();
        BattleObjectPool.Destroy();
        WorldScene.DestroyWorld();
        TurnStartDisplay.Destroy();
        BackstagePresentation.Destroy();
        CharaDetailPresentation.DestroyAll();
        BossAction.Destroy();
        PlayerAction.Destroy();
        SkillDisplayPresentation.Destroy();
        SkillDisplayPresentation.UnloadAllSkillNames();
        SkillPresentation.Destroy();
        ComboablePresentation.Dispose();
        LightsManager.Destroy();
        PieceAtlas.DestroyPlayerAtlas();
        PieceAtlas.DestroyOpponentAtlas();
        ParticleManager.Destroy();
        Blink.DestroyEngine();
        NumberMCPool.Instance.ClearAll();
        BitmapFontMCPool.Instance.ClearAll();
        BattleWarmup.Destroy();
        PenetrateEffect.Destroy();
        DamageDisplay.OnLastDmgDispDestroied = null;

        // Reset runs before the fields are cleared so it still finds the GameMaster to copy from
        // and destroy.
        Reset();
        this.GameMaster = null;
        FullscreenLayer = null;
        PvPSnapShoot = null;
        PrevBattle = null;
        PrevBattleEnv = null;

        DeckRegistry.Instance.Destroy();
        PvP.Instance.Destroy();
        BuffRegistry.Destroy();
        BattleState.Destroy();
        MainBattleBridge.ClearAll();
        UniSWFUtils.ClearAll();

        // Uses the same PvP and PlayServer check as ListenOfflineEvent, so it removes exactly the
        // handlers that were attached.
        this.UnListenOfflineEvent();

        UnityUtils.StopCoroutineAll();

        //メモリ解放
        Resources.UnloadUnusedAssets();
        // Same two-pass collection as in Start, run after every battle object has been released.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    //アプリケーション一時中断/再開時
    void OnApplicationPause(bool pauseStatus)
    {
        ApplicationUtils.Resume(pauseStatus);

        // In the editor IsBackgroundApp is left unchanged, while ApplicationUtils.Resume and the
        // PvP suspend still run.
        if (!Application.isEditor)
        {
            Debug.Log("************** OnApplicationPause *************" + pauseStatus);
            IsBackgroundApp = pauseStatus;
        }

        PvP.Instance.Suspend(pauseStatus);
    }

    void OnApplicationQuit()
    {
        PvP.Instance.Destroy();
    }

    public void Reset()
    {
        BattleState.DestroyBoardCntrl();

        //「サモン召喚」の状態を消去する
        SummonsRegistory.Initialize();

        // The battle, environment, rewards and HP are copied out before GameMaster.Destroy, so the
        // next GameStart continues from them.
        if (this.GameMaster != null)
        {
            if (this.GameMaster.PlayersDeck != null)
            {
                prevHP = this.GameMaster.PlayersDeck.CurrentHP;
            }

            this.PrevBattle = this.GameMaster.Battle;
            this.PrevBattleEnv = this.GameMaster.BattleEnv;
            this.PrevRewardRegistry = this.GameMaster.RewardRegistry;
            this.GameMaster.Destroy();
        }
        this.GameMaster = null;
    }

    public void GameStart()
    {
        Debug.Log("[Recovery] 通常GameStart");
        // Builds a fresh master from the Prev* fields set by Awake, Reset or StartRecovery.
        this.GameMaster = new GameMaster(this.PrevBattle, this.PrevBattleEnv, PrevRewardRegistry);

        int battleId = this.GameMaster.Battle.BattleID;
        MutableDeckModel player = DeckRegistry.Instance.GetDeck(PlayerType.PLAYER, battleId);

        // Carried HP is capped at the deck's original total: prevHP 1200 with OriginalTotalHP 1000
        // gives 1000, while prevHP 900 stays 900.
        if (this.GameMaster.Battle.ReqRecoverHP && prevHP > 0)
        {
            player.CurrentHP = Mathf.Min(prevHP, player.OriginalTotalHP);
        }
        MutableDeckModel opponent = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, battleId);

        // カードを上書きする設定が有れば　有るなら上書きする
        string boardId = this.GameMaster.BattleEnv.GetEnv(battleId).BoardId;
        int[] presetCharacters = this.GameMaster.Board.PresetCharacterIndexes(boardId);

        //「プリセットモード」
        if (presetCharacters.Length > 0)
        {
            // Preset mode re-fetches the opponent deck and removes the preset character cards
            // listed for this board before Initialize.
            opponent = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, battleId);
            opponent.RemovePresetCards(presetCharacters);
        }

        // Initialize has to follow the HP and preset adjustments, and the font cache is built from
        // the initialized master.
        this.GameMaster.Initialize(player, opponent);
        BattleWarmup.CreateFontCache(this.GameMaster);

        BattleVoice.Initialize();
    }

    public void GameStart(GameMaster gameMaster)
    {
        Debug.Log("[Recovery] 復元したGameMasterでGameStart");
        this.GameMaster = gameMaster;
        BattleVoice.Initialize();
    }

    private void ListenOfflineEvent()
    {
        // PvPの場合のみ
        if (ApplicationSettings.IsGameModePvP && PvP.Instance.PlayServer != null)
        {
            // These handlers only ever set the offline flags to true; nothing in this class sets
            // them back to false.
            PvP.Instance.PlayServer.DisconnectPlayerHandler += this.OnDisconnectPlayer;
            PvP.Instance.PlayServer.DisconnectOpponentHandler += this.OnDisconnectOpponent;
        }
    }

    public void UnListenOfflineEvent()
    {
        if (ApplicationSettings.IsGameModePvP && PvP.Instance.PlayServer != null)
        {
            PvP.Instance.PlayServer.DisconnectPlayerHandler -= this.OnDisconnectPlayer;
            PvP.Instance.PlayServer.DisconnectOpponentHandler -= this.OnDisconnectOpponent;
        }
    }

    protected virtual void OnDisconnectPlayer(object sender, DisconnectPlayerEventArgs e)
    {
        // Raised by the PvP play server when the local player disconnects.
        this.IsPlayerOffline = true;
    }

    protected virtual void OnDisconnectOpponent(object sender, DisconnectOpponentEventArgs e)
    {
        this.IsOpponentOffline = true;
    }
}
