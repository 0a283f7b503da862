/*
 * Builds the stamp picker panel in a fixed 1024 by 1536 layout space: a gradient background, the
 * stamp set view and a close button. All three are placed against a bottom edge computed from the
 * real screen aspect. The panel starts one layout height below its rest spot, and Show and Hide
 * slide it in and out, stopping any slide still running. Stamp picks and close clicks go straight
 * to the callbacks passed in, and Update forwards stamp data to the inner set view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;


namespace BraleZo.ReversiD.Views.Stamp
{
    public class BattleStampSetView : AppDisplayObjectContainer
    {
        private StampSetView mStampSetView;
        private Action<int[], IStamp> mSelectedCallback;
        private Action<UIButton> mCloseCallBack;
        private UIButton mStampCloseButton;
        private readonly float SCREEN_WIDTH = 1024;
        private readonly float SCREEN_HEIGHT = 1536;

        private Tween twn;
        private float BOTTOM;

        public BattleStampSetView(Action<int[], IStamp> selectedCallback, Action<UIButton> closeCallBack)
        {
            mSelectedCallback = selectedCallback;
            mCloseCallBack = closeCallBack;

            width = SCREEN_WIDTH;
            height = SCREEN_HEIGHT;
            y = SCREEN_HEIGHT;

            float heightRate = (float)Screen.height / (float)Screen.width;
            // The bottom edge in layout units follows the device aspect; for example, a 1080 by
            // 1920 screen gives 1024 × 1.777… ≈ 1820.
            BOTTOM = SCREEN_WIDTH * heightRate;
            AddChildren();
        }

        private void AddChildren()
        {
            var background = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CHAT_UI, "BgGradation");
            background.width = SCREEN_WIDTH;
            background.y = BOTTOM;
            addChild(background);

            mStampSetView = new StampSetView(mSelectedCallback);
            mStampSetView.x = (SCREEN_WIDTH - mStampSetView.width) * 0.5f;
            // The set view sits on the bottom edge, shifted 13 down.
            mStampSetView.y = BOTTOM - mStampSetView.height + 13;
            addChild(mStampSetView);
            mStampSetView.TabIndex = 0;

            var chatCloseButton = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CHAT_UI, "CloseStampMenuButton");
            // The close button is inset from the right by the same margin the set view leaves on
            // the left, less half its width and another 13, and placed above the set view.
            chatCloseButton.x = SCREEN_WIDTH - mStampSetView.x - chatCloseButton.width * 0.5f - 13;
            chatCloseButton.y = mStampSetView.y - mStampSetView.height - chatCloseButton.height * 0.5f + 6;
            addChild(chatCloseButton);

            // The button gets the close callback directly. Its pressed colour equals its default,
            // so pressing shows no colour change.
            mStampCloseButton = new UIButton(chatCloseButton, mCloseCallBack);
            mStampCloseButton.EnabledFrame = false;
            mStampCloseButton.PressedColor = mStampCloseButton.DefaultColor;
        }

        private void OnCloseButton(UIButton button)
        {
            if(mCloseCallBack != null) mCloseCallBack(button);
        }

        public void Update(List<IStamp> stampList, int setCount0, int setCount1)
        {
            mStampSetView.Update(stampList, setCount0, setCount1);
        }

        public IEnumerator Show()
        {
            visible = true;

            // Stopping the previous tween keeps a Show and a Hide from both driving y.
            if (twn != null) twn.Stop();
            twn = Tween.Create(height, 0, 0.4f, 0, Easing.easeOutExpo)
            .OnUpdate(v => { y = v; })
            .OnComplete(() =>
            {
                // Listeners learn the palette is open only after the slide ends.
                TouchEventMediator.Instance.Listen(new TouchMessage(BattleUIEvent.FinishOpeningChatPallet));
            });

            return twn.ToRoutine();
        }

        public IEnumerator Hide()
        {
            if (twn != null) twn.Stop();
            // The panel is hidden only after the slide out finishes.
            twn = Tween.Create(0, height, 0.4f, 0, Easing.easeOutExpo)
            .OnUpdate(v => { y = v; })
            .OnComplete(() => { visible = false; });

            return twn.ToRoutine();
        }

        public void Destroy()
        {
            // The tween is stopped first so its callbacks no longer move or hide the panel.
            if (twn != null)
            {
                twn.Stop();
                twn = null;
            }

            if (mStampSetView != null)
            {
                mStampSetView.visible = false;
                mStampSetView.Destroy();
                mStampSetView = null;
            }

            if (mStampCloseButton != null)
            {
                mStampCloseButton.Visible = false;
                mStampCloseButton.Destroy();
                mStampCloseButton = null;
            }
        }
    }
}
