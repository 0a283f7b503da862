/*
 * Plays the intro screen once and reports whether the player skipped it. Create builds the
 * controller, shows it right away and wraps the caller's callback so the controller destroys
 * itself after reporting. Appearing locks the main scene while the three intro bundles load, then
 * adds the intro view and unlocks. When the view finishes, Complete passes the skipped flag
 * through that wrapper.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Intro;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Controllers.Intro
{
public class IntroViewController : AppViewController
{
    private Action<bool> mCompleteCallback;

    private IntroView mIntroView_mc;

    private IntroViewController(DisplayObjectContainer container, Action<bool> callback) : base(container)
    {
        mCompleteCallback = callback;
    }

    public static IntroViewController Create(DisplayObjectContainer container, Action<bool> callback)
    {
        // Declared before assignment so the lambda can capture the variable and destroy the
        // controller it belongs to.
        IntroViewController controller = null;
        controller = new IntroViewController(container, skipped =>
        {
            if (callback != null)
            {
                // The caller is notified before the controller is torn down, so it still sees a
                // live controller during its callback.
                callback(skipped);
            }
            controller.Destroy();
            controller = null;
        });
        // Appear runs inside Create, so callers get a controller whose asset loading has already
        // started.
        controller.Appear(true);
        return controller;
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
        base.Appear(animated, destinationContent, navigationOptions);
        StartAppearTask();
    }

    public override void Disappear(bool animated)
    {
        base.Disappear(animated);
    }

    public override void Destroy()
    {
        RemoveIntroView();
        mCompleteCallback = null;

        base.Destroy();
    }

    private void StartAppearTask()
    {
        // Input stays locked until the bundles are loaded and the intro view is added.
        MainScene.Instance.Lock(true);

        mAppearTask = Routine.Serial
        (
            LoadSwfBundles
            (
                LinkageSWF.INTRO,
                LinkageSWF.INTRO_TEXT,
                LinkageSWF.INTRO_BG
            ),
            Routine.Func(() =>
            {
                AddIntroView();
                // The unlock follows AddIntroView, so the scene is unlocked only once the view
                // exists.
                MainScene.Instance.Unlock();
            })
        );
        UnityUtils.StartCoroutine(mAppearTask);
    }

    #region IntroView

    private void AddIntroView()
    {
        mIntroView_mc = new IntroView
        (
            skipped =>
            {
                Complete(skipped);
            }
        );
        mView_mc.addChild(mIntroView_mc);
    }

    private void RemoveIntroView()
    {
        if (mIntroView_mc != null)
        {
            mIntroView_mc.Destroy();
            mView_mc.removeChild(mIntroView_mc);
        }
        // Cleared outside the check so the field ends up null even if it was never set.
        mIntroView_mc = null;
    }

    #endregion

    private void Complete(bool skipped)
    {
        // The null check covers completion after Destroy, which clears the callback.
        if (mCompleteCallback != null)
        {
            mCompleteCallback(skipped);
        }
    }
}

} // namespace BraleZo.ReversiD.Main.Controllers.Intro
