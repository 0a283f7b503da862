/*
 * Shows a tutorial panel for whatever status bit is passed in. It finishes either when the panel
 * reports done or when the hardware back key is pressed. Create places it in the given container
 * with a default panel delay of 0.5, and Appear loads the bundles, adds the panel and only then
 * registers the back handler. Both finishing paths go through the private Progress overload, which
 * saves the status bit and then calls Complete. The completion closure destroys the controller
 * before invoking the caller's callback.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Views.Tutorial;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Services;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
  public class TutorialPanelViewController : AbstractTutorialController
  {
    private TutorialPanelView mPanel_mc;
    private float mDelay;

    private TutorialPanelViewController(DisplayObjectContainer container, TutorialStatusBit statusBit, float delay, Action completeCallback) : base(container, statusBit, completeCallback)
    {
      this.mDelay = delay;
    }

    public static TutorialPanelViewController Create(DisplayObjectContainer container, TutorialStatusBit bit, Action completeCallback, float delay = 0.5f)
    {
      TutorialPanelViewController controller = null;
      controller = new TutorialPanelViewController(container, bit, delay, () =>
      {
        controller.Destroy();
        controller = null;

        if (completeCallback != null)
        {
          completeCallback();
        }
      });
      controller.Appear(true);
      return controller;
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);
      this.LoadTutorialBundles(() =>
      {
        this.AddView();
        // The back key is only honoured once the panel exists.
        HardKeyInputService.Instance.RegisterBackEvent(this.OnHardKeyBackEvent);
      });
    }

    public override void Disappear(bool animated)
    {
      base.Disappear(animated);
      this.RemoveView();
    }

    public override void Destroy()
    {
      this.RemoveView();
      // Unregistering here as well covers a controller destroyed before Progress ever ran.
      HardKeyInputService.Instance.UnregisterBackEvent(this.OnHardKeyBackEvent);
      base.Destroy();
    }

    private void AddView()
    {
      this.mPanel_mc = new TutorialPanelView(mStatusBit, mDelay, () => 
      {
        this.Progress();
      });

      this.mView_mc.addChild(this.mPanel_mc);
    }

    private void RemoveView()
    {
      if (this.mPanel_mc != null)
      {
        this.mView_mc.removeChild(this.mPanel_mc);
        this.mPanel_mc.Destroy();
        this.mPanel_mc = null;
      }
    }

    private void Progress()
    {
      // The back handler is removed before the request, so the key cannot start a second progress
      // while the first is pending.
      HardKeyInputService.Instance.UnregisterBackEvent(this.OnHardKeyBackEvent);

      this.Progress((progress) => 
      {
        this.Complete();
      });
    }

    private void OnHardKeyBackEvent(object sender, HardKeyBackEventArgs args)
    {
      this.Progress();
    }
  }
}
