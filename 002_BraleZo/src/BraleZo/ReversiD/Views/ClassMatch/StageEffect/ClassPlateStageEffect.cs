/*
 * Plays the class-match rank plate animation for a promotion or a demotion. The caller first calls
 * SetClassId to build the current plate and label. It then calls BuildForClassUP or
 * BuildForClassDown to build the next plate, the change label effect and a hidden next label.
 * Last, it runs the coroutine from StartClassUpEffect or StartClassDownEffect. The build methods
 * read _classPanel, so SetClassId must run first. Views go either into the constructor's parent
 * clip or into this container through AddChildView, while the zoomed next plate and the label
 * effect go onto the front camera's stage.
 */
using pumpkin.display;
using UnityEngine;
using System.Collections;
using UniLinq;
using BraleZo.ReversiD.Battles.Models.ClassMatch;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views.ClassMatch.Mediator;

namespace BraleZo.ReversiD.Views.ClassMatch.StageEffect
{
    public class ClassPlateStageEffect : DisplayObjectContainer, IStageEffect
    {
        /// <summary>
        /// When not null, AddChildView puts plates, labels and background into this clip instead of
        /// this container, and SetClassId checks whether it is a PromotionalMatchInfoMediator to
        /// choose the plate's height.
        /// </summary>
        private MovieClip _parent;
        private BackgroundView _background;
        private MovieClip _classPanel;
        private MovieClip _nextClassPanel;

        //クラス名ラベル
        private BitmapFontDisplay _classLabel;
        private BitmapFontDisplay _nextClassLabel;

        private BackgroundView _classDownPanelMask;

        /// <summary>
        /// Holds a ClassUpLabelEffect or ClassDownLabelEffect; both effect routines cast it to
        /// IClassChangeLabelEffect, so anything stored here must implement that interface.
        /// </summary>
        private AppDisplayObjectContainer _classChangeLabelEffect;
        private Stage _frontStage;

        private GameObject _classUpParticle;

        /// <summary>
        /// Vertical offset for the current plate. A phone whose height-to-width ratio is at most
        /// 1.5 gets -340 (960x1440 is exactly 1.5); a taller phone such as 1080x1920 (about 1.78)
        /// and any tablet get -400. Screen size is read when the object is created.
        /// </summary>
        private readonly float CLASS_PANEL_MARGIN = UnityUtils.IsTablet ? -400 : (Screen.height / (float)Screen.width <= 1.5f ? -340 : -400);
        /// <summary>
        /// Gap between the bottom of the 300-high plate and its class name label.
        /// </summary>
        private readonly float CLASS_LABEL_MARGIN = 10;
        /// <summary>
        /// Extra growth of the next plate during the class-up zoom, on top of its screen-fit scale.
        /// </summary>
        private readonly float NEXT_CLASS_PANEL_SCALE = UnityUtils.IsTablet ? 1.2f : 1.3f;

        /// <summary>
        /// Halo clip from the PromotionalBattle clip; it stays hidden until the class-up sequence
        /// puts it inside the next plate and pulses it.
        /// </summary>
        private MovieClip _aura;

        public ClassPlateStageEffect(MovieClip parent = null)
        {
            //親を保持。
            _parent = parent;

            //背景生成
            _background = new BackgroundView(0.6f);
            // Starts transparent; ShowNextClassPlate fades it in during class up.
            _background.alpha = 0;

            _background.scaleX = _background.scaleY = 6; //6倍。
            // Offset by half its width and height so it sits centred on the origin.
            _background.x = (_background.width / 2) * -1;
            _background.y = (_background.height / 2) * -1;

            AddChildView(_background, -1);

            // Needs a scene object with exactly this name carrying
            // MovieClipOverlayCameraBehaviour; views added to its stage are laid out in screen
            // coordinates.
            _frontStage = GameObject.Find("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour>().stage;
            _aura = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "PromotionalBattle").getChildByName<MovieClip>("halo");
            _aura.visible = false;
        }

        /// <summary>
        /// クラスアップ用
        /// </summary>
        public void BuildForClassUP(ClassMatchId classId)
        {
            // 次のクラス表示
            SetNextClassPanel((int)classId);

            // On the front stage, so it is placed in screen coordinates, a quarter of the screen
            // height below the next plate.
            _classChangeLabelEffect = new ClassUpLabelEffect();
            _frontStage.addChild(_classChangeLabelEffect);

            _classChangeLabelEffect.x = _nextClassPanel.x;
            _classChangeLabelEffect.y = _nextClassPanel.y + Screen.height * 0.25f;

            //次のクラス名ラベル
            _nextClassLabel = this.CreateClassNameBitmapFont(classId);
            AddChildView(_nextClassLabel);
            // Centres the label across the 600-wide plate: a label 200 wide lands at _classPanel.x
            // + 200. The y puts it 10 below the 300-high plate. It stays hidden until its fade-in.
            _nextClassLabel.x = (600 - _nextClassLabel.width) / 2 + _classPanel.x;
            _nextClassLabel.y = 300 + _classPanel.y + CLASS_LABEL_MARGIN;
            _nextClassLabel.visible = false;
        }

