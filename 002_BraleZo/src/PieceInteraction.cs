/*
 * Attaches touch handling to board pieces and backstage pieces, and keeps every live component in
 * a static Instances list that Awake adds to and OnDestroy removes from. Each component wires
 * TouchScript long-press and touch-end gestures, plus pan and tap when ForBackStage is set, to
 * handlers that select a piece by UqId and show or hide its character detail. Static helpers
 * enable, disable or look up all components at once; EnabledAll also records whose turn it is,
 * which OnEnable reads to decide which gestures stay active. Selection goes through PlayerUI,
 * BackstagePresentation and ComboablePresentation, then fires the optional selectedCallback.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using TouchScript.Gestures;
using UnityEngine;

public class PieceInteraction : MonoBehaviour
{
    /// <summary>
    /// Holds a single callback; AddSelectedCallback overwrites any earlier one and
    /// RemoveSelectedCallback clears it.
    /// </summary>
    private Action<PieceInteraction, IBackStagePiece> selectedCallback;

    /// <summary>
    /// Read in Awake to decide whether pan and tap gestures are fetched and subscribed, and read
    /// again by UnListenEvents and the enable hooks.
    /// </summary>
    public bool ForBackStage;
    /// <summary>
    /// Global switch checked first by SelectPiece; while false, no piece can be selected.
    /// </summary>
    public static bool CanSelectPiece { get; set; }
    public int index = -1;

    private static List<PieceInteraction> Instances = new List<PieceInteraction>();
    /// <summary>
    /// Set only by EnabledAll and read by OnEnable and the long-press and pan handlers.
    /// </summary>
    private static bool isPlayerTrun = false;

    public static PieceInteraction GetInstanceByIndex(int idx)
    {
        // Returns the first component with that index, or null when none matches.
        return Instances != null ? Instances.FirstOrDefault(pi => pi.index.Equals(idx)) : null;
    }

    public static PieceInteraction GetInstanceByUqid(string uqid)
    {
        return Instances != null ? Instances.FirstOrDefault(pi => pi.UqId == uqid) : null;
    }

    public static List<GameObject> HitAreas
    {
        get
        {
            if (Instances == null)
            {
                return new List<GameObject>();
            }
            // Sorted with string.Compare on GameObject names, so callers get name order rather
            // than registration order.
            var objs = Instances.Select(p => p.gameObject).ToList();
            objs.Sort((a, b) => string.Compare(a.name, b.name));
            return objs;
        }
    }

    public static void RemoveAllSelectedCallback()
    {
        Instances.ForEach(interaction => interaction.RemoveSelectedCallback());
    }

    public static void DisabledAll()
    {
        // Setting enabled to false runs each component's OnDisable, which switches off its tap or
        // touch gestures.
        Instances.ForEach(p => p.enabled = false);
        CharaDetailPresentation.Hide();
    }

    public static void EndGameState()
    {
        CharaDetailPresentation.Hide();
        // Only backstage pieces are affected; ToList takes a snapshot of the filtered list before
        // the loop.
        foreach (var i in Instances.Where(i => i.ForBackStage == true).ToList())
        {
            TouchScript.Gestures.LongPressGesture longGuesture = i.longPressGesture;
            i.panGesture.enabled = false;
            longGuesture.enabled = false;
        }
    }

    public static void EnabledAll(bool playersturn = true)
    {
        // Stored before enabling so OnEnable sees the new flag, but OnEnable runs only for
        // components that were disabled, so only those pick it up.
        isPlayerTrun = playersturn;
        Instances.ForEach(p => p.enabled = true);
    }

    public static void DestoryBoardPieceInteraction(GameObject piece)
    {
        if (Instances == null)
        {
            return;
        }
        if (Instances.Count == 0)
        {
            return;
        }
        // Matched by GameObject; Destroy removes only this component, and its OnDestroy then
        // unsubscribes it and drops it from Instances.
        var ins = Instances.FirstOrDefault(p => p.gameObject == piece);
        if (ins == null)
        {
            return;
        }
        CharaDetailPresentation.UnRegister(ins.UqId);
        Destroy(ins);
    }

    #region 他クラスとの連携

    private void Awake()
    {
        // Gestures are looked up on the same GameObject; pan and tap are fetched only for
        // backstage pieces and stay null otherwise.
        Instances.Add(this);
        longPressGesture = GetComponent<LongPressGesture>();
        touchEndGesture = GetComponent<MetaGesture>();
        longPressGesture.enabled = true;
        touchEndGesture.enabled = true;
        if (ForBackStage)
        {
            panGesture = GetComponent<PanGesture>();
            tapGesture = GetComponent<TapGesture>();
            panGesture.enabled = true;
        }
        ListenEvents();
    }

    private void ListenEvents()
    {
        longPressGesture.LongPressed += longPressHandler;
        touchEndGesture.TouchEnded += touchEndHandler;
        if (ForBackStage)
        {
            panGesture.Panned += panHandler;
            tapGesture.Tapped += tapHandler;
        }
    }

    private void UnListenEvents()
    {
        longPressGesture.LongPressed -= longPressHandler;
        touchEndGesture.TouchEnded -= touchEndHandler;
        if (ForBackStage)
        {
            panGesture.Panned -= panHandler;
            tapGesture.Tapped -= tapHandler;
        }
    }

    private void OnEnable()
    {
        // Backstage pieces keep pan and long press on whatever the turn, with tap only on the
        // player's turn; board pieces accept long press and touch end only on the player's turn.
        if (ForBackStage)
        {
            panGesture.enabled = true;
            longPressGesture.enabled = true;
            tapGesture.enabled = isPlayerTrun;
        }
        else
        {
            longPressGesture.enabled = isPlayerTrun;
            touchEndGesture.enabled = isPlayerTrun;
        }
    }

    private void OnDisable()
    {
        // Backstage pieces keep pan and long press active while disabled; EndGameState is what
        // switches those two off.
        if (ForBackStage)
        {
            tapGesture.enabled = false;
        }
        else
        {
            touchEndGesture.enabled = false;
            longPressGesture.enabled = false;
        }
    }

    private void OnDestroy()
    {
        // Calls OnDisable directly so gestures are off before the handlers are detached.
        OnDisable();
        UnListenEvents();
        if (Instances == null)
        {
            return;
        }
        if (Instances.Contains(this))
        {
            Instances.Remove(this);
        }
    }

    #endregion

    #region PieceUQID
    /// <summary>
    /// Null before RegisterInteraction and empty after UnRegisterInteraction; SelectPiece rejects
    /// both.
    /// </summary>
    public string UqId { get; private set; }
    /// <summary>
    /// 駒ID登録
    /// </summary>
    public void RegisterInteraction(string uqid)
    {
        UqId = uqid;
    }
    /// <summary>
    /// 駒ID登録の取り消し
    /// </summary>
    public void UnRegisterInteraction()
    {
        UqId = string.Empty;
    }
    #endregion

    #region Event Hundler
    private void tapHandler(object sender, EventArgs e)
    {
        // Tap, long-press and pan handlers return at once while UniSWFUtils.CanInteraction is
        // true; touch end does not check it.
        if (UniSWFUtils.CanInteraction)
        {
            return;
        }

        if (ForBackStage && SelectPiece())
        {
            BackstagePresentation.RemoveCursor();
        }
    }

    private void longPressHandler(object sender, EventArgs e)
    {
        if (UniSWFUtils.CanInteraction)
        {
            return;
        }

        var behaviour = sender as MonoBehaviour;
        if (behaviour == null)
        {
            return;
        }

        // A secret piece neither shows detail nor gets selected by a long press.
        var piece = behaviour.GetComponent<GamePiece>();
        if (piece != null && piece.IsSecret)
            return;

        if (ForBackStage)
        {
            // On the player's turn a long press selects the backstage piece and shows its detail;
            // otherwise it clears the selection and shows detail only when PlayerUI knows the
            // UqId.
            if (isPlayerTrun)
            {
                if (SelectPiece())
                {
                    BackstagePresentation.RemoveCursor();
                }

                if (!String.IsNullOrEmpty(UqId))
                {
                    ShowCharaDetail();
                }
            }
            else
            {
                IBackStagePiece backStagePiece = PlayerUI.Instance.GetBackStagePieceByUqID(UqId);
                if (backStagePiece == null)
                {
                    return;
                }
                BackstagePresentation.PlayerBS.UnSelectGameFigure();
                ShowCharaDetail();
            }
        }
        else
        {
            // For board pieces outside how-to-battle mode, the backstage selection is cleared and
            // puttable cells are highlighted before the detail shows.
            if (!ApplicationSettings.IsGameModeHowToBattle)
            {
                BackstagePresentation.PlayerBS.UnSelectGameFigure();
                ComboablePresentation.HighlightPuttableCells();
            }
            ShowCharaDetail();
        }
    }

    private void panHandler(object sender, EventArgs e)
    {
        if (UniSWFUtils.CanInteraction)
        {
            return;
        }

        if (BackstagePresentation.PlayerBS == null)
        {
            return;
        }

        // The piece under the pointer is found by raycast, so a drag acts on whichever piece is
        // under the finger, which may not be this component.
        var piece = CheckHit(Input.mousePosition) as PieceInteraction;
        if (piece == null)
        {
            return;
        }

        if (isPlayerTrun && SelectPiece(piece.UqId))
        {
            BackstagePresentation.RemoveCursor();
        }

        // The detail follows the dragged-over piece only while it is a known backstage piece;
        // otherwise the panel closes.
        if (PlayerUI.Instance.GetBackStagePieceByUqID(piece.UqId) != null)
        {
            ShowCharaDetail(piece.UqId);
        }
        else
        {
            HideCharaDetail();
        }
    }

    private void tapCloseHandler(object sender, EventArgs e)
    {
        touchEndHandler(sender, e);
    }

    private void touchEndHandler(object sender, EventArgs e)
    {
        HideCharaDetail();
    }
    #endregion

    #region Gestures
    private LongPressGesture longPressGesture;
    private MetaGesture touchEndGesture;
    private PanGesture panGesture;
    private TapGesture tapGesture;

    private MonoBehaviour CheckHit(Vector3 target)
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(target);
        if (!Physics.Raycast(ray, out hit))
        {
            return null;
        }
        // The caller casts the result with as, so a hit on an object without a PieceInteraction
        // ends the pan with no effect.
        return hit.transform.gameObject.GetComponent("MonoBehaviour") as MonoBehaviour;
    }
    #endregion

    #region 動作メソッド
    /// <summary>
    /// 駒選択
    /// </summary>
    /// <returns>選択成功 : true / 選択失敗 : false</returns>
    private bool SelectPiece()
    {
        return SelectPiece(UqId);
    }

    /// <summary>
    /// 駒選択
    /// </summary>
    /// <returns>選択成功 : true / 選択失敗 : false</returns>
    private bool SelectPiece(string uqid)
    {
        if (!CanSelectPiece)
        {
            return false;
        }

        // Fails when uqid is null, empty or belongs to no registered component.
        if (String.IsNullOrEmpty(uqid) || !Instances.Any(p => p.UqId == uqid))
        {
            return false;
        }

        // A different id is handed to the component that owns it, so the owner's selectedCallback
        // fires, not this one's.
        if (uqid != this.UqId)
        {
            return Instances
                    .Find(i => i.UqId == uqid)
                    .SelectPiece();
        }

        // The owning component then requires the backstage piece to exist, be unlocked and be
        // accepted by SelectGameFigure before cells are recoloured and the callback fires.
        var piece = PlayerUI.Instance.GetBackStagePieceByUqID(uqid);
        if (piece == null)
        {
            return false;
        }

        if (piece.IsLock)
        {
            return false;
        }

        var card = BackstagePresentation.PlayerBS.SelectGameFigure(uqid);
        if (card == null)
        {
            return false;
        }

        ComboablePresentation.UpdateCellColor(card);
        if (selectedCallback != null)
        {
            selectedCallback(this, piece);
        }
        return true;
    }

    public void AddSelectedCallback(Action<PieceInteraction, IBackStagePiece> callback)
    {
        selectedCallback = callback;
    }

    public void RemoveSelectedCallback()
    {
        selectedCallback = null;
    }

    private void ShowCharaDetail()
    {
        ShowCharaDetail(UqId);
    }
    private void ShowCharaDetail(string uqid)
    {
        CharaDetailPresentation.Show(uqid);
        // Board pieces enable a full-screen touch layer so a touch anywhere closes the detail,
        // unless the stage already listens for mouse down.
        if (!ForBackStage && !UniSWFUtils.StageRef.hasEventListener(pumpkin.events.MouseEvent.MOUSE_DOWN))
        {
            BattleMain.FullscreenLayer.enabled = true;
            BattleMain.FullscreenLayer.TouchBegan += tapCloseHandler;
        }
    }
    private void HideCharaDetail()
    {
        // Turns the full-screen layer off and detaches tapCloseHandler on every call, including
        // when this component never attached it.
        BattleMain.FullscreenLayer.enabled = false;
        BattleMain.FullscreenLayer.TouchBegan -= tapCloseHandler;
        CharaDetailPresentation.Hide();
    }
    #endregion
}
