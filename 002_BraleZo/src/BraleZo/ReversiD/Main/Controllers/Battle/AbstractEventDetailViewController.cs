/*
 * Base class for event detail screens. It owns a banner header attached to the navigation bar and
 * the audio banks loaded for the event page. Appear reconnects PvP. Disappear and Destroy detach
 * the header, and Destroy also unloads any banks recorded by LoadAndPlayEventAudioIfRequired.
 * GetContentRect and GetHeaderBannerBottom read the header's shadow offset, so AddHeaderView must
 * have run before them. The two Validate methods return false and show an alert when the event is
 * not in session or the user lacks the required class stars.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
    public abstract class AbstractEventDetailViewController : AbstractBattleStepViewController
    {
        private EventBannerHeaderView mHeaderView_mc;
        /// <summary>
        /// Recorded by the audio coroutine and released in Destroy.
        /// </summary>
        private string[] mLoadedAudioBankNames;

        public AbstractEventDetailViewController(DisplayObjectContainer container, Content content, MutableBattleAreaModel area)
            : base(container)
        {
            this.Content = content;
            this.Title = "イベント詳細";
            // The area is always stored as a MutableBattleAreaModel here, which is what
            // UpdateBattleAreaModel's cast relies on.
            mArea = area;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // Reconnects the PvP connection that PushSelectDeckViewController drops.
            ConnectPvP();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            // Views are rebuilt on the next appearance through AddViews, which clears them first.
            RemoveViews();
        }

        public override void Destroy()
        {
            RemoveViews();
            if (mLoadedAudioBankNames != null)
            {
                // Banks are unloaded once, and the field is set to null so a second Destroy does
                // nothing.
                AudioUtils.UnloadBanks(mLoadedAudioBankNames);
                mLoadedAudioBankNames = null;
            }

            base.Destroy();
        }

        public override bool ProfileHeaderHidden()
        {
            return false;
        }

        protected virtual void AddViews()
        {
            // Clears first, so calling AddViews twice never leaves two headers.
            RemoveViews();

            AddHeaderView();
        }

        protected virtual void RemoveViews()
        {
            RemoveHeaderView();
        }

        protected Rect GetContentRect()
        {
            // Content starts under the navigation bar, minus the header's shadow overlap, plus the
            // profile header height.
            float top = GetHeaderBannerBottom();
            Rect rect = LayoutUtils.CalculateContentRect(top, LayoutUtils.TAB_BAR_H);
            return rect;
        }

        protected float GetHeaderBannerBottom()
        {
            // Dereferences mHeaderView_mc, so it requires that the header view exists.
            float top = NavigationController.NavigationBar.height - mHeaderView_mc.ShadowOffset + LayoutUtils.PROFILE_HEADER_H;
            return top;
        }

        protected void UpdateBattleAreaModel()
        {
            ((MutableBattleAreaModel)mArea).UpdateAll();
        }

        protected void AddHeaderView()
        {
            // Replaces any existing header so only one stays attached to the navigation bar.
            RemoveHeaderView();
            mHeaderView_mc = new EventBannerHeaderView(mArea);
            NavigationController.NavigationBar.addChild(mHeaderView_mc);
        }

        protected void RemoveHeaderView()
        {
            // The null check makes this call harmless when there is no header, which happens
            // because Disappear, Destroy and AddViews all call it.
            if (mHeaderView_mc != null)
            {
                mHeaderView_mc.Destroy();
                // The header's Destroy runs before it is detached from its parent.
                mHeaderView_mc.parent.removeChild(mHeaderView_mc);
                mHeaderView_mc = null;
            }
        }

        protected bool ValidateInSession()
        {
            bool validated = EventBattleHelper.IsEventInSessionNow(mArea);
            if (!validated)
            {
                // Tells the user the event has ended, using the area name, before returning false.
                AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, mArea.Name);
            }
            return validated;
        }

        protected bool ValidateNeedClassStar()
        {
            // Passes when the user's IncreaseStar is at least the area's NeedClassStar. For
            // example, 3 against 3 passes and 2 against 3 fails.
            bool validated = UserManager.Instance.User.ClassMatch.IncreaseStar >= mArea.NeedClassStar;
            if (!validated)
            {
                AlertsFactory.CreateShortClassStar(CameraHelper.AlertLayer, mArea.NeedClassName, (alert, index) => {
                    if (alert.IsSelectPositive)
                    {
                        // Only the positive choice jumps to the class-match top of the PvP tab;
                        // any other choice just closes the alert.
                        MainSceneHelper.SelectTab(TabContent.PVP_BATTLE, Content.CLASS_MATCH_TOP);
                    }
                });
            }
            return validated;
        }

        // ===========================================================
        // Methods (Task)
        // ===========================================================

        protected IEnumerator LoadAndPlayEventAudioIfRequired()
        {
            // Collects the banks for the page BGM and the stage-select click sound. Names with no
            // bank are skipped, and a bank shared by both is listed once.
            string[] audioNames = new string[] { mArea.EventPageBgm, mArea.StageSelectClick };

            string[] loadAudioBankNames;
            List<string> audioBankNames = new List<string>();
            int length = audioNames.Length;
            for (int i = 0; i < length; i++)
            {
                string audioBankName;
                if (AudioManager.TryGetAudioBankName(audioNames[i], out audioBankName))
                {
                    if (!audioBankNames.Contains(audioBankName))
                    {
                        audioBankNames.Add(audioBankName);
                    }
                }
            }

            loadAudioBankNames = audioBankNames.ToArray();
            // Recorded before loading starts, so Destroy unloads these banks even if loading fails
            // or the coroutine is stopped.
            mLoadedAudioBankNames = loadAudioBankNames;
            if (loadAudioBankNames.Length > 0)
            {
                AudioLoadBanksOperation loader = AudioUtils.LoadBanks(loadAudioBankNames);
                // Yields one frame at a time until the load operation stops asking to wait.
                while (loader.keepWaiting)
                {
                    yield return null;
                }
                // The BGM plays only when loading had no error and a BGM name is set. The click
                // sound is loaded but not played here.
                if (loader.error == null)
                {
                    if (!string.IsNullOrEmpty(mArea.EventPageBgm))
                    {
                        AudioUtils.PlayBGM(mArea.EventPageBgm);
                    }
                }
            }
            yield break;
        }
    }
}
