/*
 * Builds and animates the battle chat palette from a SWF asset. The constructor wraps the asset's
 * tab buttons in ChatTab and its "thumb" children in Thumbnail. Create places the palette at the
 * bottom centre of the screen, SwitchTab highlights one tab and loads word frames into the
 * thumbnails, and Show and Hide slide the palette with a tween and report completion through
 * TouchEventMediator. ChatTab and Thumbnail are thin wrappers that switch their asset's frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Common;
using pumpkin.events;
using BraleZo.ReversiD.Utils;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Chat
{
    public class ChatUI : pumpkin.display.MovieClip
    {
        List<ChatTab> btns;
        List<Thumbnail> thumbnails;
        Tween twn;
        public ChatUI(pumpkin.display.MovieClip asset, Env env)
        {
            this.addChild(asset);
            var bg = asset.getChildByName<pumpkin.display.MovieClip>("bg");
            // The Env value is cast to a frame number, so each environment selects its own
            // background frame; ChatTab does the same for its asset.
            bg.gotoAndStop((int)env);

            var btnContainer = asset.getChildByName<pumpkin.display.MovieClip>("btns");

            btns = UniSWFUtils
                .getAllChildren<pumpkin.display.MovieClip>(btnContainer)
                .Select((mc, i) => {
                    var btn = new ChatTab(mc, env);
                    // Tabs are named after ChatCategory values by position: the first child
                    // becomes (ChatCategory)1 and the second (ChatCategory)2, unless the child is
                    // named "close". SwitchTab later finds tabs by this name.
                    btn.name = mc.name == "close" ? "close" : ((ChatCategory)(++i)).ToString();
                    btnContainer.addChild(btn);
                    return btn;
                })
                .ToList();

            thumbnails = UniSWFUtils
                .GetAllChildrenByName<pumpkin.display.MovieClip>(asset, "thumb")
                .Select((mc, i) =>
                {
                    var thumb = new Thumbnail(mc);
                    // Names run thumb0, thumb1 and so on, in the order the asset's "thumb"
                    // children are returned.
                    thumb.name = "thumb" + i;
                    addChild(thumb);
                    return thumb;
                })
                .ToList();

            this.visible = false;
        }

        public static ChatUI Create(Env env)
        {
            var chatUI = new ChatUI(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CHAT_UI, "chatUI"), env);
            chatUI.x = Screen.width / 2;
            chatUI.y = (float)Screen.height;
            chatUI.name = "chatUI";
            return chatUI;
        }

        public void SwitchTab(ChatCategory tab, List<string> chatWords)
        {
            ChatTab selected = btns.FirstOrDefault(btn => btn.name == tab.ToString());
            // With no tab named after the category nothing changes, not even the thumbnails.
            if (selected == null) return;

            btns.ForEach(btn => btn.Highlight = btn == selected);
            selected.Tap();
            // All thumbnails are cleared first, so slots beyond the word count stay empty. Word i
            // goes to thumbnail i, so the list is expected to hold no more words than there are
            // thumbnails.
            thumbnails.ForEach(thumb => thumb.Update(string.Empty));
            int i = 0;
            chatWords.ForEach(s =>
            {
                thumbnails[i++].Update(s.ToLower());
            });
        }

        public void Reset()
        {
            UniSWFUtils.RemoveFromDisplayList(this);
        }

        public IEnumerator Show()
        {
            Overlay2DCamera.AddToDisplayList(this);
            this.visible = true;
            this.y = Screen.height + this.height;
            // Stopping the previous tween keeps two tweens from writing y at once when Show and
            // Hide overlap.
            if (twn != null) twn.Stop();
            // The tween value is an offset added to Screen.height. With height 300, y runs from
            // Screen.height + 300 to Screen.height over 0.4 seconds.
            twn = Tween.Create(height, 0, 0.4f, 0f, Easing.easeOutExpo)
                .OnUpdate(v => this.y = Screen.height + v)
                .OnComplete(() => TouchEventMediator.Instance.Listen(new TouchMessage(BattleUIEvent.FinishOpeningChatPallet)));
            return twn.ToRoutine();
        }

        public void Hide()
        {
            if (twn != null) twn.Stop();
            twn = Tween.Create(0, height, 0.4f, 0f, Easing.easeOutExpo)
                .OnUpdate(v => this.y = Screen.height + v)
                .OnComplete(() => {
                    // Hiding, removal from the display list and the closing event wait until the
                    // slide finishes.
                    this.visible = false;
                    Reset();
                    TouchEventMediator.Instance.Listen(new TouchMessage(BattleUIEvent.FinishClosingChatPallet)); 
                });
            twn.Play();
        }
    }

    public class ChatTab : pumpkin.display.MovieClip
    {
        private readonly pumpkin.display.MovieClip child;

        public ChatTab(pumpkin.display.MovieClip asset, Env env)
        {
            // Takes touches as one object; its children are not hit separately.
            this.mouseEnabled = true;
            this.mouseChildrenEnabled = false;
            asset.gotoAndStop((int)env);
            this.addChild(asset);
            // The child at index 0 carries the highlight: frame 1 is normal and frame 2 is
            // highlighted.
            this.child = asset.getChildAt<pumpkin.display.MovieClip>(0);
            if (child != null) child.gotoAndStop(1);
        }

        public bool Highlight
        {
            set
            {
                if (this.child == null) return;
                child.gotoAndStop(!value ? 1 : 2);
            }
        }

        public void Tap()
        {
            // Moves the tab's y from 10 back to 0 over 0.2 seconds as tap feedback.
            Tween.Create(10f, 0f, 0.2f, 0f, Easing.easeOutExpo)
                .OnUpdate(v => y = v)
                .Play();
        }
    }

    public class Thumbnail : pumpkin.display.MovieClip
    {
        private readonly pumpkin.display.MovieClip _asset;

        public Thumbnail(pumpkin.display.MovieClip asset)
        {
            this._asset = asset;
            this.addChild(_asset);
            _asset.gotoAndStop(1);
            this.mouseEnabled = true;
            this.mouseChildrenEnabled = false;
        }

        public void Update(string frm)
        {
            this.name = frm;
            // Going to frame 1 first resets the clip before it jumps to the frame label given by
            // the word, and the name holds that same label.
            _asset.gotoAndStop(1);
            _asset.gotoAndStop(frm);
        }
    }
}
