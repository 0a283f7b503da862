/*
 * Provides the helpers behind the promotional-match view: an aura wrapper, a factory that chooses
 * between two result icon types, the icons themselves, and the DTO that pairs each battle's before
 * and result progress. Each icon builds its own "PromotionalBattleResult" clip and borrows
 * children from it. Setting Result picks the frame and adds the gray overlays, so it must happen
 * before ShowResultGrayIcon or ShowNewResultIcon runs. TargetResultIcon adds a large transparent
 * result mark that ShowNewResultIcon shrinks into place.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models.ClassMatch;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

namespace BraleZo.ReversiD.Views.ClassMatch
{
    /// <summary>
    /// オーラエフェクトクラス
    /// </summary>
    internal class Aura : DisplayObjectContainer
    {
        private MovieClip _aura;
        public Aura(MovieClip asset)
        {
            _aura = asset.getChildByName<MovieClip>("aura");
            // The aura clip stays in the panel asset, stopped at frame 0 with looping off, until
            // Show runs. It then plays once from frame 1.
            _aura.gotoAndStop(0);
            _aura.looping = false;
        }

        public IEnumerator Show()
        {
            var timeline = Routine2.Serial(
                Routine2.Func(() =>
                {
                    // Playback starts when the routine reaches this step, not when Show is called.
                    _aura.gotoAndPlay(1);
                })
            );

            return timeline;
        }

        public void Dispose()
        {
            this.removeAllChildren();
            _aura = null;
        }
    }


    /// <summary>
    /// リザルトアイコンのインスタンスファクトリー
    /// </summary>
    internal class ResultIconFactory
    {
        public ResultIconFactory()
        {
        }

        public static IResultIcon Create(bool target)
        {
            IResultIcon icon;
            if (target)
            {
                icon = new TargetResultIcon();
            }
            else
            {
                icon = new ResultIcon();
            }

            return icon;
        }
    }

    /// <summary>
    /// リザルトアイコン
    /// </summary>
    internal class ResultIcon : DisplayObjectContainer, IResultIcon
    {
        protected MovieClip _promotionalBattleResult;

        protected MovieClip _iconAsset;

        protected MovieClip _grayIcon;

        protected MovieClip _grayCircle;

        protected PromotionalBattleResult _result;

        public ResultIcon()
        {
            _promotionalBattleResult = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "PromotionalBattleResult");
            _iconAsset = _promotionalBattleResult.getChildByName<MovieClip>("promotion_result_icon");
            // Only the icon frame clip is attached at this point. The gray overlays and the result
            // mark are attached when Result is set.
            this.addChild(_iconAsset);

            IsTargetIcon = false;
        }

        public bool IsTargetIcon { get; protected set; }

        public virtual PromotionalBattleResult Result
        {
            set
            {
                _result = value;
                // A plain icon shows the frame numbered by the result's enum value. An icon
                // flagged as target always shows frame 1.
                var iconIndex = IsTargetIcon ? 1 : (int)value;
                _iconAsset.gotoAndStop(iconIndex);   // targetアイコンの場合は常に1にする

                // グレーアイコンを表示
                CreateGrayIcon(_result);
            }
        }

        /// <summary>
        /// Result must already be set, because that creates _grayCircle. For a NONE result only the
        /// gray circle fades in, since no gray mark exists.
        /// </summary>
        public IEnumerator ShowResultGrayIcon()
        {
            var grayEffect = Routine2.Serial(
                Tween.Create(0.0f, 1.0f, 1.0f, 0f, Easing.easeInOutExpo)
                    .OnStart(() =>
                    {
                        _grayCircle.visible = true;
                        if (_grayIcon != null)
                        {
                            _grayIcon.visible = true;
                        }
                    })
                    .OnUpdate((x) =>
                    {
                        _grayCircle.alpha = x;
                        if (_grayIcon != null)
                        {
                            _grayIcon.alpha = x;
                        }
                    })
                    .ToRoutine()
            );

            return grayEffect;
        }

        protected void CreateGrayIcon(PromotionalBattleResult result)
        {
            // The name comes from the _result field, which both setters assign first. WIN gives
            // the gray win mark and any other value gives the gray lose mark, which is fetched
            // only when the result is not NONE.
            var grayIconCord = _result == PromotionalBattleResult.WIN ?
                "icon_win_gray" : "icon_lose_gray";

            _grayCircle = _promotionalBattleResult.getChildByName<MovieClip>("gray_circle");
            _grayCircle.visible = false;
            _grayCircle.alpha = 0;
            this.addChild(_grayCircle);

            if (result != PromotionalBattleResult.NONE)
            {
                _grayIcon = _promotionalBattleResult.getChildByName<MovieClip>(grayIconCord);
                _grayIcon.visible = false;
                _grayIcon.alpha = 0;
                this.addChild(_grayIcon);
            }
        }
    }

    /// <summary>
    /// ターゲットリザルトアイコン（最初にprogressを表示するために必要）
    /// </summary>
    internal class TargetResultIcon : ResultIcon
    {
        private MovieClip _targetIcon;

        /// <summary>
        /// The target mark starts at nine times its size and fully transparent.
        /// </summary>
        private readonly float START_SCALE = 9f;

        public TargetResultIcon()
        {
            IsTargetIcon = true;
        }

        public override PromotionalBattleResult Result
        {
            set
            {
                _result = value;
                var iconIndex = IsTargetIcon ? 1 : (int)value;
                _iconAsset.gotoAndStop(iconIndex);   // targetアイコンの場合は常に1にする

                // 対象アイコンセット
                var resultCord = _result == PromotionalBattleResult.WIN ?
                    "icon_win" : "icon_lose";
                _targetIcon = _promotionalBattleResult.getChildByName<MovieClip>(resultCord);
                _targetIcon.scaleX = _targetIcon.scaleY = START_SCALE;
                _targetIcon.alpha = 0;
                // The result mark is added before CreateGrayIcon runs, so the gray circle and gray
                // mark are added after it.
                this.addChild(_targetIcon);

                // グレーアイコンを表示
                CreateGrayIcon(_result);
            }
        }

        public IEnumerator ShowNewResultIcon()
        {
            // The fade-in and the shrink from 9 to 1 run in parallel. The completion handlers set
            // opacity and scale to exactly 1.
            var timeline = Routine2.Parallel(
                Routine2.Serial(Tween.Create(0.0f, 1.0f, 0.2f, 0f, Easing.easeInOutExpo)
                    .OnUpdate((x) => { _targetIcon.alpha = x; })
                    .OnComplete(() => { _targetIcon.alpha = 1; })
                    .ToRoutine()),
                Routine2.Serial(Tween.Create(START_SCALE, 1.0f, 0.4f, 0f, Easing.easeInOutExpo)
                    .OnUpdate((x) => { _targetIcon.scaleX = _targetIcon.scaleY = x; })
                    .OnComplete(() => { _targetIcon.scaleX = _targetIcon.scaleY = 1f; })
                    .ToRoutine())
            );

            return timeline;
        }
    }

    /// <summary>
    /// ショーダウンステージエフェクトView用DTO
    /// </summary>
    public class PromotionalBattleDTO
    {
        public PromotionalBattleDTO(PromotionalBattleVO before, PromotionalBattleVO result)
        {
            // Missing counts become 0, which gives an empty progress list.
            BattleTotalCount = before.BattleTotalCount ?? 0;
            NeedWinCount = before.NeedWinCount ?? 0;

            ProgressList = new List<ProgressVO>();
            // Builds one pair per battle from index 0 to BattleTotalCount - 1, so both Progress
            // lists need at least that many entries. For example, a total of 3 reads indices 0, 1
            // and 2 from each list.
            for (int i = 0; i < BattleTotalCount; i++)
            {
                ProgressList.Add(new ProgressVO(before.Progress[i], result.Progress[i]));
            }
        }

        public List<ProgressVO> ProgressList { get; private set; }

        public int BattleTotalCount { get; private set; }

        public int NeedWinCount { get; private set; }
    }
}
