/*
 * Builds the promotional-match panel and queues its animations into one serial routine, which
 * callers run through StartEffect. The condition effect goes first and an optional class-plate
 * effect follows it. The result icons are attached only after both are queued.
 */
using System.Collections;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views.ClassMatch.StageEffect;

namespace BraleZo.ReversiD.Views.ClassMatch.Mediator
{
    public class PromotionalMatchInfoMediator : MovieClip
    {
        private ClassPlateStageEffect _classPlateStageEffect;

        private PromonalMatchStageEffectView _promotionalView;

        private Routine2 _effectTask = Routine2.Serial();

        public PromotionalMatchInfoMediator(PromotionalMatchInfoMediatorDTO dto)
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "PromotionalBattle");
            _promotionalView = new PromonalMatchStageEffectView(this, asset);
            _promotionalView.Build(new PromotionalBattleDTO(dto.PromotionalBattleBefore, dto.PromotionalBattleResult));

            // Only one effect is chosen. An ended and cleared series plays the clear sequence, an
            // ended series that was not cleared plays the fail sequence, and an unfinished series
            // only reveals the target icon.
            var conditionEffect = dto.IsPromotionalMatchEnd
                                   ? (dto.IsPromotionalMatchClear ? 
                                       _promotionalView.ShowPromotionMatchClear() : _promotionalView.ShowPromotionMatchFail())
                                   : _promotionalView.ShowStageEffect();

            _effectTask.Add(conditionEffect);
            _classPlateStageEffect = new ClassPlateStageEffect(this);
            _classPlateStageEffect.SetClassId(dto.ClassMatchIdBefore);
            // IsClassUp is tested first, so if both flags were set only the class-up effect is
            // queued. It follows a Routine2.Wait(1f) step, while the class-down effect starts
            // right after the condition effect.
            if (dto.IsClassUp)
            {
                _classPlateStageEffect.BuildForClassUP(dto.ClassMatchIdAfter);
                _effectTask.Add(Routine2.Wait(1f));
                _effectTask.Add(_classPlateStageEffect.StartClassUpEffect());
            }
            else if (dto.IsClassDown)
            {
                _classPlateStageEffect.BuildForClassDown(dto.ClassMatchIdAfter);
                _effectTask.Add(_classPlateStageEffect.StartClassDownEffect());
            }

            // Build must have run first, because it fills the icon list. The view's target-icon
            // effects read the target icon lazily, so they work even though they were created
            // before this call.
            _promotionalView.AddChildrenResultIconList();

            this.mouseEnabled = this.mouseChildrenEnabled = false;
        }

        public IEnumerator StartEffect()
        {
            return _effectTask;
        }

        public void Dispose()
        {
            if (_classPlateStageEffect != null)
            {
                _classPlateStageEffect.Dispose();
                _classPlateStageEffect = null;
            }

            if (_promotionalView != null)
            {
                _promotionalView.Dispose();
                _promotionalView = null;
            }

            _effectTask = null;
            this.removeAllChildren();
        }
    }
}
