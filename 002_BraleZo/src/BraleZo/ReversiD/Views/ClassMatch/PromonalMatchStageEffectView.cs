/*
 * Shows a promotional-match panel built from one SWF clip attached to the parent: a condition
 * label with the total battle count and needed win count, a centred row of result icons, an aura,
 * and clear and fail labels that start hidden. The expected order is: constructor, Build,
 * AddChildrenResultIconList, then one of ShowStageEffect, ShowPromotionMatchClear or
 * ShowPromotionMatchFail. The routines those return animate only when they are run.
 * AddChildrenResultIconList stores the target icon, and the show routines read it lazily, so they
 * may be created before it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models.ClassMatch;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;
using BraleZo.ReversiD.Battles;

namespace BraleZo.ReversiD.Views.ClassMatch
{
    /// <summary>
    /// ショーダウンステージエフェクトView
    /// </summary>
    public class PromonalMatchStageEffectView : DisplayObjectContainer
    {
        /// <summary>
        ///  --- STATIC FIELD ---
        /// </summary>
        private static readonly float ASSET_BASE_POSITION_Y = -200f;

        private static readonly float RESULT_ICON_WIDTH = 190f;

        private static readonly float RESULT_ICON_Y = 250f;

        private static readonly float RESULT_ICON_MARGIN = 24f;

        /// <summary>
        /// The fail label starts this far above its authored y and slides down to it while fading
        /// in.
        /// </summary>
        private static readonly float FAIL_LABEL_MOVE_DISTANCE = 20f;

        /// <summary>
        ///  --- FIELD ---
        /// </summary>
        private MovieClip _parent;

        private MovieClip _asset;

        private MovieClip _promotionConditionLabelAsset;

        private MovieClip _promotionClearLabelAsset;

        private MovieClip _promotionFailLabelAsset;

        private float _promotionFailLabelDefaultY;

        private Aura _aura;

        private TargetResultIcon _targetIcon;

        private List<IResultIcon> ResultIconList;

        /// <summary>
        ///  --- METHOD ---
        /// </summary>
        public PromonalMatchStageEffectView(MovieClip parent, MovieClip asset)
        {
            _parent = parent;
            _asset = asset;
            _promotionConditionLabelAsset = _asset.getChildByName<MovieClip>("promotion_condition_label");
            _promotionClearLabelAsset = _asset.getChildByName<MovieClip>("promotional_clear_label");
            _promotionFailLabelAsset = _asset.getChildByName<MovieClip>("promotion_fail_label");
            // Stores the authored y minus 20 as the start of the slide, and ShowFailLabel adds 0
            // to 20 on top of it. For example, an authored y of 300 gives a slide from 280 to 300.
            _promotionFailLabelDefaultY = _promotionFailLabelAsset.y - FAIL_LABEL_MOVE_DISTANCE;
            // The clear and fail labels and the halo stay hidden until an effect reveals them.
            // Nothing here shows the halo again.
            _promotionClearLabelAsset.visible = false;
            _promotionFailLabelAsset.visible = false;

            var halo = _asset.getChildByName<MovieClip>("halo");
            halo.visible = false;

            ResultIconList  = new List<IResultIcon>();

            // 埋め込みリソースのアセットアタッチのタイミングは座標情報が設定した状態を呼び出し
            // アセットのアタッチ後に座標情報を設定すると、ローカル座標でアセットの座標が設定できないため
            var assetPosition = new Vector2(asset.x, asset.y);
            // アセットの座標情報を設定
            _asset.x = 0f;
            _asset.y = ASSET_BASE_POSITION_Y;
            // プレハブの子にアタッチ
            _parent.addChild(_asset);
            // アセットの座標情報を設定
            base.x = assetPosition.x;
            base.y = assetPosition.y;


            _asset.mouseEnabled = _asset.mouseChildrenEnabled = false;
        }

        /// <summary>
        /// レンダリング準備のメソッド
        /// </summary>
        /// <param name="dto"></param>
        public void Build(PromotionalBattleDTO dto)
        {
            // Any exception from the three build steps is logged and swallowed. A failure skips
            // the later steps (for example, no aura is made if icon creation throws) without
            // stopping the caller.
            try
            {
                CreateConditionLabel(dto.BattleTotalCount, dto.NeedWinCount);
                CreateResultIcon(dto);
                CreteGlow();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
            }
        }

        /// <summary>
        /// Used for an unfinished series: it only reveals the target icon and then sends that icon
        /// behind the parent's other children.
        /// </summary>
        public System.Collections.IEnumerator ShowStageEffect()
        {
            var task = Routine2.Serial();
            task.Add(ShowTargetIcon());
            return task;
        }

        /// <summary>
        /// Runs in two serial phases. First the condition label fades out while the target icon is
        /// revealed through Then(0.3f, …). Once both finish, the aura plays and the clear label
        /// pops in together.
        /// </summary>
        public System.Collections.IEnumerator ShowPromotionMatchClear()
        {
            var task = Routine2.Serial();

            task.Add(Routine2.Parallel(
                HideConditionalLabel(),
                Routine2.Then(0.3f, ShowTargetIcon())
            ));


            task.Add(Routine2.Parallel(
                ShowAura(),
                ShowClearLabel()
            ));

            return task;
        }

        /// <summary>
        /// Everything runs in one parallel step. The condition label fades and the target icon
        /// comes in through Then(0.3f, …). A nested group started through Then(0.2f, …) shows the
        /// fail label at once, grays every icon at 0.5 and spawns the fail particle at 0.8.
        /// </summary>
        public System.Collections.IEnumerator ShowPromotionMatchFail()
        {
            var task = Routine2.Serial();

            task.Add(Routine2.Parallel(
                HideConditionalLabel(),
                Routine2.Then(0.3f, ShowTargetIcon()),
                // メダルをグレーアウトさせてから、失敗ラベルを表示
                Routine2.Then(0.2f, Routine2.Parallel(
                    ShowFailLabel(),
                    Routine2.Then(0.5f, ShowGrayIcon()),
                    // 失敗エフェクトを表示
                    Routine2.Then(0.8f, ShowFailParticle()))
                )
            ));


            return task;
        }

        /// <summary>
        /// The asset and the icons were added to the parent, not to this container, so they are not
        /// children removed here. The icons are only dropped from the list.
        /// </summary>
        public void Dispose()
        {
            this.removeAllChildren();
            _asset = null;
            _promotionConditionLabelAsset = null;
            _promotionClearLabelAsset = null;
            _promotionFailLabelAsset = null;
            if (_aura != null)
            {
                _aura.Dispose();
                _aura = null;
            }

            ResultIconList = null;
            _parent = null;
        }


        /// <summary>
        /// 数字ビットマップのアクセサ
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        private BitmapFontDisplay CreateNumber(int number)
        {
            var digit = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CLASS_GOLD164, Align.CENTER, 1.0f);
            digit.Size = 90;
            digit.String = number.ToString();
            return digit;
        }

        /// <summary>
        /// 昇格条件ラベルの生成
        /// </summary>
        private void CreateConditionLabel(int battlecount, int needcount)
        {
            // The total battle count is placed at x = -width + 20, so its right edge lands at x
            // 20. For example, a number 60 wide sits at -40. The needed win count sits at a fixed
            // x of 138, and both numbers share y -18.
            var background = CreateNumber(battlecount);
            _promotionConditionLabelAsset.addChild(background);

            var needBattleCount = CreateNumber(needcount);
            _promotionConditionLabelAsset.addChild(needBattleCount);

            background.x = -background.width + 20;
            background.y = -18;
            needBattleCount.x = 138;
            needBattleCount.y = -18;
        }

        private void CreateResultIcon(PromotionalBattleDTO dto)
        {
            // The row width counts a 23-unit gap per icon. With three icons it is 3*190 + 3*23 =
            // 639, so the first x is -(639-190)/2 = -224.5. Steps of 214 then give -10.5 and
            // 203.5. An empty list creates no icons.
            var maxMedalWidth = dto.ProgressList.Count * RESULT_ICON_WIDTH + dto.ProgressList.Count * (RESULT_ICON_MARGIN - 1);
            float x = (maxMedalWidth - RESULT_ICON_WIDTH) / 2 * -1;

            // MedalIconViewを作成し親に渡す
            foreach (var iconTarget in dto.ProgressList.Select((v, i) => new { v, i}))
            {
                // Battles flagged as Target get a TargetResultIcon, and all others get a plain
                // ResultIcon.
                var iconView = ResultIconFactory.Create(iconTarget.v.Target);
                // Resultに応じたアセットを配置する
                iconView.Result = iconTarget.v.ResultAfter;
                ((DisplayObject)iconView).x = x;
                ((DisplayObject)iconView).y = RESULT_ICON_Y;
                ResultIconList.Add(iconView);
                x += RESULT_ICON_WIDTH + RESULT_ICON_MARGIN;

            }
        }

        public void AddChildrenResultIconList()
        {
            // Each non-target icon is inserted at index 0, so each one lies beneath the panel
            // asset and beneath the icons inserted before it.
            ResultIconList.FindAll(x => x.IsTargetIcon == false).ForEach(x =>
            {
                _parent.addChildAt(x as DisplayObject, 0);
            });

            // Only the first icon marked as target is stored and attached, on top of everything.
            // ShowTargetIcon later moves it to the bottom.
            _targetIcon = ResultIconList.FirstOrDefault(x => x.IsTargetIcon) as TargetResultIcon;   // targetIconを設定
            _parent.addChild(_targetIcon as DisplayObject);
        }

        /// <summary>
        /// グローエフェクトの生成
        /// </summary>
        private void CreteGlow()
        {
            _aura = new Aura(_asset);
        }


        /// <summary>
        /// グローのエフェクト
        /// </summary>
        /// <returns></returns>
        private IEnumerator ShowAura()
        {
            return _aura.Show();
        }

        /// <summary>
        /// 昇格成功ラベルを表示
        /// </summary>
        /// <returns></returns>
        private IEnumerator ShowClearLabel()
        {
            // The label becomes visible when the scale tween starts. It shrinks from 5 to 1 while
            // a parallel tween raises its opacity from 0 to 1.
            var timeline = Routine2.Parallel(
                Routine2.Serial(Tween.Create(5.0f, 1.0f, 0.3f, 0f, Easing.easeInOutExpo)
                    .OnStart(() => { _promotionClearLabelAsset.visible = true; })
                    .OnUpdate((x) => { _promotionClearLabelAsset.scaleX = _promotionClearLabelAsset.scaleY = x; }).ToRoutine()),
                Routine2.Serial(Tween.Create(0.0f, 1.0f, 0.2f, 0f, Easing.easeInOutExpo)
                    .OnUpdate((x) => { _promotionClearLabelAsset.alpha = x; })
                    .ToRoutine())
            );

            return timeline;
        }

        private IEnumerator ShowFailLabel()
        {
            // Visibility turns on as the slide starts. The position moves by 0 to 20 on top of the
            // raised start y while, in parallel, the opacity rises from 0 to 1.
            var timeline = Routine2.Parallel(
                Routine2.Serial(Tween
                    .Create(0.0f, FAIL_LABEL_MOVE_DISTANCE, 1f, 0f, Easing.linear)
                    .OnStart(() => { _promotionFailLabelAsset.visible = true; })
                    .OnUpdate((x) => { _promotionFailLabelAsset.y = _promotionFailLabelDefaultY + x; })
                    .ToRoutine()),
                Routine2.Serial(Tween.Create(0.0f, 1.0f, 1.5f, 0f, Easing.easeInOutExpo)
                    .OnUpdate((x) => { _promotionFailLabelAsset.alpha = x; })
                    .ToRoutine())
            );

            return timeline;
        }

        private IEnumerator ShowFailParticle()
        {
            // Runs only when the routine reaches it. It spawns the promotion_lose object at the
            // screen centre, offset vertically by the fail label's current y, and converts that
            // point to world space with the overlay particle camera. For example, a screen 1080
            // high and a label y of 300 give a screen y of 840.
            return Routine2.Func(() =>
            {
                var gFailLabel = BattleEmbededResourceLoader.Instantiate<UnityEngine.GameObject>(BattleEmbededResource.promotion_lose);
                var labelTransForm = UnityUtils.ScreenToWorld(new Vector2(Screen.width / 2, Screen.height / 2 + _promotionFailLabelAsset.y), OverlayParticlesCamera.OVLParticleCam);
                gFailLabel.transform.position = labelTransForm;
            });
        }

        /// <summary>
        /// ターゲットアイコン表示
        /// </summary>
        /// <returns></returns>
        private IEnumerator ShowTargetIcon()
        {
            // Lazy defers the null check and the choice of routine until the routine runs, because
            // the mediator creates these effects before AddChildrenResultIconList sets
            // _targetIcon. When there is no target icon it yields an empty routine.
            return Routine2.Lazy(() =>
            {
                // targetがない場合は処理を飛ばす
                if (_targetIcon == null)
                {
                    return Routine2.Empty();
                }

                var conditionEffect = Routine2.Serial(_targetIcon.ShowNewResultIcon(), Routine2.Func(ChangeTargetIconIndex));
                return conditionEffect;
            });
        }

        private void ChangeTargetIconIndex()
        {
            // Removing the revealed target icon and re-adding it at index 0 puts it beneath every
            // other child of the parent.
            _parent.removeChild(_targetIcon);
            _parent.addChildAt(_targetIcon, 0);
        }

        private IEnumerator ShowGrayIcon()
        {
            // Every icon is grayed in parallel, the target icon included. The cast holds because
            // TargetResultIcon derives from ResultIcon and the factory creates only these two
            // types.
            return Routine2.Parallel(ResultIconList
                .Select(x => ((ResultIcon)x).ShowResultGrayIcon())
                .ToArray());
        }

        private IEnumerator HideConditionalLabel()
        {
            // Fades the condition label from opaque to transparent. It stays in place but can no
            // longer be seen.
            var timeLine = Routine2.Serial(
                Tween.Create(1.0f, 0f, 0.4f, 0f, Easing.easeInOutExpo)
                    .OnUpdate((x) => _promotionConditionLabelAsset.alpha = x)
                    .ToRoutine());

            return timeLine;
        }
    }
}
