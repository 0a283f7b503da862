/*
 * Builds a panel that pairs a class match point gauge with a class plate, and queues their
 * animations in one serial Routine2 that the caller runs through StartEffect. The constructor
 * fills the queue from the DTO in this order: the gauge build, a first point task, a class up or
 * class down plate effect, and then a second point task when the point total changed. Input is
 * disabled on the panel and its children.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views.ClassMatch.StageEffect;
using pumpkin.display;
using pumpkin.events;
using System.Collections;
using UnityEngine.EventSystems;

namespace BraleZo.ReversiD.Views.ClassMatch.Mediator
{
    /// <summary>
    /// Classプレート + ゲージ表示
    /// </summary>
    public class ClassInfoMediator : MovieClip
    {
        ClassPlateStageEffect _classPlateStageEffect;
        ClassMatchExpView _classMatchExpView;

        /// <summary>
        /// Filled only in the constructor; StartEffect returns this same instance.
        /// </summary>
        private Routine2 _effectTask = Routine2.Serial();

        private readonly float PLATE_VIEW_MARGIN = -20f;
        /// <summary>
        /// On tablets the gauge sits lower, at -80 instead of -40, and is also scaled to 0.8.
        /// </summary>
        private readonly float EXP_VIEW_Y = UnityUtils.IsTablet ? -80 : -40;


        public ClassInfoMediator(ClassInfoMediatorDTO dto)
        {
            MovieClip movie = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "battleClear");

            MovieClip expMovie = movie.getChildByName<MovieClip>("exp");

            MovieClip cupMovie = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cup");
            MovieClip pointMC = cupMovie.getChildByName<MovieClip>("labelGetPoint");

            // Adds the cup clip's point label into the exp clip before ClassMatchExpView wraps
            // that clip.
            expMovie.addChild(pointMC);
            _classMatchExpView = new ClassMatchExpView(expMovie);
            _classMatchExpView.x = 0;
            _classMatchExpView.y = EXP_VIEW_Y;
            if(UnityUtils.IsTablet)
            {
                _classMatchExpView.scaleX = _classMatchExpView.scaleY = 0.8f;
            }
            addChild(_classMatchExpView);
            _effectTask.Add(_classMatchExpView.Build());
            _effectTask.Add(_classMatchExpView.ClassMatchPointTask(dto.ClassMatchRegistDTO,false,true));

            _classPlateStageEffect = new ClassPlateStageEffect(null);
            _classPlateStageEffect.SetClassId(dto.ClassMatchIdBefore);
            addChild(_classPlateStageEffect);
            // Centers the plate on the panel origin, then shifts it by PLATE_VIEW_MARGIN; for
            // example, width 400 and height 200 give x = -200 and y = -120.
            _classPlateStageEffect.x = -_classPlateStageEffect.width / 2f;
            _classPlateStageEffect.y = -_classPlateStageEffect.height / 2f + PLATE_VIEW_MARGIN;
            if (dto.IsClassUp)
            {
                _classPlateStageEffect.BuildForClassUP(dto.ClassMatchIdAfter);
                _effectTask.Add(_classPlateStageEffect.StartClassUpEffect());

            } else if (dto.IsClassDown)
            {
                _classPlateStageEffect.BuildForClassDown(dto.ClassMatchIdAfter);
                // いくら減ったかクラス変動エフェクトの後に見せる、そのためにexpviewのインスタンスを渡してる。
                _effectTask.Add(_classPlateStageEffect.StartClassDownEffect(_classMatchExpView, dto.ClassMatchRegistDTO));
            }

            // Queued after any class change effect, and only when IsEqualToAfterClassPoint is
            // false.
            if (!dto.ClassMatchRegistDTO.IsEqualToAfterClassPoint)
            {
                _effectTask.Add(_classMatchExpView.ClassMatchPointTask(dto.ClassMatchRegistDTO,false,false));
            }

            this.mouseEnabled =
            this.mouseChildrenEnabled = false;
        }

        public IEnumerator StartEffect()
        {
            return _effectTask;
        }

        /// <summary>
        /// すべてのリソースの参照を解除して、Disposeする
        /// </summary>
        public void Dispose()
        {
            // The plate is disposed and both references are dropped. The exp view is only
            // dereferenced, and removeAllChildren detaches every child.
            if (_classPlateStageEffect != null)
            {
                _classPlateStageEffect.Dispose();
                _classPlateStageEffect = null;
            }

            if(_classMatchExpView != null)
            {
                _classMatchExpView = null;
            }

            removeAllChildren();
        }
    }
}
