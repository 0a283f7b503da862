/*
 * Wires the battle top menu's buttons to callbacks and switches their child icons and badges from
 * top-screen data. Setup looks the buttons up by child name and keeps them for the other methods,
 * so it must run before ActivateLiliaNavButton or UpdateIcons. UpdateIcons turns named children
 * such as "Lilia", "Event", "NewIcon" and "HighlightParticle" on or off. It takes the flags from
 * LiliaNavHelper, the user summary, the given ImmutableTopInfoModel and MenuHighlightScheduler,
 * and it also fills the numeric badges. A child that a button lacks is skipped without any
 * message.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using BraleZo.ReversiD.UGUI;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using UnityEngine.UI;

namespace BraleZo.ReversiD.Main.Views.Battle {
    /**
	 * バトルトップのメニュービュー
	 */
    public class BattleTopMenuView : UGUIView
    {
        #region [Variables]
        private Button mNewsButton;
        private Button mChannelButton;
        private Button mGiftboxButton;
        private Button mMissionButton;
        private Button mVSCPUButton;
        private Button mVSPlayerButton;
        /// <summary>
        /// Held only as a Transform because UpdateFavoriteTutorial changes nothing but its active
        /// state.
        /// </summary>
        private Transform mCharaDescriptionButton;
        #endregion

        #region [Methods]
        /**
		 * セットアップ
		 * @param newsSelectCallback 最近の動き選択時のコールバック
		 * @param channelSelectCallback チャンネル選択時のコールバック
		 * @param giftBoxSelectCallback プレゼントボックス選択時のコールバック
		 * @param missionSelectCallback ミッション選択時のコールバック
		 * @param vsCPUSelectCallback VSCPU選択時のコールバック
		 * @param vsPlayerSelectCallback Vsプレイヤー選択時のコールバック
		 */
        public void Setup(
            UnityAction newsSelectCallback,
            UnityAction channelSelectCallback,
            UnityAction giftBoxSelectCallback,
            UnityAction missionSelectCallback,
            UnityAction vsCPUSelectCallback,
            UnityAction vsPlayerSelectCallback
        ) {
            base.Setup();

            mNewsButton = GetChildByName<Button>( "NewsButton" );
            // With a null callback the button gets no listener, but it is still looked up, so
            // UpdateIcons can still reach it.
            if ( newsSelectCallback != null )
            {
                mNewsButton.onClick.AddListener( newsSelectCallback );
            }

            mChannelButton = GetChildByName<Button>( "ChannelButton" );
            if ( channelSelectCallback != null )
            {
                mChannelButton.onClick.AddListener( channelSelectCallback );
            }

            mGiftboxButton = GetChildByName<Button>( "GiftboxButton" );
            if ( giftBoxSelectCallback != null )
            {
                mGiftboxButton.onClick.AddListener( giftBoxSelectCallback );
            }

            mMissionButton = GetChildByName<Button>( "MissionButton" );
            if ( missionSelectCallback != null )
            {
                mMissionButton.onClick.AddListener( missionSelectCallback );
            }

            mVSCPUButton = GetChildByName<Button>( "VSCPUButton" );
            if ( vsCPUSelectCallback != null )
            {
                mVSCPUButton.onClick.AddListener( vsCPUSelectCallback );
            }

            mVSPlayerButton = GetChildByName<Button>( "VSPlayerButton" );
            if ( vsPlayerSelectCallback != null )
            {
                mVSPlayerButton.onClick.AddListener( vsPlayerSelectCallback );
            }

            mCharaDescriptionButton = GetChildByName<Transform>( "CharaDescription" );
        }
        /// <summary>
        /// リリィナビボタンを有効化する
        /// </summary>
        /// <param name="liliaNavSelectCallback">リリィナビ決定時のコールバック</param>
        public void ActivateLiliaNavButton(UnityAction liliaNavSelectCallback)
        {
            // デフォルトでアクティブになっている下部中段のミッションボタンを非アクティブにする
            mMissionButton.gameObject.SetActive(false);
            // デフォルトで非アクティブになっているリリィナビボタンをアクティブにして
            var liliaNavButton = GetChildByName<Button>("LiliaNavButton");
            // The Lilia nav button takes the mission button's place. UpdateIcons still sets the
            // hidden mission button's NewIcon and Badge afterwards.
            liliaNavButton.gameObject.SetActive(true);
            // リリィナビボタンにコールバックを登録する
            if (liliaNavSelectCallback != null)
            {
                liliaNavButton.onClick.AddListener(liliaNavSelectCallback);
            }
        }

        /// <summary>
        /// ボタンのアイコンを更新
        /// </summary>
        /// <param name="topInfo">トップ画面情報</param>
        public void UpdateIcons(ImmutableTopInfoModel topInfo)
        {
            // リリィアイコン
            {
                // The VS CPU button's Lilia icon follows only the quest bit.
                var isActive = LiliaNavHelper.RequiredLiliaIconAt( LiliaStatusBit.QUEST );
                UpdateIcon( mVSCPUButton, "Lilia", isActive );
            }

            {
                // Any one of these three bits shows the Lilia icon on the VS player button.
                var isActive =
                    LiliaNavHelper.RequiredLiliaIconAt( LiliaStatusBit.QUICK_BATTLE ) ||
                    LiliaNavHelper.RequiredLiliaIconAt( LiliaStatusBit.DAIRY_COLOSSEUM ) ||
                    LiliaNavHelper.RequiredLiliaIconAt( LiliaStatusBit.CLASSMATCH );

                UpdateIcon( mVSPlayerButton, "Lilia", isActive );
                // The Event icon shows only when the Lilia icon is off and a PvP campaign exists,
                // so the two never show together. For example, with the quick battle bit set and a
                // campaign running, only Lilia shows.
                UpdateIcon( mVSPlayerButton, "Event", !isActive && topInfo.ExistsPvPCampaign );
            }

            // 新着バッジ
            {
                // The news and channel flags come from the user summary, not from topInfo.
                var isActive = UserManager.Instance.User.Summary.NewsUpdate;
                UpdateIcon(mNewsButton, "NewIcon", isActive);
            }
            {
                var isActive = UserManager.Instance.User.Summary.ReversiChannelUpdate;
                UpdateIcon(mChannelButton, "NewIcon", isActive);
            }
            {
                UpdateIcon(mGiftboxButton, "NewIcon", topInfo.GiftBoxInfo.IsNew);
                // The gift box and mission buttons both take their new flag and their badge count
                // from topInfo.
                UpdateBadge(mGiftboxButton, topInfo.GiftBoxInfo.Badge);
            }
            {
                UpdateIcon(mMissionButton, "NewIcon", topInfo.MissionInfo.IsNew);
                UpdateBadge(mMissionButton, topInfo.MissionInfo.Badge);
            }

            // きどうアイコン
            UpdateIcon(mVSCPUButton, "HighlightParticle", MenuHighlightScheduler.VsCpuEnabled);
            UpdateIcon(mVSPlayerButton, "HighlightParticle", MenuHighlightScheduler.VsPlayerEnabled);
        }

        /// <summary>
        /// お気に入りチュートリアルの更新
        /// </summary>
        /// <param name="isActive">true: 有効 false: 無効</param>
        public void UpdateFavoriteTutorial(bool isActive = true)
        {
            if (mCharaDescriptionButton != null)
            {
                mCharaDescriptionButton.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// アイコンの更新
        /// </summary>
        /// <param name="view">対象のビュー</param>
        /// <param name="iconName">アイコンの名前</param>
        /// <param name="isActive">true: アクティブ false: 非アクティブ</param>
        private static void UpdateIcon(Component view, string iconName, bool isActive)
        {
            // transform.Find matches a direct child by name, or a slash-separated path, so each
            // icon must carry exactly the name given here.
            var iconTrans = view.transform.Find(iconName);
            if (iconTrans != null)
            {
                iconTrans.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// 数字で表記するアイコンの更新
        /// </summary>
        /// <param name="view">対象のビュー</param>
        /// <param name="num">数字</param>
        private void UpdateBadge(Component view, int num)
        {
            var badgeTrans = view.transform.Find("Badge");
            if (badgeTrans != null)
            {
                // A count of zero or less hides the badge; a count of 3 shows it with the text
                // "3".
                var isAchieved = num > 0;
                badgeTrans.gameObject.SetActive(isAchieved);

                if (isAchieved)
                {
                    var container = badgeTrans.GetComponent<PrefabContainer>();
                    // Instantiates the badge content when needed before the text lookup, so the
                    // text component exists the first time a count is shown.
                    container.InstantiateIfRequired();

                    // Passing true includes inactive children, so the text is found even when its
                    // object is switched off.
                    var badgeText = badgeTrans.GetComponentInChildren<TextMeshProUGUI>(true);
                    if (badgeText != null)
                    {
                        badgeText.text = num.ToString();
                    }
                }
            }
        }
        #endregion
    }
}
