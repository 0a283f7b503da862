using System;
using System.Reflection;
using UnityEngine;

namespace ReversiD.Tests
{
    // Objects that the game makes once for its process and keeps through its scene loads. The engine's reset
    // between runs in this test process (as no process of the game has) destroys them: they live again.
    public static class ProcessObjects
    {
        // UIButton's one GameObject, for its buttons' touch trackers.
        public static void ReviveUIButtons()
        {
            var buttons = typeof(BraleZo.ReversiD.UIControls.UIButton).GetField("mGameObject", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            typeof(UnityEngine.Object).GetField("mDestroyed", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(buttons, false);
        }

        // The game's tween engine (its static constructor makes it): made again as that constructor makes it.
        public static void ReviveTweenEngine()
        {
            var engine = typeof(BraleZo.ReversiD.Utils.Tween).GetNestedType("TweenEngine", BindingFlags.NonPublic);
            var instance = engine.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(engine.TypeHandle);
            if (((UnityEngine.Object)instance.GetValue(null)) == null)
            {
                instance.SetValue(null, null);
                var tweens = new GameObject("_twnEngine_").AddComponent(engine);
                instance.SetValue(null, tweens);
                var list = engine.GetField("tweens", BindingFlags.NonPublic | BindingFlags.Instance);
                list.SetValue(tweens, Activator.CreateInstance(list.FieldType));
            }
        }
    }
}
