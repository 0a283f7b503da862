/*
 * Runs the deck leader tutorial as a modal overlay. Create builds the controller on the modal
 * layer and shows it immediately, and Appear loads the tutorial bundles before adding a view built
 * from the leader and deck rectangles. When the view reports completion, the DECK_LEADER bit is
 * saved through Progress, and Complete follows. The completion closure given to the base destroys
 * the controller before the caller's callback runs, so the caller never destroys it.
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
  public class TutorialDeckController : AbstractTutorialController
  {
    private Rect mLeaderRect;
    private Rect mDeckRect;
    private TutorialDeckView mDeck_mc;

    private TutorialDeckController(DisplayObjectContainer container, Rect leaderRect, Rect deckRect, Action completeCallback) : base(container, TutorialStatusBit.DECK_LEADER, completeCallback)
    {
      this.mLeaderRect = leaderRect;
      this.mDeckRect = deckRect;
    }

    public static TutorialDeckController Create(DisplayObjectContainer container, Rect leaderRect, Rect deckRect, Action completeCallback)
    {
      TutorialDeckController controller = null;
      // controller is declared first so the completion closure can refer to it. The closure only
      // runs later, after the assignment.
      controller = new TutorialDeckController(CameraHelper.ModalLayer, leaderRect, deckRect, () =>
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
      this.RemoveView();
      base.Destroy();
    }

    private void AddView()
    {
      this.mDeck_mc = new TutorialDeckView(mLeaderRect, mDeckRect, () => 
      {
        this.Progress((progress) => 
        {
          // Complete runs even when progress is null after an API error alert, so the tutorial
          // always finishes.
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
