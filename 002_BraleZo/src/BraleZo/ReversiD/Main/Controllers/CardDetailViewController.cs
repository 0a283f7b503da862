/*
 * Shows the detail screen for one card, using a single static CardDetailView that every controller
 * instance shares. Appear locks the stage and runs the subclass's RetrieveDetail coroutine. When
 * that finishes, it unlocks, attaches and fills the shared view, and registers for the hardware
 * back key. Disappear detaches the view and resets it for reuse. Tapping a skill swaps the
 * displayed card for its summoned card and keeps the first card in mSummonerCard; the back action
 * swaps it back. The power up, evolution and sale menu records where to navigate, then closes
 * through the close callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Main.Views.Tutorial;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Main.Controllers
{
    /// <summary>
    /// Each subclass sets mCardDetailType, and mEditable where needed, in its constructor. It also
    /// supplies RetrieveDetail, which must leave mDisplayCard and mFlavorText ready before the view
    /// is built.
    /// </summary>
    public abstract class CardDetailViewController : AppViewController, IHardKeyBackable
    {
        protected CardDetailType mCardDetailType;
        /// <summary>
        /// The card on screen. The retrieval requests replace it, and it is swapped with
        /// mSummonerCard while a summoned card is displayed.
        /// </summary>
        protected MutableCardModel mDisplayCard;
        /// <summary>
        /// Set only when showing a power-up result. While set, and while no summoned card is shown,
        /// the footer shows progress from this card.
        /// </summary>
        protected ImmutableCardModel mPowerUpBeforeCard;

        protected CardSpecialInfo mSpecialInfo;
        protected bool mEditable;

        protected string mFlavorText;
        protected System.Action<CardDetailViewController> mCloseCallback;
        private DeckValidator mDeckValidator;

        private DnSystem.DeAL.AudioEvent mVoiceAudioEvent;
        /// <summary>
        /// Non-null exactly while a summoned card is displayed. It holds the card whose skill was
        /// tapped so that BackToSummonerDetail can restore it.
        /// </summary>
        private MutableCardModel mSummonerCard;

        private FirstPlayGachaView mFirstGacha_mc;
        /// <summary>
        /// Static, so one view serves all card detail controllers and outlives each screen until
        /// ClearCache.
        /// </summary>
        protected static CardDetailView mDetailView_mc;

        /// <summary>
        /// While this is true, RemoveCardDetailView resets the shared view instead of destroying
        /// it, so Create allocates only once until ClearCache.
        /// </summary>
        private static readonly bool ENABLED_CACHE = true;

        // キャッシュをクリアし、シーン上からカード詳細が表示されないようにする際に呼ぶ
        public static void ClearCache()
        {
            if (mDetailView_mc != null)
            {
                mDetailView_mc.Destroy();
                mDetailView_mc = null;
            }
        }

        // シーン読み込み直後に書かないと最初のpushで死ぬ
        public static void Create()
        {
            if (mDetailView_mc == null)
            {
                mDetailView_mc = new CardDetailView();
            }
        }

        /// <summary>
        /// Read by whoever receives the close callback. The power-up and evolution choices set it
        /// together with WantsNavigateCardWhenClosed, and Destroy resets it to UNKNOWN.
        /// </summary>
        public Content WantsNavigateContentWhenClosed { get; private set; }
        public ImmutableCardModel WantsNavigateCardWhenClosed { get; private set; }
        /// <summary>
        /// Set after a confirmed sale so the caller can tell which card was sold.
        /// </summary>
        public ImmutableCardModel SaledCard { get; private set; }

        // 魂の詳細
        protected bool IsSummonedCardDisplay { get { return mSummonerCard != null; } }

        protected abstract IEnumerator RetrieveDetail();

        /// <summary>
        /// Returns true only when a pre-power-up card was supplied and the screen is not showing a
        /// summoned card. It becomes true again after BackToSummonerDetail if mPowerUpBeforeCard is
        /// still set.
        /// </summary>
        private bool PowerUpProgressRequired { get {
            if (IsSummonedCardDisplay) {
                return false;
            }
            if (mPowerUpBeforeCard == null) {
                return false;
            }
            return true;
        } }

        public CardDetailViewController(
            pumpkin.display.DisplayObjectContainer container,
            MutableCardModel card,
            CardSpecialInfo specialInfo,
            System.Action<CardDetailViewController> closeCallback
        ) : base(container)
        {
            mCloseCallback = closeCallback;
            mDisplayCard = card;
            mSpecialInfo = specialInfo;
        }

        /// <summary>
        /// Returns false once there is no container, so closing is not held back after teardown.
        /// </summary>
        private bool LockedStage { get {
            if (mContainer_mc == null) {
                return false;
            }
            return ApplicationUtils.LockedStage(mContainer_mc.stage);
        } }

        /// <summary>
        /// The card that the menu actions act on: the summoner while a summoned card is displayed,
        /// otherwise the displayed card.
        /// </summary>
        private ImmutableCardModel OriginalCard { get { return (mSummonerCard ?? mDisplayCard); } }

        public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear (animated, destinationContent, navigationOptions);
            // The base class runs first; the detail view is only added after retrieval completes.
            StartAppearTask();
		}
        
        public override void Disappear (bool animated)
     {
			base.Disappear (animated);
            RemoveCardDetailView();
		}

        public override void Destroy()
        {
            // A null container makes a repeated Destroy do nothing.
            if (mContainer_mc == null) {
                return;
            }
            // DisposeVoiceBundle reads mDisplayCard, so all teardown steps run before the card
            // references are cleared below.
            HardKeyInputService.Instance.UnregisterOneShot(this);
            StopVoice();
            DisposeVoiceBundle();
            RemoveFirstGachaView();
            RemoveCardDetailView();

            mDisplayCard = null;
            mSpecialInfo = null;
            mDeckValidator = null;
            WantsNavigateContentWhenClosed = Content.UNKNOWN;
            WantsNavigateCardWhenClosed = null;
            base.Destroy ();
            
        }

        public void SetDeckValidator(DeckValidator validator)
        {
            mDeckValidator = validator;
        }

        public void OnTapHardKeyBackButton()
        {
            CallCloseCallback();
        }

        /// <summary>
        /// Sends the reference document request and yields each frame until the success callback
        /// stores mFlavorText. On an API error, waiting stays true, so the coroutine keeps yielding
        /// and the alert's button closes the screen instead.
        /// </summary>
        protected IEnumerator RetriveCardBoxReferenceDoc(string cardId)
        {
            bool waiting = true;
            var api = new CardBoxReferenceDocAPI();
            api.RegisterCallback((sender, doc) => {
                mFlavorText = doc;
                waiting = false;
            }, (sender, apiError) => {
                ShowAPIErrorAlert(apiError);
            });

            api.Send(cardId);
            while (waiting) {
                yield return null;
            }
        }

        /// <summary>
        /// Replaces both the card and the flavor text with the server's copy for the current
        /// mDisplayCard. It waits frame by frame in the same way as RetriveCardBoxReferenceDoc.
        /// </summary>
        protected IEnumerator RetrieveCardBoxDetail()
        {
            bool waiting = true;
            var api = new CardBoxDetailAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, cardDetail) => {
                mDisplayCard = cardDetail.Card;
                mFlavorText = cardDetail.Document;
                waiting = false;
            }, (sender, apiError) => {
                    ShowAPIErrorAlert(apiError);
            });
            api.Send(mDisplayCard);
            while (waiting) {
                yield return null;
            }
        }

        protected void ShowAPIErrorAlert(APIError apiError)
        {
            // Unlocking comes first because CallCloseCallback returns early while the stage is
            // locked; without it, the alert's close button would not close the screen.
            UnlockStage();
            AlertsFactory.CreateAPIError (mContainer_mc, apiError,
                (alert, index) => {
                CallCloseCallback (false);
                },
            "閉じる");
        }
        private void StartAppearTask()
        {
            // The stage stays locked for the whole retrieval. The back key is registered only
            // after the view exists.
            LockStage();
            mAppearTask = Routine.Serial(RetrieveDetail(), Routine.Func(() => {
                UnlockStage();
                AddCardDetailView();
                HardKeyInputService.Instance.RegisterOneShot(this);
            }));
            UnityUtils.StartCoroutine(mAppearTask);
        }

        private void AddCardDetailView()
        {
            // Create rebuilds the shared view if ClearCache removed it. CheckCard runs after
            // ShowDetail because it updates the footer that ShowDetail just filled.
            Create();
            mView_mc.addChild(mDetailView_mc);
            ShowDetail();
            CheckCard();
        }

        private void PlayVoice()
        {
            if (mDisplayCard == null) {
                return;
            }
            // Works as a toggle: it starts the voice when none is playing or the last one has
            // finished, and otherwise stops the current one.
            if (mVoiceAudioEvent == null || mVoiceAudioEvent.PlayCompleted) {
                mVoiceAudioEvent = AudioUtils.PlayMainVoice(mDisplayCard.CharacterVoice);
            } else {
                StopVoice();
            }
        }

        private void StopVoice()
        {
            if (mVoiceAudioEvent != null) {
                mVoiceAudioEvent.Stop();
                mVoiceAudioEvent = null;
            }
        }

        private void DisposeVoiceBundle()
        {
            if (mDisplayCard != null) {
                AudioUtils.UnloadMainVoiceBank(mDisplayCard.CharacterVoice);
            }
        }

        private void RemoveCardDetailView()
        {
            // Returns early when the shared view was cleared or this controller has no view to
            // detach from.
            if (mDetailView_mc == null || mView_mc == null) {
                return;
            }
            mView_mc.removeChild(mDetailView_mc);
            if (ENABLED_CACHE)
            {
                mDetailView_mc.Reset();
            }
            else
            {
                mDetailView_mc.Destroy();
                mDetailView_mc = null;
            }
        }

        private IEnumerator LoadVoiceIfRequired()
        {
            // Only cards with HasRichVoice load a voice bank. A load error ends the coroutine
            // before playback and before the actor button material is loaded.
            if (mDisplayCard == null || !mDisplayCard.HasRichVoice) {
                yield break;
            }

            AudioLoadBankOperation voiceReq = AudioUtils.LoadMainVoiceBank(mDisplayCard.CharacterVoice);
            yield return voiceReq;
            if (voiceReq.error != null) {
                yield break;
            }
            PlayVoice();

            // Destroy clears mDisplayCard, which may have happened while the bank was loading.
            if (mDisplayCard == null) {
                yield break;
            }
            LoadMaterialOperation actorBtnReq = AssetBundleUtils.LoadCharaActorButtonMaterial(mDisplayCard.Id);
            yield return actorBtnReq;
            // The shared view may have been cleared by ClearCache while the material was loading.
            if (mDetailView_mc == null)
            {
                yield break;
            }
            Material mat = actorBtnReq.GetMaterial();
            if (mat != null) {
                mDetailView_mc.Footer.UpdateVoiceButton(mat);
            }
        }

        private void ShowDetail()
        {
            // The second callback returns to the summoner while a summoned card is shown and
            // closes otherwise. The last callback starts voice loading and the first-play overlay.
            mDetailView_mc.Show(mCardDetailType, mDisplayCard, mSpecialInfo, mEditable, IsSummonedCardDisplay,
                () => { SwitchCardProtect(); },
                () => {
                    if (mSummonerCard == null) {
                        CallCloseCallback(); // 通常時（前のページに戻る）
                    } else {
                        BackToSummonerDetail(); // 魂表示時（カード詳細に戻る）
                    }
                }, () => { },
                () => { PlayVoice(); },
                () => {
                    UnityUtils.StartCoroutine(LoadVoiceIfRequired());
                    AddFirstGachaView();
                }
            );

            if (PowerUpProgressRequired) {
                mDetailView_mc.Footer.Progress(mPowerUpBeforeCard);
            }
            UpdateHeader();
            UpdateFooter();
        }

        private void UpdateHeader()
        {
            // The flavor icon appears only for non-empty text; a null or empty string hides it.
            bool hasFlavorText = !string.IsNullOrEmpty(mFlavorText);
            if (hasFlavorText) {
                mDetailView_mc.Header.FlavorTextCallback = () => {
                    mDetailView_mc.Footer.ShowFlavorTextView(mFlavorText);
                };
            }
            mDetailView_mc.Header.SetVisibleFlavorTextIcon(hasFlavorText);
            mDetailView_mc.Header.UpdateRightIconPosition();
        }

        private void UpdateFooter()
        {
            // Each button state is recomputed from the validators below on every call, which is
            // why SwitchCardProtect calls this again after a protect change.
            mDetailView_mc.Footer.SetVisibleMenuIcon(ContentMenuEnabled);
            mDetailView_mc.Footer.SetEnablePowerupButton(CanJumpToPowerUpContent);
            mDetailView_mc.Footer.SetEnableEvolutionButton(CanJumpToEvolutionContent);
            mDetailView_mc.Footer.SetEnableSaleButton(CanJumpToSaleContent);
            mDetailView_mc.Footer.SkillTapCallback = ShowSummonCardDetail;
            mDetailView_mc.Footer.MenuCallBack = () => {
                mDetailView_mc.Footer.ShowMenuView(() => OnPowerUpSelected(), () => OnEvolutionSelected(), () => OnSaleSelected());
            };
            // Example: an editable screen gives false here whatever ContentMenuEnabled returns.
            bool isMenuViewDisplayed = (!mEditable) && ContentMenuEnabled;
            mDetailView_mc.Footer.UpdateMenuIconPosition(isMenuViewDisplayed);
        }

        /// <summary>
        /// Keeps the current card as the summoner, then runs a full Disappear/Appear cycle so that
        /// RetrieveDetail takes its summoned-card branch.
        /// </summary>
        private void ShowSummonCardDetail(ICard summonCard)
        {
            mSummonerCard = mDisplayCard;
            mDisplayCard = new MutableCardModel((ImmutableCardModel)summonCard);
            Disappear(false);
            Appear(true);
        }

        private void CheckCard()
        {
            // Acts only on editable screens with new cards. It sends the check without waiting and
            // clears the flag locally at once, so the footer updates even if the request fails;
            // failures are only logged.
            if (!mEditable) {
                return;
            }
            if (!mDisplayCard.IsNew) {
                return;
            }
            var api = new CardBoxCheckAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, uqid) => { },
                (sender, apiError) => { Debug.LogWarning (apiError); }
            );
            api.Send(mDisplayCard.UqId);
            mDisplayCard.Flag = CardFlag.UNKNOWN;
            mDetailView_mc.Footer.UpdateProtect();
        }

        private void SwitchCardProtect()
        {
            // Sends the inverse of the current protect state while the stage is locked. Both
            // callbacks unlock it.
            var api = new CardBoxProtectAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, uqid, isProtected) => {
                    // The API hands back the state that was sent: a card that was not protected
                    // becomes protected.
                    mDisplayCard.Flag = isProtected ? CardFlag.PROTECT : CardFlag.UNPROTECT;
                    UnlockStage();
                    mDetailView_mc.Footer.UpdateProtect();
                    UserManager.Instance.UpdateCardIfRequired(mDisplayCard);

                    UpdateFooter();
                },
                (sender, apiError) => {
                    UnlockStage();
                    AlertsFactory.CreateAPIError (mContainer_mc, apiError, null, "閉じる");
                }
            );
            LockStage();
            api.Send(mDisplayCard.UqId, !mDisplayCard.IsProtect);
        }

        private void BackToSummonerDetail()
        {
            // Disappear resets the shared view as well. Appear then reruns retrieval for the
            // restored card.
            mDisplayCard = mSummonerCard;
            mSummonerCard = null;
            mDetailView_mc.Reset();
            Disappear(false);
            Appear(true);
        }

        private void CallCloseCallback(bool isForceClose = false)
        {
            // Back handling in priority order. While the stage is locked, it re-registers and does
            // nothing. Unless isForceClose is set, an open menu or flavor text view is closed
            // first and the handler re-registers for the next press.
            if (LockedStage) {
                HardKeyInputService.Instance.RegisterOneShot(this);
                return;
            }
            if (!isForceClose) {
                // メニュー表示中→メニュー表示をキャンセルする
                if (mDetailView_mc != null && mDetailView_mc.Footer.IsMenuViewVisible) {
                    HardKeyInputService.Instance.RegisterOneShot(this);
                    mDetailView_mc.Footer.CloseMenuView();
                    return;
                }
                // フレーバーテキスト表示中→フレーバーテキスト非表示
                if (mDetailView_mc != null && mDetailView_mc.Footer.IsFlavorTextViewVisible) {
                    HardKeyInputService.Instance.RegisterOneShot(this);
                    mDetailView_mc.Footer.CloseFlavorTextView();
                    return;
                }
            }

            // The callback is cleared after use, so it fires at most once.
            if (mCloseCallback != null) {
				mCloseCallback (this);
			}
			mCloseCallback = null;
        }

        private void AddFirstGachaView()
        {
            if (mContainer_mc == null) {
                return;
            }

            // The overlay appears only while a username still needs registering, and its own
            // callback removes it.
            if (FirstPlayHelper.RequiredRegisterUsername) {
                mFirstGacha_mc = new FirstPlayGachaView(() => {
                    RemoveFirstGachaView();
                });
                mContainer_mc.addChild(mFirstGacha_mc);
            }
        }

        private void RemoveFirstGachaView()
        {
            if (mFirstGacha_mc != null) {
                mFirstGacha_mc.Destroy();
                mContainer_mc.removeChild(mFirstGacha_mc);
                mFirstGacha_mc = null;
            }
        }

        private void LockStage()
        {
            if (mContainer_mc == null) {
                return;
            }
            ApplicationUtils.LockStage(mContainer_mc.stage,true,true,false);
        }

        private void UnlockStage()
        {
            if (mContainer_mc == null) {
                return;
            }
            ApplicationUtils.UnlockStage(mContainer_mc.stage);
        }

        #region 機能メニュー
        /// <summary>
        /// The menu needs a possessed card, no summoned card on display and a validator from
        /// SetDeckValidator. Every CanJumpTo check starts from this.
        /// </summary>
        private bool ContentMenuEnabled { get {
            if (mSummonerCard != null) {
                return false;
            }
            if (mCardDetailType != CardDetailType.POSSESSION) {
                return false;
            }
            if (mDeckValidator == null) {
                return false;
            }
            return true;
        } }

        private bool CanJumpToSaleContent { get {
            if (!ContentMenuEnabled) {
                return false;
            }
            // Checks selling this single card, with an empty list of other selected cards.
            return SaleValidator.GetDisableReason(OriginalCard, new List<ImmutableCardModel>(), mDeckValidator) == CardDisableReason.OK;
        } }

        private bool CanJumpToPowerUpContent { get {
            if (!ContentMenuEnabled) {
                return false;
            }
            return PowerUpValidator.GetPowerUpDisableReason(OriginalCard) == CardDisableReason.OK;
        } }

        private bool CanJumpToEvolutionContent { get {
            if (!ContentMenuEnabled) {
                return false;
            }
            // Whether evolution exists depends on the current API clock time.
            return EvolutionValidator.ExistEvolutionCard(OriginalCard, APIClock.Instance.Now);
        } }

        private void OnSaleSelected()
        {
            SaleValidator.ShowDisableSaleCheckAlertIfRequired(
                mContainer_mc.stage, OriginalCard, new List<ImmutableCardModel>(), mDeckValidator, true,
                (result) => {
                    if (result) {
                        ConfirmThenSale(OriginalCard);
                    }
                }
            );
        }

        private void OnPowerUpSelected()
        {
            PowerUpValidator.ShowDisablePowerUpCheckAlertIfRequired(
                mContainer_mc.stage, OriginalCard,
                (result) => {
                    if (result) {
                        // The target is recorded before the forced close so that the callback's
                        // owner can navigate. Forcing also skips the open-menu check.
                        WantsNavigateCardWhenClosed = OriginalCard;
                        WantsNavigateContentWhenClosed = Content.CARD_BOX_POWER_UP_TOP;
                        CallCloseCallback(true);
                    }
                }
            );
        }

        private void OnEvolutionSelected()
        {
            EvolutionValidator.ShowEvolveCardCheckAlertIfRequired(
                mContainer_mc.stage, OriginalCard, APIClock.Instance.Now,
                (result) => {
                    if (result) {
                        WantsNavigateCardWhenClosed = OriginalCard;
                        WantsNavigateContentWhenClosed = Content.CARD_BOX_EVOLUTION_TOP;
                        CallCloseCallback(true);
                    }
                }
            );
        }

        private void ConfirmThenSale(ImmutableCardModel card)
        {
            // The first callback records SaledCard and removes it from the deck validator. The
            // second callback force-closes the screen. API errors are ignored here.
            CardSaleDelegate cardSaleDelegate = new CardSaleDelegate();
            cardSaleDelegate.ComfirmSaleCard(
                card,
                (result) => {
                    SaledCard = card;
                    mDeckValidator.RemoveCardByUqId(SaledCard.UqId);
                },
                () => {
                    CallCloseCallback(true);
                },
                (apiError) => {}
            );
        }
        #endregion
    }
}
