/*
 * Builds and drives one battle piece shown outside the board, wrapping a SWF "piece" clip that
 * holds a character thumbnail, region and tribe frames, leader/helper icons and status overlays.
 * Create loads the clip, SetPosition fixes a home point, and every later motion (Translate,
 * Select, UnSelect, Win, Lose) is measured from that point. Status effects (seal, lock, confusion,
 * curse, aura) toggle overlay objects and share the thumbnail's colour tint. Most actions return
 * IEnumerator routines that do their work only when the caller runs them, so state flags set
 * before the return take effect at once while visuals follow later.
 */
namespace BraleZo.ReversiD.Battles.Views
{
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Battles.Presentations;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Presentations;
    using BraleZo.ReversiD.Utils;
    using BraleZo.ReversiD.Views;
    using pumpkin.display;
    using System;
    using System.Collections;
    using UnityEngine;
    using BraleZo.ReversiD.AssetBundles;

    /// <summary>
    /// 表示する駒のモデル（ビュー含む）.
    /// </summary>
    public class BackStagePiece : DisplayObjectContainer, ICanPrevent, ICanConfuse, ICanCursed, IBackStagePiece
    {
        /// <summary>
        /// 駒を選択している時のy座標オフセット.
        /// </summary>
        private const float SELECTED_PIECE_POSITION_Y = 60.0f;

        /// <summary>
        /// Identifier passed to the curse effect in Curse; it is separate from CardUqId and is
        /// never assigned in this class.
        /// </summary>
        internal string UqID;
        private MovieClip color;
        private MovieClip tribeColor;
        private MovieClip Icon_Leader;
        private MovieClip Icon_Helper;
        private MovieClip CharaThumb;
        private AuraDisplay aura;
        private ConfusionDisplay confusion;
        private DisplayObject Icon_lock;
        private DisplayObject Icon_avoid_effect;
        private DisplayObject Icon_avoid;

        /// <summary>
        /// Seal flag shared by Prevent, EternalPrevent and UnPrevent, so one seal blocks a second
        /// one; while it is true, ShowAura refuses to show the aura.
        /// </summary>
        private bool IsPrevented;
        /// <summary>
        /// Home position stored by SetPosition; Translate, Select, UnSelect, WinSub and Bibrate all
        /// compute x or y relative to it instead of the current position.
        /// </summary>
        private float initX;
        private float initY;
        /// <summary>
        /// Set as soon as Select or UnSelect is called, not when their tweens end, so Translate
        /// applies the lift offset right away.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// Holds the running Select tween so that a new Select can stop the previous one before
        /// starting, keeping two tweens from writing scale and y at once.
        /// </summary>
        private Routine2 leaderIconTweenTask;
        private SkillNameDisplay auraNameDisplay;

        /// <summary>
        /// Backing flag for IsLock; Lock and UnLock return early when it already has the requested
        /// value.
        /// </summary>
        private bool isLock;

