/*
 * Shows a warning banner: the "warning" clip sits over two rows of "stripe" clips at y = -260 and
 * y = 260, and the rows scroll in opposite directions every frame. The constructor builds the
 * rows, starts the scroll coroutine and hides everything. Create places the banner at the screen
 * projection of world point (0, 1.1, 0) on the overlay layer. Show plays the lettering, the
 * fade-in, the sound and the stripe collapse in parallel, then removes the display. The scroll
 * loop runs only while the display has a parent.
 */
using System.Collections;
using System.Collections.Generic;

using pumpkin.display;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

using UnityEngine;

using UniLinq;

public class TurnWarningDisplay : TurnStartDisplay {
    readonly DisplayObjectContainer boarder;

    List<DisplayObject> stripes_top, stripes_bottom;

    /// <summary>
    /// Half the screen width in unscaled units plus 50, so the stripes overrun both edges.
    /// Screen.width / 2 is integer division. With a width of 1080 and fluidScale 1.5: 540 / 1.5 =
    /// 360, plus 50 gives 410.
    /// </summary>
    readonly int edge;
    IEnumerator animation;

    public TurnWarningDisplay() :
        base(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PROGRESS, "warning"),
             PlayerType.UNKNOWN, Region.UNKNOWN) {
        edge = Mathf.RoundToInt(Screen.width / 2 * (1f / UniSWFUtils.fluidScale)) + 50;

        boarder = new DisplayObjectContainer();
        // Added before _asset, so the warning art comes after the stripes in child order.
        addChild(boarder);

        addChild(_asset);

        stripes_top = DrawBoarder(-260);
        stripes_bottom = DrawBoarder(260);

        animation = BoarderAnimation();
        StartBoarderAnimation();

        // Hide
        visible = false;
    }

    public static TurnWarningDisplay Create() {
        var warning = new TurnWarningDisplay();

        var loc = UnityUtils.WorldToScreen(new Vector3(0, 1.1f, 0));
        warning.x = loc.x;
        warning.y = loc.y;

        UniSWFUtils.AddToDisplayList(warning, true, Layer.OVERLAY);

        return warning;
    }

    public override IEnumerator Show(bool isPlayersTurn) {
        return Routine2.Serial(
            Routine2.Parallel(
                TypoAnimation(_asset.getAllChildren<DisplayObject>().ToList()),
                Tween.Create(0, 1, 0.5f, 0, Easing.easeInOutExpo).
                    OnStart(() => {
                        // Made visible here because the constructor hid the display; alpha starts
                        // at 0 for the fade.
                        visible = true;
                        alpha = 0;
                    }).
                    OnUpdate((v) => alpha = v).ToRoutine(),
                WarningSound(),
                Tween.Create(0, 1, 0.4f, 3.4f, Easing.easeInOutExpo).
                    OnUpdate(v => stripes_top.Concat(stripes_bottom).ToList().ForEach(disp => disp.scaleY = 1 - v)).ToRoutine()
            ),
            Routine2.Func(() => {
                UniSWFUtils.RemoveFromDisplayList(this);
            })
        );
    }

    /// <summary>
    /// Staggers each child of the asset. Child i, counting from 1, starts once the tween value
    /// passes i * dly, and the tween runs to 1 + count * dly, so the last child reaches t = 1
    /// exactly at the end. With 3 children and dly 0.1, time is 1.3 and child 3 reaches t = 1.3 -
    /// 0.3 = 1.
    /// </summary>
    protected IEnumerator TypoAnimation(List<DisplayObject> children) {
        // Typo parameter
        var end = children.ToDictionary(child => child, child => child.x);

        var begin = children.ToDictionary(child => child,
            child => child.x + Screen.width * 0.25f);

        var end2 = children.ToDictionary(child => child,
            child => child.x - Screen.width * 0.3f);

        // Typo interval
        float time = 1f + (children.Count * dly);

        // Runs only after all three dictionaries are built, so end keeps each child's laid-out x;
        // each child then starts a quarter screen width to the right, hidden and at scale 0.
        children.ForEach(typo => {
            typo.x = begin[typo];
            typo.scaleY = typo.scaleX = 1;
            typo.scaleY = typo.scaleX = 0;
            typo.visible = false;
        });

        return Routine2.Serial(
            Tween.Create(0, time, 0.6f, 0, Easing.linear).OnStart(() => {
                children.ForEach(typo => {
                    typo.visible = true;
                });
            }).
            OnUpdate((v) => {
                int i = 0;
                children.ForEach(typo => {
                    float t = v - (++i * dly);
                    if (t <= 0) return;

                    t = (t > 1) ? 1 : t;
                    float scale = EaseType.easeOutExpo(0, 1, t);
                    typo.x = Mathf.Lerp(begin[typo], end[typo], scale);
                    typo.scaleY = typo.scaleX = scale;
                    typo.alpha = typo.scaleX;
                });
            }).ToRoutine(),

            ExtraAnimation(children),

            Routine2.Wait(0.1f),

            Tween.Create(0, time, 0.4f, 0).OnUpdate(v => {
                int i = 0;
                children.ForEach(typo => {
                    float t = v - (++i * dly);
                    if (t <= 0) return;

                    t = (t > 1) ? 1 : t;
                    float scale = EaseType.easeInQuad(0, 1, t);
                    // Exit phase: each child slides 0.3 screen width left of end while shrinking
                    // and fading through easeInQuad.
                    typo.x = Mathf.Lerp(end[typo], end2[typo], scale);
                    typo.scaleY = typo.scaleX = Mathf.Lerp(1, 0, scale);
                    typo.alpha = typo.scaleX;
                });
            }).ToRoutine(),

            EndAnimation()
        );
    }

    /// <summary>
    /// Plays the same event three times in series; the later two are each wrapped in Routine2.Then
    /// with 1.1.
    /// </summary>
    IEnumerator WarningSound() {
        return Routine2.Serial(
            Routine2.Func(() => { AudioManager.PlayAudioEvent("sfx_me003", false); }),
            Routine2.Then(1.1f,
                Routine2.Func(() => { AudioManager.PlayAudioEvent("sfx_me003", false); })),
            Routine2.Then(1.1f,
                Routine2.Func(() => { AudioManager.PlayAudioEvent("sfx_me003", false); }))
        );
    }

    protected override IEnumerator ExtraAnimation(List<DisplayObject> children) {
        return Routine2.Serial(
            Blink(children),
            Routine2.Wait(0.2f),
            Blink(children)
        );
    }

    /// <summary>
    /// Uses the same stagger as TypoAnimation with a fixed step of 0.15: the children fade out with
    /// easeInExpo, then back in with easeOutExpo. With 4 children the tweens run to 1.6.
    /// </summary>
    IEnumerator Blink(List<DisplayObject> children) {
        float time = 1f + (children.Count * 0.15f);
        return Routine2.Serial(
            Tween.Create(0, time, 0.5f, 0, Easing.linear).OnUpdate((v) => {
                int i = 0;
                children.ForEach(typo => {
                    float t = v - (++i * 0.15f);
                    if (t <= 0) return;

                    t = (t > 1) ? 1 : t;
                    float scale = EaseType.easeInExpo(0, 1, t);
                    typo.alpha = 1 - scale;
                });
            }).ToRoutine(),

            Tween.Create(0, time, 0.4f, 0, Easing.linear).OnUpdate((v) => {
                int i = 0;
                children.ForEach(typo => {
                    float t = v - (++i * 0.15f);
                    if (t <= 0) return;

                    t = (t > 1) ? 1 : t;
                    float scale = EaseType.easeOutExpo(0, 1, t);
                    typo.alpha = scale;
                });
            }).ToRoutine()
        );
    }

    void StartBoarderAnimation() {
        UnityUtils.StartCoroutine(animation);
    }

    void StopBoarderAnimation() {
        UnityUtils.StopCoroutine(animation);
    }


    /// <summary>
    /// The first yield moves the parent check past the frame in which Create attaches the display.
    /// Unity's StartCoroutine runs up to the first yield at once, while parent is still null, and
    /// without this yield the loop would end there.
    /// </summary>
    IEnumerator BoarderAnimation() {
        yield return null;
        int offset_btm = 0, offset_top = 0;
        while (parent != null) {
            LayoutStripes(stripes_top, -offset_top - edge - 57);
            LayoutStripes(stripes_bottom, -offset_btm - edge - 57);
            // The top row drifts right and the bottom row left, 3 units a frame. C# % keeps the
            // sign, so -54 - 3 = -57 wraps to 0, matching the 57-unit spacing used in
            // LayoutStripes.
            offset_top -= 3;
            offset_btm += 3;
            offset_top %= 57;
            offset_btm %= 57;
            yield return null;
        }
    }

    void LayoutStripes(List<DisplayObject> stripes, int offsetX) {
        // Pre-increments, so the first stripe sits at offsetX + 57. With edge 410 and zero offset,
        // -467 becomes -410, then -353.
        stripes.ForEach(d => d.x = (offsetX += 57));
    }

    List<DisplayObject> DrawBoarder(int posY) {
        var disps = new List<DisplayObject>();
        float posX = (-edge - 57);
        // The stripe count depends on the clip's width. With edge 410 and a width of 57, x runs
        // -467, -410 ... 388, giving 16 stripes.
        while (posX < edge) {
            var stripe = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PROGRESS, "stripe");
            boarder.addChild(stripe);
            stripe.x = posX;
            stripe.y = posY;
            disps.Add(stripe);
            posX += stripe.width;
        }
        return disps;
    }
}
