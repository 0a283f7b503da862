/*
 * Plays the turn-start banner, in which a label and several typo clips fade and slide in, hold for
 * a second, then fade and slide out. Create keeps one instance per PlayerType in a static cache
 * and adds it to the overlay layer again on each call. Show plays the whole cycle, while ShowIn
 * and ShowOut split it so the banner can stay up in between. Show and ShowOut remove the banner
 * from the display list and increment the static Counter, which Initialize can set to any value.
 */
using pumpkin.display;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using UnityEngine;

/// <summary>
/// ターン開始時に表示するバナー
/// プレイヤーターンであるかの判定は、ここではやらない
/// なぜならTornPageTransitionでエリア移動時に走るがプレイヤーターンではないから。
/// </summary>
public class TurnStartDisplay : DisplayObjectContainer
{
    public static int Counter { get; private set; }
    public static void Initialize(int forceResetCounter)
    {
        Counter = forceResetCounter;
    }

    private static Dictionary<PlayerType, TurnStartDisplay> cache;
    public static TurnStartDisplay Create(PlayerType type, Region region)
    {
        TurnStartDisplay target = null;

        cache = cache ?? new Dictionary< PlayerType, TurnStartDisplay >();
        // A cached banner is reused as it is, so its label and piece frames stay those from the
        // first Create for that type; region only matters on creation.
        if (cache.ContainsKey(type))
        {
            target = cache[ type ];
        }
        else
        {
            var linkage = ( type == PlayerType.PLAYER ) ? "yourTurn" : "enemyTurn";
            target = new TurnStartDisplay( LinkageSWF.CreateMovieClip( LinkageSWF.BATTLE_UI_COMMON, linkage ), type, region );
            // The banner sits at the screen point of world position (0, 1.1, 0), computed once for
            // each cached instance.
            var pos = UnityUtils.WorldToScreen( new Vector3( 0, 1.1f, 0 ), null );
            target.x = pos.x;
            target.y = pos.y;
            cache[ type ] = target;
        }

        target.AddToDisplayList( true, Layer.OVERLAY );
        return target;
    }

    public static void Destroy()
    {
        if ( cache == null )
        {
            return;
        }

        // Each cached banner is removed from the display list and the cache is dropped, so the
        // next Create builds new instances.
        cache.Values.ToList().ForEach( UniSWFUtils.RemoveFromDisplayList );
        cache = null;
    }

    protected readonly float dly = 0.07f;

    protected MovieClip _asset;
    protected MovieClip _label;

    public TurnStartDisplay( MovieClip asset, PlayerType type = PlayerType.UNKNOWN, Region region = Region.UNKNOWN )
    {
        _asset = asset;
        addChild( asset );

		_label = asset.getChildByName<MovieClip>("turnText");
        if (_label != null)
        {
            // The label frame is the numeric PlayerType value and the piece frame is the numeric
            // Region value.
            _label.gotoAndStop((int)type);
            _label.getChildByName<MovieClip>("piece").gotoAndStop((int)region );
            labelY = (int)_label.y;
        }

        // Everything under the asset starts hidden, and the animations make the label and typo
        // clips visible when they start.
        asset.getAllChildren<DisplayObject>()
            .ToList()
            .ForEach(d => { d.visible = false; });

        children = asset.GetAllChildrenByName<DisplayObject>("typo").ToList();
        // The starting y of each typo clip is stored so every animation positions clips relative
        // to it and repeated shows do not drift.
        begin = children.ToDictionary(child => child as DisplayObject, child => child.y);
        children.ForEach(typo => typo.visible = false);
    }

    private readonly List<DisplayObject> children;
    private readonly Dictionary<DisplayObject, float> begin;

    public virtual IEnumerator Show(bool isPlayersTurn)
    {
        return Routine2.Serial(
            Routine2.Parallel(
                LabelAnimation(),
                TypoAnimation(),
                Routine2.Func(() =>
                {
                    if (isPlayersTurn) AudioManager.PlayAudioEvent("sfx_btl049");
                })
            ),
            Routine2.Func(() =>
            {
                UniSWFUtils.RemoveFromDisplayList(this);
                ++Counter;
            })
        );
    }