        /// <summary>
        /// クラスダウン用
        /// </summary>
        public void BuildForClassDown(ClassMatchId classId)
        {
            // 次のクラス表示
            SetNextClassPanel((int)classId);

            // From here _nextClassPanel refers to this bare plate, set on the current plate's
            // position at index 0, so it lies beneath the current plate, which
            // StartClassDownEffect tilts, drops and fades.
            _nextClassPanel = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_CLASSMATCH_PLATE, "ClassPlateWithShadow");
            _nextClassPanel.gotoAndStop((int)classId);
            _nextClassPanel.x = _classPanel.x;
            _nextClassPanel.y = _classPanel.y;
            AddChildView(_nextClassPanel, 0);

            _classChangeLabelEffect = new ClassDownLabelEffect();
            _frontStage.addChild(_classChangeLabelEffect);

            // Horizontal centre of the screen, two fifths of the way down: (540, 768) on
            // 1080x1920.
            _classChangeLabelEffect.x = Screen.width / 2;
            _classChangeLabelEffect.y = 2 * Screen.height / 5;

            //次のクラス名ラベル
            _nextClassLabel = this.CreateClassNameBitmapFont(classId);
            // Index 0 keeps the new label beneath the current label and plate.
            AddChildView(_nextClassLabel, 0);
            _nextClassLabel.x = (600 - _nextClassLabel.width) / 2 + _classPanel.x;
            _nextClassLabel.y = 300 + _classPanel.y + CLASS_LABEL_MARGIN;
            _nextClassLabel.visible = false;
        }

        public void SetClassId(ClassMatchId id)
        {
            _classPanel = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_CLASSMATCH_PLATE, "ClassPlateWithShadow");
            _classPanel.gotoAndStop((int)id);
            // The plate is laid out as 600 by 300, so subtracting 300 centres it on this
            // container's current width.
            _classPanel.x = this.width / 2 - 300;
            //プロモ戦なら中央に、通常戦なら指定の位置に表示。
            _classPanel.y = (this._parent is PromotionalMatchInfoMediator)
                ? this.height / 2 - _classPanel.height / 2 + CLASS_PANEL_MARGIN + 70
                : this.height / 2 - 150 + CLASS_PANEL_MARGIN;

            // Appended last, so it sits above children added earlier.
            AddChildView(_classPanel, -1);

