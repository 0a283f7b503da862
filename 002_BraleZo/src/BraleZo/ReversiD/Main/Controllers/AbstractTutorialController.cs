/*
 * Base class for tutorial overlays. It holds a tutorial status bit and a completion callback,
 * loads the tutorial asset bundles with the stage locked, and reports progress to the user
 * service. A subclass calls LoadTutorialBundles from Appear and builds its view in the after
 * callback. It calls Progress when the view reports it is done, and Complete from the progress
 * callback. The stage stays locked while each asynchronous step is pending, and a failed API call
 * shows an alert instead of halting the flow.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
  public abstract class AbstractTutorialController : AppViewController, ITutorialController
  {
    private Action mCompleteCallback;
    protected string mTutorialStatusValue;
    protected TutorialStatusBit mStatusBit;

    public AbstractTutorialController(DisplayObjectContainer container, TutorialStatusBit statusBit, Action completeCallback) : base(container)
    {
      this.mStatusBit = statusBit;
      this.mCompleteCallback = completeCallback;
      // This value is sent with mStatusBit to ProgressTutorialStatus. Subclasses can change it
      // because the field is protected.
      this.mTutorialStatusValue = "1";
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);
    }
		
    public override void Destroy()
    {
      base.Destroy();
    }

    protected void LoadTutorialBundles(Action after, Action before = null)
    {
      this.LoadSwfBundles(() =>
      {
        ApplicationUtils.LockStage(this.mContainer_mc.stage, false, false, false);

        if (before != null)
        {
          before();
        }
      }, () =>
      {
        ApplicationUtils.UnlockStage(this.mContainer_mc.stage);
        after();
      }, new string[][] { LinkageSWF.TUTORIAL, LinkageSWF.FIRST_PLAY });
    }

    protected void Progress(Action<ImmutableTutorialProgressModel> callback = null)
    {
      ApplicationUtils.LockStage(this.mContainer_mc.stage, true, true, false);
      // On failure the API error alert is shown. Once the alert is dismissed, callback receives
      // null, so callers that ignore the argument still go on to finish the tutorial.
      UserManager.Instance.ProgressTutorialStatus(this.mStatusBit, this.mTutorialStatusValue, (progress) => 
      {
        ApplicationUtils.UnlockStage(this.mContainer_mc.stage);

        if (callback != null)
        {
          callback(progress);
        }
      }, (apiError) =>
      {
        ApplicationUtils.UnlockStage(this.mContainer_mc.stage);

        AlertsFactory.CreateAPIError(mContainer_mc, apiError, (alert, index) =>
        {
          if (callback != null)
          {
            callback(null);
          }
        });
      });
    }

    protected void Complete()
    {
      if (this.mCompleteCallback != null)
      {
        this.mCompleteCallback();
      }
    }
  }
}