    public virtual IEnumerator ShowOut(bool isPlayersTurn)
    {
        return Routine2.Serial(
            Routine2.Parallel(LabelAnimationOut(), TypoAnimationOut()),
            Routine2.Func(() =>
            {
                UniSWFUtils.RemoveFromDisplayList(this);
                ++Counter;
            })
        );
    }

    public virtual IEnumerator ShowIn(bool isPlayersTurn)
    {
        return Routine2.Parallel(
            LabelAnimationIn(),
            TypoAnimationIn(),
            Routine2.Func(() =>
            {
                if (isPlayersTurn) AudioManager.PlayAudioEvent("sfx_btl049");
            })
        );
    }

    protected IEnumerator TypoAnimationIn()
    {
        return
            Tween.Create(0, 1, 0.3f, 0, Easing.linear)
                .OnStart(
                    () =>
                    {
                        children.ForEach( typo=>{
                            typo.alpha      = 0;
                            typo.visible    = true;
                            typo.y          = begin[ typo ];
                        });
                    })
                .OnUpdate(v =>
                {
                    // Each clip starts dly (0.07) later than the one before it. At v = 0.1 the
                    // first clip has t = 0.1, the second 0.03 and the third −0.04, which ends the
                    // loop and leaves that clip and the ones after it unchanged for this frame.
                    for (int i = 0; i < children.Count; i++)
                    {
                        var child = children[ i ];
                        var t = v - i*dly;
                        if ( t <=  0 ){ return; }

                        // Capping t at 1 stops an early clip from moving while later clips are
                        // still easing in.
                        t = t > 1f ? 1f : t;
                        var f = EaseType.easeOutExpo( 1f, 0f, t );
                        child.y     = f * 20 + begin[ child ];
                        child.alpha = 1 - f;
                    }
                })
                .ToRoutine();
    }

    protected IEnumerator TypoAnimationOut()
    {
        return Tween.Create(0, 1, 0.2f, 0f, Easing.easeOutExpo)
            .OnUpdate(v =>
            {
                for (int i = 0; i < children.Count; i++)
                {
                    var child = children[i];
                    // All clips shift y by up to −30 from their start and fade together, then are
                    // hidden once the tween completes.
                    child.y = v * -30 + begin[child];
                    child.alpha = 1 - v;
                }
            })
            .OnComplete(() => { children.ForEach(typo => typo.visible = false); })
            .ToRoutine();
    }

    protected IEnumerator TypoAnimation()
    {
        return Routine2.Serial(TypoAnimationIn(), Routine2.Wait(1.0f), TypoAnimationOut());
    }

    private int labelY;

    private IEnumerator LabelAnimationIn()
    {
        if (_label == null)
        {
            return Routine2.Empty();
        }


        return Tween.Create(0, 1, 0.3f, 0f, Easing.easeOutExpo)
            .OnStart(() =>
            {
                _label.visible = true;
                // OnStart sets the label's opening state; each update then places it (1 − t) × 10
                // from labelY at alpha t, ending at labelY fully opaque.
                _label.alpha = 0;
                _label.y = labelY + 20;
            })
            .OnUpdate(t =>
            {
                _label.alpha = t;
                _label.y = labelY + (1 - t) * 10;
            })
            .ToRoutine();
    }

    private IEnumerator LabelAnimationOut()
    {
        if (_label == null)
        {
            return Routine2.Empty();
        }

        // The tween runs from 1 to 0, so alpha falls with t while (1 − t) × −30 shifts the label
        // up to −30 from labelY.
        return Tween.Create(1, 0, 0.2f, 0f, Easing.easeOutExpo)
            .OnUpdate(t =>
            {
                _label.alpha = t;
                _label.y = labelY + (1 - t) * -30;
            })
            .ToRoutine();
    }

    private IEnumerator LabelAnimation()
    {
        if (_label == null)
        {
            return Routine2.Empty();
        }

        return Routine2.Serial(LabelAnimationIn(), Routine2.Wait(1.0f), LabelAnimationOut());
    }

}
