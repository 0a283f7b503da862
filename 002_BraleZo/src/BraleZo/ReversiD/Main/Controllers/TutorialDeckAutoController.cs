/*
 * Runs the automatic deck tutorial as a modal overlay. Create builds the controller on the modal
 * layer and shows it at once, and Appear loads the tutorial bundles before adding a view that
 * highlights the given auto button rectangle. When that view reports completion, the DECK_AUTO bit
 * is saved through Progress, and Complete follows. The completion closure given to the base
 * destroys the controller before calling the caller's callback, so the caller never destroys it.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Views.Tutorial;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
  public class TutorialDeckAutoController : AbstractTutorialController
  {
    private TutorialDeckAutoView mDeck_mc;
    private Rect mAutoButtonRect;

    private TutorialDeckAutoController(DisplayObjectContainer container, Rect autoButtonRect, Action completeCallback) : base(container, TutorialStatusBit.DECK_AUTO, completeCallback)
    {
      this.mAutoButtonRect = autoButtonRect;
    }

    public static TutorialDeckAutoController Create(DisplayObjectContainer container, Rect autoButtonRect, Action completeCallback = null)
    {
      TutorialDeckAutoController controller = null;
      // controller is declared first so the completion closure can refer to it. The closure only
      // runs later, after the assignment.
      controller = new TutorialDeckAutoController(CameraHelper.ModalLayer, autoButtonRect, () =>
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
      });
    }

    public override void Disappear(bool animated)
    {
      base.Disappear(animated);

      this.RemoveView();
    }

    public override void Destroy()
    {
      // RemoveView does nothing once the view is already gone, so Disappear followed by Destroy is
      // harmless.
      this.RemoveView();
      base.Destroy();
    }

    private void AddView()
    {
      this.mDeck_mc = new TutorialDeckAutoView(mAutoButtonRect, () => 
      {
        this.Progress((progress) => 
        {
          this.Complete();
        });
      });

      this.mView_mc.addChild(this.mDeck_mc);
    }

    private void RemoveView()
    {
      if (this.mDeck_mc != null)
      {
        this.mView_mc.removeChild(this.mDeck_mc);
        this.mDeck_mc.Destroy();
        this.mDeck_mc = null;
      }
    }
  }
}