        /// <summary>
        /// Initializes a new instance of the BackStagePiece class.
        /// </summary>
        /// <param name="asset">SWFファイル内の駒データ.</param>
        private BackStagePiece(MovieClip asset, string cardUqId, string cardID, Region region, Tribe tribe, string skillPrimaryUqId)
        {
            // The asset is added first because the child lookups below search inside it.
            this.addChild(asset);

            this.CardUqId = cardUqId;
            this.SkillUqId_Primary = skillPrimaryUqId;
            this.tribeColor = asset.getChildByName<MovieClip>("tribe");
            // The tribe is shown by jumping the "tribe" clip to the frame whose number equals the
            // enum value; the Tribe getter reads the same frame back.
            this.tribeColor.gotoAndStop((int)tribe);
            this.color = asset.getChildByName<MovieClip>("base");
            this.Region = region;

            this.CharaID = cardID;
            this.CharaThumb = new MovieClip();
            this.CharaThumb.x = -151;
            this.CharaThumb.y = -145;
            // Scales are chosen so a 128 px material fills a 150 by 135 area: 128 × 150/128 = 150
            // wide, 128 × 135/128 = 135 high, drawn from the (-151, -145) corner.
            this.CharaThumb.scaleX = 150f / 128f;
            this.CharaThumb.scaleY = 135f / 128f;
            this.CharaThumb.name = "chara";
            // The thumbnail stays empty until BuildTumbnail draws a material into it.
            asset.addChild(this.CharaThumb);

            this.Icon_Leader = asset.getChildByName<MovieClip>("icon_leader");
            this.Icon_Leader.gotoAndStop(1);
            // Leader and helper state are not kept in fields; they are the visibility of the icon
            // clips, so this just hides the icon.
            this.IsLeader = false;
            // The icon is added to this container itself, not only to the asset, so it is drawn as
            // a direct child of the piece.
            this.addChild(this.Icon_Leader);

            this.Icon_Helper = asset.getChildByName<MovieClip>("icon_helper");
            this.Icon_Helper.gotoAndStop(1);
            this.IsHelper = false;
            this.addChild(this.Icon_Helper);

            this.aura = new AuraDisplay(asset, false);
            this.confusion = new ConfusionDisplay(asset, false, new Vector2(50, -50));

            this.Icon_lock = asset.getChildByName<DisplayObject>("lock");
            this.Icon_avoid_effect = asset.getChildByName<DisplayObject>("avoid_effect");
            this.Icon_avoid = asset.getChildByName<DisplayObject>("avoid");
            this.addChild(this.Icon_lock);
            this.addChild(this.Icon_avoid_effect);
            this.addChild(this.Icon_avoid);
            // Chained assignment hides the lock, avoid and avoid-effect overlays together; only
            // the seal and lock methods make them visible again.
            this.Icon_avoid_effect.visible = this.Icon_avoid.visible = this.Icon_lock.visible = false;

            this.IsPrevented = false;
            // The piece starts hidden and appears only when the routine returned by Show runs.
            this.visible = false;
        }

        /// <summary>
        /// 駒を作る.
        /// </summary>
        /// <returns>BackStagePieceデータ.</returns>
        /// <param name="cardUqId">Card uq identifier.</param>
        /// <param name="cardID">Card identifier.</param>
        /// <param name="region">Region.</param>
        /// <param name="tribe">Tribe.</param>
        /// <param name="skillPrimaryUqId">Skill primary uq identifier.</param>
        public static BackStagePiece Create(string cardUqId, string cardID, Region region, Tribe tribe, string skillPrimaryUqId)
        {
            // Loads the "piece" clip from the battle player UI linkage and passes it to the
            // private constructor, which wires up all child objects.
            var piece = new BackStagePiece(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PLAYER_UI, "piece"), cardUqId, cardID, region, tribe, skillPrimaryUqId);
            return piece;
        }

        #region Prop

        /// <summary>
        /// CharaID.
        /// </summary>
        /// <value>The chara I.</value>
        public string CharaID { get; private set; }

        /// <summary>
        /// CardのユニークID.
        /// </summary>
        /// <value>The card uq identifier.</value>
        public string CardUqId { get; private set; }

        /// <summary>
        /// スキル名のユニークID.
        /// </summary>
        /// <value>The skill uq identifier_ primary.</value>
        public string SkillUqId_Primary { get; private set; }

        /// <summary>
        /// 呪いの表示物.
        /// </summary>
        /// <value>The curse display.</value>
        public CurseDisplay CurseDisplay { get; private set; }
        #endregion

        /// <summary>
        /// 駒を移動させる.
        /// </summary>
        /// <param name="posx">x座標.</param>
        /// <param name="posy">y座標.</param>
        public void SetPosition(int posx, int posy)
        {
            // Sets the current and the home position together, so later Translate calls start from
            // this point.
            this.x = this.initX = posx;
            this.y = this.initY = posy;
        }

        /// <summary>
        /// サムネイル生成.
        /// </summary>
        /// <returns>The tumbnail.</returns>
        public IEnumerator BuildTumbnail()
        {
            // キャラクター画像(サムネイルを作る）
            var operation = AssetBundleUtils.LoadCharaMaterial(this.CharaID, "Piece");
            // Waits until the character material finishes loading before drawing it.
            yield return operation;

            // On a load error the thumbnail is left blank and no error is raised.
            if (operation.error == null)
            {
                var mat = operation.GetMaterial();
                UniSWFUtils.DrawMaterial(mat, this.CharaThumb);
            }
        }