            //クラス名ラベル
            _classLabel = this.CreateClassNameBitmapFont(id);
            AddChildView(_classLabel, 0);
            _classLabel.x = (600 - _classLabel.width) / 2 + _classPanel.x;
            _classLabel.y = 300 + _classPanel.y + CLASS_LABEL_MARGIN;
        }

        /// <summary>
        /// クラス演出を開始
        /// </summary>
        public IEnumerator StartClassUpEffect()
        {
            // Class up has one stage; all its timing lives in ShowNextClassPlate.
            return Routine2.Serial(
                ShowNextClassPlate()
            );
        }

        /// <summary>
        /// クラス演出を開始(Down)
        /// </summary>
        public IEnumerator StartClassDownEffect(ClassMatchExpView classexpview = null, ClassMatchRegistDTO classup = null)
        {
            // Four serial steps: darken the current plate and label to a 0.22 tint while the down
            // label effect starts 0.3 seconds in; after 2 seconds restore the tint; then the swap
            // and fall run in parallel. The experience bar update joins that last step only when
            // both optional arguments are given.
            return Routine2.Serial(
                Routine2.Parallel(
                    Tween.Create(1.0f, 0.22f, 1f, 0).OnUpdate(x => {
                        _classLabel.colorTransform = new Color(x, x, x);
                        _classPanel.colorTransform = new Color(x, x, x);
                    }).ToRoutine(),
                    Routine2.Then(0.3f, Routine2.Func(() => {
                        ((IClassChangeLabelEffect)_classChangeLabelEffect).StartAnimation(()=>{});
                    }))
                ),
                Routine2.Then(2.0f, Tween.Create(0.22f, 1f, 1, 0).OnUpdate(x => {
                    _classLabel.colorTransform = new Color(x,x,x);
                    _classPanel.colorTransform = new Color(x,x,x);
                }).ToRoutine()),
                Routine2.Parallel(
                    (classexpview != null && classup != null) ?
                        Routine2.Then(0.5f, classexpview.UpdateBarInClassDown(classup))
                        :
                        Routine2.Empty(),
                    Tween.Create(1.0f, 0f, 0.4f, 0).OnUpdate(x => {
                        _classLabel.alpha = x;
                    }).ToRoutine(),
                    Routine2.Then(0.3f, Tween.Create(0.0f, 1.0f, 0.2f, 0).OnStart(() => {
                        _nextClassLabel.visible = true;
                        _nextClassLabel.alpha = 0;
                    }).OnUpdate(x => {
                        _nextClassLabel.alpha = x;
                    }).ToRoutine()),
                    Routine2.Then(0.2f, Tween.Create(0.0f, 30.0f, 0.3f, 0, Easing.linear).OnUpdate(x => {
                        // Tilts the current plate from 0 to 30 as it starts to fall.
                        this._classPanel.rotation = x;
                    }).ToRoutine()),
                    Routine2.Then(0.2f, Tween.Create(0.0f, 100.0f, 2.0f, 0, Easing.linear).OnUpdate(x => {
                        // Adds the current tween value to y on every update instead of setting it,
                        // so the fall speeds up as the value climbs towards 100 and the total drop
                        // depends on how many updates run.
                        this._classPanel.y += x;
                    }).ToRoutine()),
                    Tween.Create(1.0f, 0.0f, 1.0f, 0.2f).OnUpdate(x => {
                        this._classPanel.alpha = x;
                    }).ToRoutine()
                )
            );
        }

        /// <summary>
        /// クラス演出を強制的に終了する
        /// </summary>
        public IEnumerator Hideffect()
        {
            return null;
        }


        /// <summary>
        /// Declared with new, so it runs only when called through this type. It drops references
        /// and empties this container; views AddChildView put into _parent, and views on the front
        /// stage, are not removed here.
        /// </summary>
        public new void Dispose()
        {
            /// 生成しているものはDispose。
            _classPanel = null;
            _background = null;
            _classPanel = null;
            _nextClassPanel = null;
            _classChangeLabelEffect = null;
            _frontStage = null;
            _classUpParticle = null;
            _aura = null;
            _parent = null;
            this.removeAllChildren();
        }

        /// <summary>
        /// Index -1 appends the view as the last child. Any other value is truncated to int and
        /// used as an insert position, so 0 puts it before every existing child.
        /// </summary>
        private void AddChildView(DisplayObject displayObject, float index = -1)
        {
            if (_parent != null)
            {
                if (index == -1)
                {
                    _parent.addChild(displayObject);
                }
                else
                {
                    _parent.addChildAt(displayObject, (int)index);
                }
            }
            else
            {
                if (index == -1)
                {
                    this.addChild(displayObject);
                }
                else
                {
                    this.addChildAt(displayObject, (int)index);
                }
            }
        }

        /// <summary>
        /// 次のクラスの表示
        /// </summary>
        /// <param name="classId"></param>
        private void SetNextClassPanel(int classId)
        {
            // Adds the centred plate container, hidden, to the front stage at the screen's
            // horizontal centre and 40 percent of its height: (540, 768) on 1080x1920.
            // ShowNextClassPlate zooms it there.
            _nextClassPanel = this.CreatePlate(classId);
            _frontStage.addChild(_nextClassPanel);
            _nextClassPanel.x = Screen.width / 2;
            _nextClassPanel.y = (Screen.height - (Screen.height / 5f)) / 2;
            _nextClassPanel.visible = false;
        }

        private MovieClip CreatePlate(int classId)
        {
            var plate = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_CLASSMATCH_PLATE, "ClassPlateWithShadow");
            plate.gotoAndStop(classId);
            plate.name = "plate";
            var plateContainer = new MovieClip();
            plateContainer.addChild(plate);
            // Shifting the 600 by 300 plate by half its size puts its centre on the container's
            // origin, so scaling the container grows the plate about its centre, and placing the
            // container at a point centres the plate there.
            plate.x = -300;
            plate.y = -150;
            // Turns off touch input on the container and its children.
            plateContainer.mouseEnabled = plateContainer.mouseChildrenEnabled = false;

            return plateContainer;
        }

        private static MovieClip CreateBG()
        {
            var bg = new BackgroundView(0.6f);
            var movieClip = new MovieClip();
            movieClip.addChild(bg);
            bg.x = (bg.width / 2) * -1;
            bg.y = (bg.height / 2) * -1;
            return movieClip;
        }

        /// <summary>
        /// クラスアップ演出時のパーティクル追加
        /// </summary>
        private void ShowClassUpParticle()
        {
            // Stored so RemoveClassUpParticle can destroy it; that call must come after this one.
            _classUpParticle = ParticleFactory.CreateClassUp(11);
        }

        /// <summary>
        /// クラスアップ演出時のパーティクル削除
        /// </summary>
        private void RemoveClassUpParticle()
        {
            MonoBehaviour.Destroy(_classUpParticle);
        }

        /// <summary>
        /// クラスラベル交換
        /// </summary>
        private IEnumerator ChangeClassLabel()
        {
            // Cross-fades the labels: the current label fades out while, 0.1 seconds later, the
            // next label is made visible at alpha 0 and fades in.
            return Routine2.Parallel(
                Tween.Create(1.0f, 0f, 0.2f, 0).OnUpdate(x => {
                    _classLabel.alpha = x;
                }).ToRoutine(),
                Routine2.Then(0.1f, Tween.Create(0.0f, 1.0f, 0.2f, 0).OnStart(() => {
                    _nextClassLabel.visible = true;
                    _nextClassLabel.alpha = 0;
                }).OnUpdate(x => {
                    _nextClassLabel.alpha = x;
                }).ToRoutine())
            );
        }

        /// <summary>
        /// 次のクラスカードを表示する
        /// </summary>
        private IEnumerator ShowNextClassPlate()
        {
            // The inner plate's width is read once, before any scaling. default_scale fits it to
            // 67 percent of the screen width: a 600-wide plate on a 1080-wide screen gives about
            // 1.21, which the zoom raises to about 1.57 with the phone factor 1.3, or 1.45 with
            // the tablet factor 1.2.
            var rawSize = _nextClassPanel.getChildByName("plate").width;
            var default_scale = 0.67f * Screen.width / rawSize;

            // Sound and label effect start, then after 0.2 seconds the background fades in while
            // the plate scales and fades in and particles start. After a 3 second hold, the
            // front-stage pieces vanish. The plate then returns inside the view over the old
            // plate, settling as the labels swap and the halo pulses.
            return Routine2.Serial(
                Routine2.Func (() => {
                    AudioManager.PlayAudioEvent ("sfx_sys053_s");
                }),
                Routine2.Func(() => {
                     ((IClassChangeLabelEffect)_classChangeLabelEffect).StartAnimation(() => {});
                }),
                Routine2.Wait(0.2f),
                Routine2.Parallel(
                    Tween.Create(0f,1f,0.2f).OnUpdate(x => {
                        _background.alpha = x;
                    }).ToRoutine(),
                    Tween.Create(default_scale,default_scale * NEXT_CLASS_PANEL_SCALE,0.4f).OnStart(() => {
                        _nextClassPanel.visible = true;
                    }).OnUpdate(x => {
                        _nextClassPanel.scaleX = _nextClassPanel.scaleY = x;
                    }).ToRoutine(),
                    Tween.Create(0.0f,1.0f,0.2f).OnStart(() => {
                        _nextClassPanel.alpha = 0f;
                    }).OnUpdate(x => {
                        _nextClassPanel.alpha = x;
                    }).ToRoutine(),
                    Routine2.Then(0.1f,
                        Routine2.Func(() => {
                            ShowClassUpParticle();
                        })
                    )
                ),
                // ラベルが動き出すまでに時間を取る
                Routine2.Wait(3.0f),
                Routine2.Parallel(
                    Routine2.Func(() => {
                        // Hides the front-stage pieces at once and takes the plate off the front
                        // stage so it can be added to the view again below.
                        _nextClassPanel.alpha = _classChangeLabelEffect.alpha = _background.alpha = 0f;
                        RemoveClassUpParticle();
                        _frontStage.removeChild(_nextClassPanel);
                    })
                ),
                Routine2.Serial(
                    Routine2.Parallel(
                        Tween.Create(0.0f,1.0f,1f).OnUpdate(x => {
                            _nextClassPanel.alpha = x;
                        }).ToRoutine(),
                        Tween.Create(3f, 1f, 1f).OnUpdate(x => {
                            _nextClassPanel.scaleX = _nextClassPanel.scaleY = x;
                        }).OnComplete(() => {
                            // Snaps to exactly 1 so the plate ends at its natural size whatever
                            // the last update left.
                            _nextClassPanel.scaleX = _nextClassPanel.scaleY = 1f;
                        }).ToRoutine(),
						Routine2.Then(0.4f, ChangeClassLabel()),
						Routine2.Func(() => {
							_aura.alpha = 0f;
							_aura.visible = true;
							// The container's origin is the plate's centre, so adding 300 and 150
							// to the current plate's top-left puts the next plate right over it.
							// AddChildView then appends it on top, and the halo is added inside it
							// to share its position and scale.
							_nextClassPanel.x = _classPanel.x + 300;
							_nextClassPanel.y = _classPanel.y + 150;
							_nextClassPanel.scaleX = _nextClassPanel.scaleY = 10f;
							AddChildView(_nextClassPanel);
							_nextClassPanel.addChild(_aura);
						}),
						Routine2.Serial(
							Routine2.Wait(.6f),
							Routine2.Serial(
								Routine2.Parallel( 
									Tween.Create(0,.5f, .3f, 0, Easing.easeInOutQuad).OnUpdate(x => {
										// First half of the pulse: alpha 0 to 0.5 and scale 0 to
										// 5; the second half then takes alpha from 0.7 to 0 and
										// scale from 5 back to 0.
										this._aura.alpha = x; 
									}).ToRoutine(),
									Tween.Create(0,5f, .3f, 0, Easing.easeInOutQuad).OnUpdate(x => {
										this._aura.scaleX = this._aura.scaleY = x; 
									}).ToRoutine()
								),
								Routine2.Parallel( 
									Tween.Create(.7f,0, .3f, 0, Easing.easeInOutQuad).OnUpdate(x => {
										this._aura.alpha = x; 
									}).ToRoutine(),
									Tween.Create(5f,0, .3f, 0, Easing.easeInOutQuad).OnUpdate(x => {
										this._aura.scaleX = this._aura.scaleY = x; 
									}).ToRoutine()
								)
							)
						)
                    )
                )
            );
        }

        private BitmapFontDisplay CreateClassNameBitmapFont(ClassMatchId classMatchId)
        {
            // Finds the name by searching the map for the entry whose value is this id; if none
            // matches, Label gets the default key, null.
            string Label = CommonDefinition.classMatchIdMap.FirstOrDefault(x => x.Value == classMatchId).Key;
            BitmapFontDisplay fontDisplay = null;
            // Each group of four ids shares one font style, chosen by its NumberStyle constant.
            // Any id not listed leaves fontDisplay null, so the assignment below throws a
            // NullReferenceException.
            switch (classMatchId)
            {
                case ClassMatchId.DI_3:
                case ClassMatchId.DI_2:
                case ClassMatchId.DI_1:
                case ClassMatchId.DI_0:
                    fontDisplay = BitmapFontDisplay.Create(LinkageSWF.COMMON_CLASSMATCH_TEXT, NumberStyle.CLASS_TEXT_DIAMOND164, Align.LEFT);
                    break;
                case ClassMatchId.PL_3:
                case ClassMatchId.PL_2:
                case ClassMatchId.PL_1:
                case ClassMatchId.PL_0:
                    fontDisplay = BitmapFontDisplay.Create(LinkageSWF.COMMON_CLASSMATCH_TEXT, NumberStyle.CLASS_TEXT_PLATINUM164, Align.LEFT);
                    break;
                case ClassMatchId.GO_3:
                case ClassMatchId.GO_2:
                case ClassMatchId.GO_1:
                case ClassMatchId.GO_0:
                    fontDisplay = BitmapFontDisplay.Create(LinkageSWF.COMMON_CLASSMATCH_TEXT, NumberStyle.CLASS_TEXT_GOLD164, Align.LEFT);
                    break;
                case ClassMatchId.SI_3:
                case ClassMatchId.SI_2:
                case ClassMatchId.SI_1:
                case ClassMatchId.SI_0:
                    fontDisplay = BitmapFontDisplay.Create(LinkageSWF.COMMON_CLASSMATCH_TEXT, NumberStyle.CLASS_TEXT_SILVER164, Align.LEFT);
                    break;
                case ClassMatchId.BR_3:
                case ClassMatchId.BR_2:
                case ClassMatchId.BR_1:
                case ClassMatchId.BR_0:
                    fontDisplay = BitmapFontDisplay.Create(LinkageSWF.COMMON_CLASSMATCH_TEXT, NumberStyle.CLASS_TEXT_BRONZE164, Align.LEFT);
                    break;
            }
            fontDisplay.String = Label;
            // Fixed at 72 for every tier; the centring code reads the width this gives.
            fontDisplay.Size = 72;
            return fontDisplay;
        }
    }
}
