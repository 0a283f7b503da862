/*
 * Abstract base for the banner cells in the battle list, with a factory that picks the subclass
 * from the banner type. It manages the banner image, a message line, a rest-time line, an optional
 * effect overlay and a coroutine that rotates messages. Subclasses choose which of these to add in
 * AddChildren and supply the message text through GetCurrentMessage and ExistMultiMessages. Once
 * started, the rotation loop keeps rescheduling itself every ROTATION_MESSAGE_INTERVAL seconds
 * until StopRotationMessage or Destroy cancels it.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public abstract class BannerBasicCell : AbstractCell
    {
        public BannerBasicCell(Action<ITableCell> selectedCallback)
            : base(selectedCallback)
        {
        }

        /// <summary>
        /// The returned cell is not filled in; Banner stays null until Update is called. Unknown
        /// types log an error and fall back to the plain BannerCell.
        /// </summary>
        public static BannerBasicCell Create(ImmutableBannerModel banner,
            Action<ITableCell> selectCallback)
        {

            BannerBasicCell cell = null;

            switch (banner.Type)
            {
                case BattleBannerType.GACHA:
                    cell = new BannerGachaCell(selectCallback);
                    break;
                case BattleBannerType.EVENT:
                case BattleBannerType.COLOSSEUM:
                case BattleBannerType.CUP:
                    cell = new BannerEventCell(selectCallback);
                    break;
                case BattleBannerType.NOTICE:
                case BattleBannerType.TRAINING_MATCH_INCENTIVE:
                case BattleBannerType.CLASS_MATCH_INCENTIVE:
                    cell = new BannerCell(selectCallback);
                    break;
                default:
                    Debug.LogError("Invalid BattleBannerType? " + banner.Type);
                    cell = new BannerCell(selectCallback);
                    break;
            }

            return cell;
        }

        public ImmutableBannerModel Banner { get; private set; }

        protected virtual bool ExistMultiMessages { get { return false; } }

        public override void Destroy()
        {
            // The rotation coroutine is stopped before the text fields are returned to TTFCache,
            // so a pending tick cannot write to them.
            StopRotationMessage();
            DestroyButton();
            RemoveBanner();
            RemoveMessageText();
            RemoveRestTimeText();
            RemoveBannerEffect();
            base.Destroy();
        }

        /// <summary>
        /// Clears the old material so a stale image is not shown until SetBannerImage provides the
        /// new one.
        /// </summary>
        public virtual void Update(ImmutableBannerModel newBanner)
        {
            Banner = newBanner;
            ClearBanner();
        }

        public virtual void SetBannerImage(Material material)
        {
            if (mBanner_mc == null)
            {
                return;
            }
            if (material == null)
            {
                // A null material means the image is still loading, so an indicator is shown at
                // that position inside the banner. The null material is still applied, which
                // clears any earlier image.
                mBanner_mc.ShowIndicator(470, 95);
            }

            mBanner_mc.SetMaterial(material);
        }

        /// <summary>
        /// Shows the first message right away without animation and starts the timed loop. Cells
        /// with a single message never start it.
        /// </summary>
        public void StartRotateMessageIfExists()
        {
            if (!ExistMultiMessages)
            {
                return;
            }

            RotateMessage(true, false);
        }

        /// <summary>
        /// Moves to the next message with animation. This also stops any running rotation loop and
        /// does not restart it.
        /// </summary>
        public void ShowNextMessageIfExists()
        {
            UpdateRotationMessage(false, true);
        }

        protected virtual MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_TOP, "BannerCell");
        }

        protected virtual void AddChildren()
        {
            AddAsset(CreateAsset());
            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
            mBase_mc.stop();
        }

        protected void AddBanner()
        {
            mBanner_mc = new Banner(null);
            mBanner_mc.x = 15;
            mBanner_mc.y = 52;
            mAsset_mc.addChild(mBanner_mc);
        }

        protected void InitButton()
        {
            if (mPositiveCallback != null)
            {
                mButton = new UIShiftDownButton(mAsset_mc, (sender) =>
                {
                    SelectPositive();
                });
                mButton.EnabledFrame = false;
            }
        }

        protected void AddMessageText(Color color)
        {
            mMessage_txt = CreateMessageText(color);
            mMessage_txt.x = MESSAGE_TEXT_X;
            mMessage_txt.y = 229;
            mAsset_mc.addChild(mMessage_txt);
        }

        protected void AddRestTimeText()
        {
            mRestTime_txt = CreateRestTimeText();
            mRestTime_txt.y = 229;
            mAsset_mc.addChild(mRestTime_txt);
        }

        /// <summary>
        /// Fades out while sliding right to x=90 over 0.3s. It then jumps to x=-5, swaps the text
        /// and fades and slides back to MESSAGE_TEXT_X, so the new message enters from the left.
        /// </summary>
        protected virtual void AnimateMessageText(string newMessage)
        {
            FadeOut(mMessage_txt, 0.1f, 0, false, "linear");
            MoveTo(mMessage_txt, 90, mMessage_txt.y, 0.3f, 0, false, "easeOutExpo").OnComplete(() =>
            {
                mMessage_txt.x = -5;
                mMessage_txt.text = newMessage;
                FadeIn(mMessage_txt, 0.1f, 0, false, "linear");
                MoveTo(mMessage_txt, MESSAGE_TEXT_X, mMessage_txt.y, 0.3f, 0, false, "easeOutExpo");
            });
        }

        protected virtual string GetCurrentMessage(bool forceFirst)
        {
            return string.Empty;
        }

        protected void SetMessageColor(Color newColor)
        {
            if (mMessage_txt == null)
            {
                return;
            }

            mMessage_txt.textFormat.color = newColor;
        }

        protected void SetMessageText(string newMessage, bool animating = false)
        {
            if (mMessage_txt == null)
            {
                return;
            }
            mMessage_txt.visible = true;

            // Earlier tweens are removed first. Otherwise a slide still in progress could finish
            // after this call and overwrite the new text or position.
            RemoveTweens(mMessage_txt);

            // It only animates when the text actually changes. The direct path resets alpha and x
            // because an interrupted animation can leave them part-way.
            if (animating && newMessage != mMessage_txt.text)
            {
                AnimateMessageText(newMessage);
            }
            else
            {
                mMessage_txt.alpha = 1f;
                mMessage_txt.x = MESSAGE_TEXT_X;
                mMessage_txt.text = newMessage;
            }
            AnimateBannerEffectIfRequired();
        }

        protected void SetRestTimeText(double toTime)
        {
            if (mRestTime_txt == null)
            {
                return;
            }

            // The remaining time runs from the API clock's current time to toTime, and
            // DateTimeUtils.RestTime formats it.
            var restTime = DateTimeUtils.RestTime(APIClock.Instance.Now, toTime);
            mRestTime_txt.text = restTime;
            mRestTime_txt.visible = true;
        }

        private void DestroyButton()
        {
            if (mButton != null)
            {
                mButton.Destroy();
                mButton = null;
            }
        }

        private void RemoveMessageText()
        {
            if (mMessage_txt != null)
            {
                TTFCache.Cache(mMessage_txt);
                mMessage_txt = null;
            }
        }

        private void RemoveRestTimeText()
        {
            if (mRestTime_txt != null)
            {
                TTFCache.Cache(mRestTime_txt);
                mRestTime_txt = null;
            }
        }

        private void RemoveBanner()
        {
            if (mBanner_mc != null)
            {
                mAsset_mc.removeChild(mBanner_mc);
                mBanner_mc.Destroy();
                mBanner_mc = null;
            }
        }

        private void ClearBanner()
        {
            if (mBanner_mc != null)
            {
                mBanner_mc.SetMaterial(null);
            }
        }

        /// <summary>
        /// The effect view is created on first need at the banner's y. After that its visibility
        /// follows ExistMultiMessages on every message update.
        /// </summary>
        private void AnimateBannerEffectIfRequired()
        {
            var ableToShow = ExistMultiMessages;

            if (ableToShow && mBannerEffect_mc == null)
            {
                mBannerEffect_mc = new BannerEffectView();
                mBannerEffect_mc.y = 52;
                mAsset_mc.addChild(mBannerEffect_mc);
            }

            if (mBannerEffect_mc != null)
            {
                mBannerEffect_mc.visible = ableToShow;
            }
        }

        private void RemoveBannerEffect()
        {
            if (mBannerEffect_mc != null)
            {
                mBannerEffect_mc.Destroy();
                mBannerEffect_mc = null;
            }
        }

        private void RotateMessage(bool forceFirst, bool animated)
        {
            UpdateRotationMessage(forceFirst, animated);
            Wait();
        }

        private void UpdateRotationMessage(bool forceFirst, bool animating)
        {
            StopRotationMessage();

            var newMessage = GetCurrentMessage(forceFirst);
            SetMessageText(newMessage, animating);
        }

        /// <summary>
        /// The routine waits one interval and then calls RotateMessage. That call shows the next
        /// message animated and calls Wait again, which makes the loop.
        /// </summary>
        private void Wait()
        {
            StopRotationMessage();

            mRotationMessageTask = Routine2.Serial(
                Routine2.Wait(ROTATION_MESSAGE_INTERVAL),
                Routine2.Func(() => { RotateMessage(false, true); })
            );
            UnityUtils.StartCoroutine(mRotationMessageTask);
        }

        private void StopRotationMessage()
        {
            if (mRotationMessageTask != null)
            {
                UnityUtils.StopCoroutine(mRotationMessageTask);
            }
        }

        public const float ROTATION_MESSAGE_INTERVAL = 3;

        /// <summary>
        /// Position in the subclass's message sequence. Subclasses read and advance it in
        /// GetCurrentMessage.
        /// </summary>
        protected int mMessageIndex = 0;
        protected MovieClip mBase_mc;

        private UIShiftDownButton mButton;

        private const float MESSAGE_TEXT_X = 30;
        private Routine2 mRotationMessageTask;

        private BannerEffectView mBannerEffect_mc;
        private UnityTTFBitmapTextField mRestTime_txt;
        private UnityTTFBitmapTextField mMessage_txt;
        private Banner mBanner_mc;
    }
}
