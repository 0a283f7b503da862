/*
 * Runs a base controller for panels that dim the screen. Appear adds a semi-transparent background
 * and Disappear removes it. Destroy also unregisters the hardware back-key handler and drops the
 * close callback. Subclasses call StartAppearTask, which loads the panel's SWF bundle, waits for
 * the main-battle audio bank, pauses for the configured delay, and only then builds the view
 * through AddView. Close lets a subclass fire the close callback at most once.
 */
using System;
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers
{

public abstract class AbstractLiliaNavPanelViewController : AppViewController, ILiliaNavViewController
{
    /// <summary>
    /// Seconds the appear sequence waits after assets load and before AddView runs.
    /// </summary>
    protected float mDelay;

    /// <summary>
    /// Invoked at most once by Close, and cleared by Destroy so a later Close does nothing.
    /// </summary>
    protected Action mCloseCallback;

    protected BackgroundView mBg_mc;

    protected AbstractLiliaNavPanelViewController(DisplayObjectContainer container, float delay, Action closeCallback) : base(container)
    {
        mDelay = delay;

        mCloseCallback = closeCallback;
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, Main.Models.INavigationOptions navigationOptions = null)
    {
        base.Appear(animated, destinationContent, navigationOptions);
        AddBackground();
    }

    public override void Disappear(bool animated)
    {
        base.Disappear(animated);
        // RemoveView's base version only removes the background, so overrides should call it to
        // keep the dim layer from leaking.
        RemoveView();
    }

    public override void Destroy()
    {
        // Unregistered here as well as in Close, so the handler is released even when the panel is
        // destroyed without closing.
        HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);
        RemoveView();
        mCloseCallback = null;
        base.Destroy();
    }

    /// <summary>
    /// Subclasses decide what the back key does, for example calling Close.
    /// </summary>
    protected abstract void OnHardKeyBackEvent(object sender, HardKeyBackEventArgs args);

    protected virtual void AddView()
    {
    }

    protected virtual void RemoveView()
    {
        RemoveBackground();
    }

    protected void StartAppearTask(Action completedAppearTask = null)
    {
        // The steps run in order, so AddView and the callback never run before the bundle and
        // audio bank are loaded and mDelay has passed.
        mAppearTask = Routine.Serial
        (
            LoadLiliaNavBundles(),
            AssetOperationManager.WaitForOperation(AudioUtils.LoadBank(AudioBankType.MAIN_BATTLE)),
            Routine2.Wait(mDelay),
            Routine2.Func(() =>
            {
                AddView();
                if (completedAppearTask != null)
                {
                    completedAppearTask();
                }
            })
        );
        UnityUtils.StartCoroutine(mAppearTask);
    }

    protected void LockStage()
    {
        ApplicationUtils.LockStage(mContainer_mc.stage, true, true, false);
    }

    protected void UnlockStage()
    {
        ApplicationUtils.UnlockStage(mContainer_mc.stage);
    }

    protected IEnumerator LoadLiliaNavBundles()
    {
        bool wait = true;
        // The second callback clears the flag, and the loop below yields one frame at a time until
        // it does.
        LoadSwfBundles(() => {}, () => wait = false, LinkageSWF.COMMON_LILIA_NAV);
        while (wait) yield return null;
    }

    protected void Close()
    {
        HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);

        if (mCloseCallback != null)
        {
            mCloseCallback();
            mCloseCallback = null;
        }
    }

    private void AddBackground()
    {
        // Removing first means a repeated Appear replaces the background instead of stacking a
        // second one.
        RemoveBackground();

        mBg_mc = new BackgroundView(0.6f, true);
        mView_mc.addChild(mBg_mc);
    }

    private void RemoveBackground()
    {
        if (mBg_mc != null)
        {
            mBg_mc.Destroy();
            mView_mc.removeChild(mBg_mc);
            mBg_mc = null;
        }
    }
}

} // namespace BraleZo.ReversiD.Main.Controllers