        /// <summary>
        /// オーラを表示する.
        /// </summary>
        public void ShowAura()
        {
            // Does nothing when the aura is already shown or the piece is sealed; UnPrevent clears
            // the seal flag before calling this, which lets the aura come back.
            if (aura.IsShow || IsPrevented)
            {
                return;
            }

            aura.Show();
        }

        /// <summary>
        /// Hides the aura.
        /// </summary>
        public void HideAura()
        {
            aura.Hide();
        }

        #region Prop
        /// <summary>
        /// Gets or sets a value indicating whether this instance is leader.
        /// </summary>
        /// <value><c>true</c> if this instance is leader; otherwise, <c>false</c>.</value>
        public bool IsLeader
        {
            get
            {
                // Returns whether the leader icon is visible, so setting the property and showing
                // the icon are the same thing.
                return this.Icon_Leader.visible;
            }

            set
            {
                this.Icon_Leader.visible = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is helper.
        /// </summary>
        /// <value><c>true</c> if this instance is helper; otherwise, <c>false</c>.</value>
        public bool IsHelper
        {
            get
            {
                return this.Icon_Helper.visible;
            }

            set
            {
                this.Icon_Helper.visible = value;
            }
        }

        /// <summary>
        /// Gets or sets the region.
        /// </summary>
        /// <value>The region.</value>
        public Region Region
        {
            get
            {
                // Reads the region from the "base" clip's current frame, the inverse of the
                // setter's gotoAndStop with the enum value.
                return (Region)this.color.currentFrame;
            }

            set
            {
                this.color.gotoAndStop((int)value);
            }
        }

        /// <summary>
        /// Gets or sets the tribe.
        /// </summary>
        /// <value>The tribe.</value>
        public Tribe Tribe
        {
            get
            {
                return (Tribe)this.tribeColor.currentFrame;
            }

            set
            {
                this.tribeColor.gotoAndStop((int)value);
            }
        }
        #endregion

        /// <summary>
        /// オフセットで初期位置を起点に移動.
        /// </summary>
        /// <param name="dx">Dx.</param>
        /// <param name="dy">Dy.</param>
        public void Translate(float dx, float dy)
        {
            this.x = this.initX + dx;
            // A selected piece keeps its 60 px lift; for example initY 100, dy 10 and selected
            // gives y = 100 + 10 - 60 = 50.
            this.y = this.initY + dy + (this.isSelected ? -BackStagePiece.SELECTED_PIECE_POSITION_Y : 0);
        }

        /// <summary>
        /// 見えるようにする.
        /// </summary>
        /// <param name="delay">Delay.</param>
        /// <param name="reqPopupAnim">必要ならポップアップ演出も行う.</param>
        /// <param name="withSE">SEを再生する.</param>
        public IEnumerator Show(float delay, bool reqPopupAnim, bool withSE)
        {
            // Without the popup animation the routine only sets the piece visible, ignoring delay
            // and withSE.
            if (!reqPopupAnim)
            {
                return Routine2.Func(() =>
                {
                    this.visible = true;
                });
            }

            var parameter = BackStagePieceAnimationParams.Instance;

            // The landing point is the current position, so SetPosition must be called before
            // Show; begin and mid are offsets from it taken from the shared animation parameters.
            var end = new Vector2(this.x, this.y);
            var begin = end + parameter.Loc_begin_offset;
            var mid = begin + parameter.Loc_top_offset;

            // The piece is moved to the start point at once, while still hidden, so it does not
            // show a frame at its landing spot.
            this.x = begin.x;
            this.y = begin.y;

            this.visible = false;
            // Declared outside the lambdas so the first step can create the particle and the later
            // tweens can move and finally destroy it.
            GameObject popupParticle = null;
            return Routine2.Then(
                delay,
                Routine2.Parallel(
                    Routine2.Func(() =>
                    {
                        this.visible = true;
                        this.scaleY = 0f;
                        this.scaleX = 0f;
                        // The particle lives in overlay screen space, so the piece's local
                        // position is changed to global coordinates through its parent.
                        popupParticle = OverlayParticlesCamera.AddGameObject(BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.PiecePopup), this.parent.localToGlobal(new Vector2(this.x, this.y)));
                    }),
                    BasicAnimation.ZoomUp(this, 0, 1, parameter.Zoom, parameter.Zoom_time_up, parameter.Zoom_time_down),
                    Routine2.Serial(
                        Routine2.Func(() =>
                        {
                            if (withSE)
                            {
                                // Starting sound, played before the wait that comes ahead of the
                                // rise.
                                AudioManager.PlayAudioEvent("sfx_btl016");
                            }
                        }),
                        Routine2.Wait(parameter.Falldown_wait),
                        Tween.Create(0f, 1f, parameter.Time_up, 0f, Easing.easeOutExpo)
                        .OnUpdate(v =>
                        {
                            // Rise phase with an ease-out curve, moving from begin to the peak
                            // point mid.
                            var pos = Vector2.Lerp(begin, mid, v);
                            this.x = pos.x;
                            this.y = pos.y;
                            if (popupParticle != null)
                            {
                                OverlayParticlesCamera.SetGoLocation(popupParticle, this.parent.localToGlobal(new Vector2(this.x, this.y)));
                            }
                        })
                        .ToRoutine(),
                        Tween.Create(0f, 1f, parameter.Time_down, 0f, Easing.easeInExpo)
                        .OnUpdate(v =>
                        {
                            // Fall phase with an ease-in curve from the peak down to the landing
                            // point end.
                            var pos = Vector2.Lerp(mid, end, v);
                            this.x = pos.x;
                            this.y = pos.y;
                            if (popupParticle != null)
                            {
                                OverlayParticlesCamera.SetGoLocation(popupParticle, this.parent.localToGlobal(new Vector2(this.x, this.y)));
                            }
                        })
                        .OnComplete(() =>
                        {
                            if (withSE)
                            {
                                // Landing sound, played when the fall tween completes.
                                AudioManager.PlayAudioEvent("sfx_btl001");
                            }
                        })
                        .ToRoutine(),
                        Tween.Create(0f, 1f, .2f, 0f, Easing.easeOutQuad)
                            .OnUpdate(v =>
                            {
                                // First bounce: over 0.2 s the piece lifts up to 15 px and grows
                                // up to 1.1 times; the next tween plays it back down in 0.15 s by
                                // using 1 - v.
                                this.y = end.y - v * 15;
                                var scale = 1f + v * 0.1f;
                                this.scaleY = scale;
                                this.scaleX = scale;
                            })
                            .ToRoutine(),
                        Tween.Create(0f, 1f, .15f, 0f, Easing.easeInQuad)
                            .OnUpdate(v =>
                            {
                                v = 1 - v;
                                this.y = end.y - v * 15;
                                var scale = 1f + v * 0.1f;
                                this.scaleY = scale;
                                this.scaleX = scale;
                            })
                            .ToRoutine(),
                        Tween.Create(0f, 1f, .1f, 0f, Easing.easeOutQuad)
                            .OnUpdate(v =>
                            {
                                // Second, smaller bounce of 5 px and 1.03 times scale, rising in
                                // 0.1 s and settling in 0.05 s.
                                this.y = end.y - v * 5;
                                var scale = 1f + v * 0.03f;
                                this.scaleY = scale;
                                this.scaleX = scale;
                            })
                            .ToRoutine(),
                        Tween.Create(0f, 1f, .05f, 0f, Easing.easeInQuad)
                            .OnUpdate(v =>
                            {
                                v = 1 - v;
                                this.y = end.y - v * 5;
                                var scale = 1f + v * 0.03f;
                                this.scaleY = scale;
                                this.scaleX = scale;
                            })
                            .OnComplete(() =>
                            {
                                // The popup particle is destroyed only after the last bounce, at
                                // the end of the whole serial chain.
                                UnityEngine.GameObject.Destroy(popupParticle);
                            })
                            .ToRoutine()
                    )
                )
            );
        }

        /// <summary>
        /// 選択状態にする.
        /// </summary>
        public IEnumerator Select()
        {
            // Shows the charge value for this card and stops the curse display from following the
            // piece while it is lifted.
            ChargePresentation.ShowValue(this.CardUqId);
            if (CurseDisplay != null)
            {
                CurseDisplay.UnableLocationSync();
            }

            if (this.leaderIconTweenTask != null)
            {
                this.leaderIconTweenTask.Stop();
            }

            // The leader icon takes priority; a helper icon animates only when the piece is not a
            // leader, and a plain piece animates no icon.
            var mc = this.IsLeader ? Icon_Leader : (this.IsHelper ? Icon_Helper : null);
            this.isSelected = true;
            this.leaderIconTweenTask =
                Tween.Create(0, 1, .4f, 0f, Easing.easeOutExpo)
                .OnStart(() =>
                {
                    // The icon is reset to frame 1 at start and end, and on each update moves one
                    // frame forward, so the tween drives its animation.
                    if (mc != null) mc.gotoAndStop(1);
                })
                .OnUpdate(v =>
                {
                    var scale = 1f + v * 0.1f;
                    this.scaleY = scale;
                    this.scaleX = scale;
                    // Over 0.4 s the piece grows to 1.1 times and lifts by
                    // SELECTED_PIECE_POSITION_Y above its home y.
                    this.y = this.initY - v * SELECTED_PIECE_POSITION_Y;
                    if (mc != null) mc.gotoAndStop(mc.currentFrame + 1);
                })
                .OnComplete(() =>
                {
                    if (mc != null) mc.gotoAndStop(1);
                })
                .ToRoutine();

            return this.leaderIconTweenTask;
        }

        /// <summary>
        /// 選択を解除する.
        /// </summary>
        public IEnumerator UnSelect()
        {
            // Clears confusion controls and the charge value before the lowering tween starts.
            ConfusePresentation.HideStopButton();
            ConfusePresentation.StopRoulette();
            ChargePresentation.HideValue(this.CardUqId);

            this.isSelected = false;
            // Runs the Select tween in reverse, 1 down to 0, returning scale to 1 and y to its
            // home value.
            return
                Tween.Create(1, 0, 0.4f, 0f, Easing.easeOutExpo)
                .OnUpdate(v =>
                {
                    var scale = 1f + v * 0.1f;
                    this.scaleY = scale;
                    this.scaleX = scale;
                    this.y = this.initY - v * SELECTED_PIECE_POSITION_Y;
                })
                .OnComplete(() =>
                {
                    if (this.CurseDisplay != null)
                    {
                        // The curse display follows the piece again only after it has fully
                        // settled.
                        this.CurseDisplay.EnableLocationSync();
                    }
                })
                .ToRoutine();
        }

        /// <summary>
        /// 封印状態を永続化する.
        /// </summary>
        /// <returns>The prevent.</returns>
        public IEnumerator EternalPrevent()
        {
            // Shares the IsPrevented guard with Prevent, so a piece already sealed by either
            // method gets an empty routine.
            if (this.IsPrevented)
            {
                return Routine2.Empty();
            }

            this.IsPrevented = true;

            return
                Routine2.Then(
                    2.0f,
                    Routine2.Func(() =>
                    {
                        // Shows the avoid-effect overlay at full alpha and hides the aura; unlike
                        // Prevent, the thumbnail is not dimmed.
                        this.Icon_avoid_effect.alpha = 1.0f;
                        this.Icon_avoid_effect.visible = true;
                        this.HideAura();
                    }),
                    Routine2.Wait(1.5f),
                    Tween.Create(1, 0, 0.4f, 0f, Easing.easeInOutExpo)
                    .OnUpdate(v =>
                    {
                        this.Icon_avoid_effect.alpha = v;
                    })
                    .OnComplete(() =>
                    {
                        this.Icon_avoid_effect.visible = false;
                    })
                    .ToRoutine()
                );
        }

        /// <summary>
        /// 封印状態にする.
        /// </summary>
        public IEnumerator Prevent()
        {
            if (this.IsPrevented)
            {
                return Routine2.Empty();
            }

            // The flag is set on call, so a second call returns an empty routine even if the first
            // animation has not run yet.
            this.IsPrevented = true;

            return
                Routine2.Then(
                    2.0f,
                    Routine2.Func(() =>
                    {
                        this.Icon_avoid.alpha = 0f;
                        this.Icon_avoid.visible = true;
                        this.HideAura();
                    }),
                    Routine2.Parallel(
                        Tween.Create(1, 0.5f, 0.4f, 0f, Easing.easeInOutExpo)
                            .OnUpdate(v =>
                            {
                                // The thumbnail is dimmed from white to 50 % grey while the avoid
                                // icon fades in at the same time; both end values are set again on
                                // complete.
                                this.CharaThumb.colorTransform = new Color(v, v, v);
                            })
                            .OnComplete(() =>
                            {
                                this.CharaThumb.colorTransform = new Color(0.5f, 0.5f, 0.5f);
                            })
                            .ToRoutine(),
                        Tween.Create(0, 1, 0.4f, 0f, Easing.easeInOutExpo)
                            .OnUpdate(v =>
                            {
                                this.Icon_avoid.alpha = v;
                            })
                            .OnComplete(() =>
                            {
                                this.Icon_avoid.alpha = 1f;
                            })
                            .ToRoutine()
                    )
                );
        }

        /// <summary>
        /// 封印状態を解除する.
        /// </summary>
        public IEnumerator UnPrevent()
        {
            if (!this.IsPrevented)
            {
                return Routine2.Empty();
            }

            // The flag is cleared before the routine runs so that its ShowAura step is not blocked
            // by the seal check.
            this.IsPrevented = false;

            return
                Routine2.Then(
                    2.0f,
                    Routine2.Func(() =>
                    {
                        this.Icon_avoid.alpha = 1f;
                        this.Icon_avoid.visible = true;
                        this.ShowAura();
                    }),
                    Routine2.Parallel(
                        Tween.Create(0.5f, 1, 0.4f, 0f, Easing.easeInOutExpo)
                            .OnUpdate(v =>
                            {
                                this.CharaThumb.colorTransform = new Color(v, v, v);
                            })
                            .OnComplete(() =>
                            {
                                // Restores the thumbnail to full brightness while the avoid icon
                                // fades out and is hidden.
                                this.CharaThumb.colorTransform = Color.white;
                            })
                            .ToRoutine(),
                        Tween.Create(1, 0, 0.4f, 0f, Easing.easeInOutExpo)
                            .OnUpdate(v =>
                            {
                                this.Icon_avoid.alpha = v;
                            })
                            .OnComplete(() =>
                            {
                                this.Icon_avoid.alpha = 0f;
                                this.Icon_avoid.visible = false;
                            })
                            .ToRoutine()
                    )
                );
        }

        /// <summary>
        /// 盤上にないことを表すかどうか.
        /// </summary>
        /// <value><c>true</c> if this instance is lock; otherwise, <c>false</c>.</value>
        public bool IsLock
        {
            get
            {
                return isLock;
            }
        }

        /// <summary>
        /// 盤上にないことを表すかどうかを決定.
        /// </summary>
        /// <param name="useIcon">Use icon.</param>
        public void Lock(bool useIcon = true)
        {
            if (isLock)
            {
                return;
            }

            // With useIcon false only the flag changes, and the piece looks unchanged.
            this.isLock = true;

            if (useIcon)
            {
                this.Icon_lock.visible = true;
                // Uses the same 50 % grey thumbnail tint as Prevent.
                this.CharaThumb.colorTransform = new Color(0.5f, 0.5f, 0.5f);
            }
        }

        /// <summary>
        /// ロックを解除する.
        /// </summary>
        public void UnLock()
        {
            if (!isLock)
            {
                return;
            }

            isLock = false;
            this.Icon_lock.visible = false;
            // Sets the thumbnail tint back to white, which also replaces any grey tint left by
            // Prevent.
            this.CharaThumb.colorTransform = Color.white;
        }

        /// <summary>
        /// 混乱状態にする.
        /// </summary>
        public IEnumerator Confuse()
        {
            return confusion.Show();
        }

        /// <summary>
        /// 混乱状態を解除する.
        /// </summary>
        public void ClearConfusion()
        {
            confusion.Hide();
        }

        /// <summary>
        /// 呪い状態にする.
        /// </summary>
        /// <param name="curseDamage">Curse damage.</param>
        /// <param name="curseAmount">Curse amount.</param>
        public IEnumerator Curse(int curseDamage, int curseAmount)
        {
            // A damage value of -1 means removing the curse: the display returns to the pool when
            // the routine runs, not at the call.
            if (curseDamage == -1)
            {
                return Routine2.Func(() =>
                {
                    if (this.CurseDisplay != null)
                    {
                        BattleObjectPool.CursePool.Return(this.CurseDisplay);
                    }

                    this.CurseDisplay = null;
                });
            }
            if (this.CurseDisplay == null)
            {
                // The curse display is taken from the pool only once and reused by later Curse
                // calls until it is removed.
                this.CurseDisplay = BattleObjectPool.CursePool.New();
            }
            return this.CurseDisplay.DoEffect(this, curseDamage, this.UqID, curseAmount);
        }

        /// <summary>
        /// 勝ち.
        /// </summary>
        public IEnumerator Win()
        {
            // The star particle is placed at the piece's global position; if it cannot be created
            // an error is logged and an empty routine is returned.
            GameObject particle = ParticleManager.Instance.CreateBasicParticle_On_OVLPCam(BattleBasicParticle.STAR2, this.parent.localToGlobal(new Vector2(this.x, this.y)), 0f);
            if (particle == null)
            {
                UnityEngine.Debug.LogError("particle is null");
                return Routine2.Empty();
            }
            // Four hops run one after another, each with its own random height and tilt, and the
            // particle is destroyed after the last one.
            return Routine2.Serial(
                WinSub(particle),
                WinSub(particle),
                WinSub(particle),
                WinSub(particle),
                Routine2.Func(() =>
                {
                    UnityEngine.GameObject.Destroy(particle.gameObject);
                    UnityEngine.GameObject.Destroy(particle);
                })
            );
        }

        public IEnumerator WinSub(GameObject particle)
        {
            // Each hop rises 30 to 50 px and tilts between +10 and -10 degrees, since Random.value
            // lies between 0 and 1.
            var jump = UnityEngine.Random.value * 20 + 30;
            var v2d = Vector2.zero;
            var rot = UnityEngine.Random.value * -20 + 10;
            return Routine2.Serial(
                Tween.Create(0, 1, .4f, 0f, Easing.easeOutExpo)
                    .OnUpdate(v =>
                    {
                        this.y = v * -jump + this.initY;
                        v2d.x = this.x;
                        // The particle is placed up to 40 px above the piece and follows it on
                        // every update.
                        v2d.y = this.y + v * -40;
                        this.rotation = v * rot;
                        OverlayParticlesCamera.AddGameObject(particle, this.parent.localToGlobal(v2d));
                    })
                    .ToRoutine(),
                Tween.Create(0, 1, .4f, 0f, Easing.easeInQuad)
                    .OnUpdate(v =>
                    {
                        // The fall uses 1 - v so the piece drops back to its home y and zero
                        // rotation.
                        v = 1 - v;
                        this.y = v * -jump + this.initY;
                        v2d.x = this.x;
                        v2d.y = this.y + v * -40;
                        this.rotation = v * rot;
                        OverlayParticlesCamera.AddGameObject(particle, this.parent.localToGlobal(v2d));
                    })
                    .ToRoutine()
            );
        }

        /// <summary>
        /// 負け.
        /// </summary>
        public IEnumerator Lose()
        {
            return Bibrate();
        }

        /// <summary>
        /// 左右に振動する.
        /// </summary>
        private IEnumerator Bibrate()
        {
            var t = 0f;
            var strength = 4f;
            while (strength > 0f)
            {
                // Cosine of a phase that grows by 1.1 rad per frame gives a jittery side-to-side
                // shake around the home x.
                x = initX + Mathf.Cos(t) * strength;
                // Strength falls from 4 by 0.02 per frame, so the shake lasts about 200 frames
                // before the loop ends.
                strength -= 0.02f;
                t += 1.1f;
                yield return null;
            }
            // Snaps x back to the home position after the shake.
            x = initX;
        }

        public void AddAuraNameDisplay(SkillNameDisplay disp)
        {
            // A null display is ignored, so a display set earlier is kept.
            if (disp == null)
            {
                return;
            }
            this.auraNameDisplay = disp;
        }

        /// <summary>
        /// Destroy this instance.
        /// </summary>
        public void Destroy()
        {
            this.HideAura();
            this.ClearConfusion();
            UniSWFUtils.RemoveFromDisplayList(this);
            // Unloads the material with the same character ID and "Piece" key that BuildTumbnail
            // loaded.
            AssetBundleUtils.UnloadCharaMaterial(this.CharaID, "Piece");

            if (auraNameDisplay != null)
            {
                // The attached aura name display is destroyed together with the piece.
                auraNameDisplay.Destroy();
            }
        }
    }
}
