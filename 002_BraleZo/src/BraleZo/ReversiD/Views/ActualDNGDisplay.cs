/*
 * Shows damage as a negative red number near an HP bar, shakes and fades it at the same time, then
 * destroys it. Create is the entry point; the constructor places the number and re-sorts all such
 * numbers on the overlay layer by x, and the coroutine chain ends by calling Destroy.
 */
using System.Collections;
using UniLinq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using pumpkin.display;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
    public class ActualDNGDisplay
    {
        NumberDisplay actualDisp;
        float initX, initY;

        public ActualDNGDisplay(UnityEngine.Vector2 loc, HpBar hpbar, int dmg,
            PlayerType type)
        {
            actualDisp = NumberDisplay.Create(LinkageSWF.BATTLE_HP_BAR, NumberStyle.RED126, Align.CENTER, 0.8f);
            actualDisp.Size = 84;
            // Negated for display, e.g. dmg 120 shows -120.
            actualDisp.Num = -dmg;
            actualDisp.x = loc.x;
            actualDisp.name = "actualDisp";

            // The offset from the bar is -60 for the player and +15 for the opponent, in the bar
            // parent's coordinates.
            var heightU = type == PlayerType.PLAYER ? hpbar.y - 60 : hpbar.y + 15;

            var hpLoc = hpbar.parent.localToGlobal(new UnityEngine.Vector2(0, heightU));
            actualDisp.y = hpLoc.y;
            // Every "actualDisp" on the overlay, including this new one, is removed and re-added
            // in ascending x order, so their draw order follows x.
            var list = UniSWFUtils.GetLayer(Layer.OVERLAY).getAllChildren<DisplayObject>()
                .Where(disp => disp.name == "actualDisp").ToList();
            list.Add(actualDisp);
            list.Sort((a, b) =>
            {
                if (a.x == b.x){ return 0; }
                if (a.x < b.x){ return -1; }
                return 1;
            });
            list.ForEach(disp =>
            {
                UniSWFUtils.RemoveFromDisplayList(disp);
                UniSWFUtils.AddToDisplayList(disp, true, Layer.OVERLAY);
            });

            // The start position is saved after clamping to the stage, so the shake moves around
            // the clamped point.
            actualDisp.ForceInStageRect();
            initX = actualDisp.x;
            initY = actualDisp.y;
        }

        public static void Create(UnityEngine.Vector2 loc, HpBar hpbar, int dmg, PlayerType type)
        {
            var disp = new ActualDNGDisplay(loc, hpbar, dmg, type);

            UnityUtils.StartCoroutine(Routine2.Serial(
                Routine2.Parallel(
                    disp.Show(),
                    disp.Hide()
                ),
                Routine2.Func(disp.Destroy))
            );
        }

        IEnumerator Show()
        {
            const float A = 2;
            var t = 0f;
            var strength = A;

            // The strength starts at 2 and drops by 0.05 per frame, so the shake lasts about 40
            // frames. With t stepping by 1.57, cos moves roughly through 1, 0, -1, 0, and the x
            // offset stays between 0 and twice the strength. The loop also stops once Destroy has
            // nulled the display.
            while (strength > 0 && actualDisp != null)
            {
                actualDisp.x = initX + UnityEngine.Mathf.Cos(t) * strength + strength;
                actualDisp.y = initY + UnityEngine.Mathf.Cos(t + 0.2f) * strength;
                strength -= 0.05f;
                t += 1.57f;
                yield return null;
            }
        }

        IEnumerator Hide()
        {
            // Fades the alpha from 1 to 0 while Show shakes the number.
            return Tween.Create(1, 0, 0.4f, 0.7f, Easing.easeInOutExpo)
                .OnUpdate((v) =>
                {
                    actualDisp.alpha = v;
                })
                .ToRoutine();
        }

        void Destroy()
        {
            actualDisp.Destroy();
            actualDisp = null;
        }
    }
}
