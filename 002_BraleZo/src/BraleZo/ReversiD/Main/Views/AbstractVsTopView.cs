/*
 * Base view for top screens that redraw menu highlights when MenuHighlightScheduler raises an
 * event. A subclass calls RegisterMenuHighlightEvent and overrides CheckMenuHighlights. Destroy
 * unsubscribes. A helper pins a LiliaIcon near a button's right edge.
 */
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Views
{
    public class AbstractVsTopView : AppDisplayObjectContainer
    {
        public AbstractVsTopView()
            :base()
        {
        }
        
        public override void Destroy()
        {
            UnregisterMenuHighlightEvent();
            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
        }
        
        protected void RegisterMenuHighlightEvent()
        {
            MenuHighlightScheduler.RegisterEvent(OnMenuHighlightEvent);
            // Runs the check once right away, so highlights reflect the current state before any
            // event arrives.
            CheckMenuHighlights();
        }
        
        protected void UnregisterMenuHighlightEvent()
        {
            MenuHighlightScheduler.UnregisterEvent(OnMenuHighlightEvent);
        }

        protected virtual void CheckMenuHighlights()
        {
        }

        protected void AddLiliaIconToButton(DisplayObjectContainer target, float iconY = 26.0f)
        {
            LiliaIcon li_mc  = new LiliaIcon();
            // Places the icon 60 units left of the target's right edge, at the given height.
            li_mc.x = target.width - 60;
            li_mc.y = iconY;
            target.addChild(li_mc);
        }

        private void OnMenuHighlightEvent(object sender, MenuHighlightEventArgs args)
        {
            CheckMenuHighlights();
        }
    }
}
