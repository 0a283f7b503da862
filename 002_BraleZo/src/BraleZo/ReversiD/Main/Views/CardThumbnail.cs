/*
 * Displays one card as a reusable piece thumbnail. Create takes an instance from a static queue or
 * builds a new one, Update or Reload fill it from a card model, and Destroy resets its visible
 * state and queues it again for reuse. The display tree is built once per instance in AddChildren
 * and kept across reuse, while Init runs on every Create to rebind the tap callback and options.
 * The character image loads from an asset bundle in a coroutine that restarts on each thumbnail
 * change. Enabled, Checked and DisableReason share the container tint and the click sound, so the
 * last setter called decides how the piece looks.
 */
using BraleZo.ReversiD.AssetBundles;
namespace BraleZo.ReversiD.Main.Views
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Main.Models;
    using BraleZo.ReversiD.Models;
    using BraleZo.ReversiD.UIControls;
    using BraleZo.ReversiD.Utils;
    using BraleZo.ReversiD.Views;
    using pumpkin.display;
    using pumpkin.events;
    using UnityEngine;

    public class CardThumbnail : Thumbnail
    {
        /// <summary>
        /// Nominal size of one thumbnail in display units, for callers that lay thumbnails out in a
        /// grid.
        /// </summary>
        public const float WIDTH = 217f;
        public const float HEIGHT = 190f;

        public ImmutableCardModel Card { get; protected set; }
        protected CardSort mSortOrder;
        protected UIShiftDownButton mButton = null;
        protected MovieClip mContainer_mc = null;
        protected MovieClip mTribe_mc = null;
        protected MovieClip mBase_mc = null;
        protected CardRarityBadge mRarityBadge_mc = null;
        protected MovieClip mPiece_mc = null;
        protected MovieClip mChara_mc = null;
        protected bool mEnabled = true;
        /// <summary>
        /// Set per Create from the enabledFlag argument. When false, UpdateFlag hides the flag and
        /// UpdateRightTopIcon never shows the new mark, whatever the card says.
        /// </summary>
        protected bool mEnabledFlag = true;
        /// <summary>
        /// Destroy only returns the instance to the reuse queue while this is true. It starts true.
        /// </summary>
        protected bool mCached = true;
        protected PieceBack mPieceBack_mc = null;
        private MovieClip mStatuses_mc = null;
        private CardThumbnailBlinkIcon mLeftIcon_mc = null;
        private CardThumbnailRightTopIcon mRightIcon_mc = null;
        private CardThumbnailStatusLabel mStatusLabel_mc = null;
        private CardThumbnailFlag mFlag_mc = null;
        private CardThumbnailDisableReason mDisableReason_mc = null;
        private CardThumbnailSpecialInfo mSpecialInfo_mc = null;
        /// <summary>
        /// The running image-load coroutine, kept so SetThumbnail can stop it before starting the
        /// next one.
        /// </summary>
        private Coroutine mLoadPieceTask = null;

        protected CardThumbnail(System.Action<CardThumbnail> selectedCallback, bool enabledFlag, bool enabledHole = false)
        : base()
        {
            this.Init(selectedCallback, enabledFlag, enabledHole);
        }

        /// <summary>
        /// Pool of destroyed thumbnails waiting for reuse. It is static, so every thumbnail shares
        /// it.
        /// </summary>
        private static Queue<CardThumbnail> mCachedQueue = new Queue<CardThumbnail>();

        public static CardThumbnail Create(System.Action<CardThumbnail> selectedCallback = null, bool enabledFlag = true, bool enabledHole = false)
        {
            CardThumbnail thumbnail = null;

            // The enqueue and dequeue pair on an empty queue leaves the queue empty again and
            // returns the freshly built instance.
            if (mCachedQueue.Count == 0) {
                thumbnail = new CardThumbnail(selectedCallback, enabledFlag, enabledHole);
                mCachedQueue.Enqueue(thumbnail);
                thumbnail = mCachedQueue.Dequeue();
            } else {
                thumbnail = mCachedQueue.Dequeue();
                // A reused instance keeps its display children, because AddChildren returns early.
                // Init still rebinds the callback and reapplies the flag and hole options.
                thumbnail.Init(selectedCallback, enabledFlag, enabledHole);
            }

            // Reused instances may still hold the position they had before, so the position is
            // reset here.
            thumbnail.x = 0f;
            thumbnail.y = 0f;

            return thumbnail;
        }

        /// <summary>
        /// Strips the display children from every pooled instance and empties the pool. Later
        /// Create calls then build new thumbnails.
        /// </summary>
        public static void ClearCache()
        {
            List<CardThumbnail> cachedList = mCachedQueue.ToList<CardThumbnail>();
            cachedList.ForEach((CardThumbnail card) => { card.removeAllChildren(); });
            mCachedQueue.Clear();
        }

        private static void Cache(CardThumbnail thumbnail)
        {
            // Guards against queuing the same instance twice when Destroy is called more than
            // once. Otherwise Create could hand it out to two callers.
            if (mCachedQueue.Contains(thumbnail)) { return; }
            mCachedQueue.Enqueue(thumbnail);
        }

        /// <summary>
        /// Shared setup for new and reused instances. It makes the thumbnail visible, builds the
        /// children if needed, unlocks it, adds the hole when asked and wires up the button.
        /// </summary>
        private void Init(System.Action<CardThumbnail> selectedCallback, bool enabledFlag, bool enabledHole = false)
        {
            this.visible = true;
            this.mEnabledFlag = enabledFlag;

            this.AddChildren();
            this.Lock(false);

            if (enabledHole) {
                this.AddHole();
            }

            // NOTE: UIパーツはコストがかかるので必要なとき（選択可能にするとき）に、一度だけ作る。
            if (selectedCallback != null) {
                if (this.mButton == null) {
                    // The button wraps the whole asset clip. Long touch is switched on once, when
                    // the button is first created.
                    this.mButton = new UIShiftDownButton(this.mAsset_mc, (sender) => {
                        if (selectedCallback != null) {
                            selectedCallback(this);
                        }
                    });
                    this.mButton.EnabledLongTouch = true;
                }
                else {
                    // On reuse the existing button gets the new callback through SetUp, so the
                    // earlier owner's callback no longer fires.
                    this.mButton.SetUp((sender) => {
                        selectedCallback(this);
                    });
                }
            } else {
                // With no callback the thumbnail is not selectable, so any button left over from
                // earlier use is destroyed.
                this.DestroyButton();
            }
        }

        /// <summary>
        /// Setting this redraws the status label right away. Update assigns the field directly
        /// instead, so the label is drawn only once, inside Reload.
        /// </summary>
        public CardSort SortOrder
        {
            get { return this.mSortOrder; }
            set
            {
                this.mSortOrder = value;
                this.UpdateStatusLabel();
            }
        }

        /// <summary>
        /// Without an overlay the reason reads as OK. Setting a reason creates the overlay if
        /// needed and enables the thumbnail only for OK, so any other reason also darkens it.
        /// </summary>
        public CardDisableReason DisableReason
        {
            get { return (this.mDisableReason_mc == null ? CardDisableReason.OK : this.mDisableReason_mc.Reason); }
            set
            {
                this.AddDisableReason();
                this.mDisableReason_mc.Reason = value;
                this.Enabled = (value == CardDisableReason.OK);
            }
        }

        public bool IsLongTouch
        {
            get { return (this.mButton != null && this.mButton.IsLongTouch); }
        }

        public bool HiddenCharacter
        {
            // These three properties need AddChildren to have run, since they read the child clips
            // directly.
            get { return !this.mChara_mc.visible; }
            set { this.mChara_mc.visible = !value; }
        }

        public bool StatusHidden
        {
            get { return !this.mStatuses_mc.visible; }
            set { this.mStatuses_mc.visible = !value; }
        }

        public bool StatusLabelHidden
        {
            get { return !this.mStatusLabel_mc.visible; }
            set { this.mStatusLabel_mc.visible = !value; }
        }

        /// <summary>
        /// Enabling restores the normal tint, and disabling darkens it. Each also swaps the
        /// button's click sound name.
        /// </summary>
        public virtual bool Enabled
        {
            get { return this.mEnabled; }
            set
            {
                this.mEnabled = value;
                if (this.mEnabled) {
                    this.Normal();
                    if (this.mButton != null) { this.mButton.SeClickEnabled = "sfx_sys002"; }
                } else {
                    if (this.mButton != null) { this.mButton.SeClickEnabled = "sfx_sys003"; }
                    this.Darkness();
                }
            }
        }

        public EvolutionType CanEvolutionType
        {
            get { return this.mRightIcon_mc.CanEvolutionType; }
            set { this.mRightIcon_mc.CanEvolutionType = value; }
        }

        public bool IsLeaderCard
        {
            get { return this.mLeftIcon_mc.IsLeaderCard; }
            set { this.mLeftIcon_mc.IsLeaderCard = value; }
        }

        public bool IsHelperCard
        {
            get { return this.mLeftIcon_mc.IsHelperCard; }
            set { this.mLeftIcon_mc.IsHelperCard = value; }
        }

        public bool IsFavoriteCard
        {
            get { return this.mLeftIcon_mc.IsFavoriteCard; }
            set { this.mLeftIcon_mc.IsFavoriteCard = value; }
        }

        /// <summary>
        /// Checking always darkens the piece and hides the disable reason, even when the thumbnail
        /// is enabled, and uses the enabled click sound. Unchecking restores the tint only if
        /// Enabled is true, and shows the flag and the reason again.
        /// </summary>
        public bool Checked
        {
            get { return this.mRightIcon_mc.Checked; }
            set
            {
                if (value == true) {
                    this.mRightIcon_mc.Checked = true;
                    this.Darkness();
                    if (this.mDisableReason_mc != null) { this.mDisableReason_mc.visible = false; }
                    if (this.mButton != null) { this.mButton.SeClickEnabled = "sfx_sys002"; }
                } else {
                    this.mRightIcon_mc.Checked = false;
                    if (this.Enabled) { this.Normal(); }
                    this.mFlag_mc.visible = true;
                    if (this.mDisableReason_mc != null) { this.mDisableReason_mc.visible = true; }
                }
            }
        }

        /// <summary>
        /// Puts every piece of visible state back to its defaults before the instance goes into the
        /// pool, so the next Create starts clean. Checked is cleared before Enabled, so the final
        /// tint comes from Enabled = true.
        /// </summary>
        public override void Destroy()
        {
            this.Card = null;
            this.ShowFront();
            this.UpdatePieceColor(false);
            this.SortOrder = CardSort.GETTIME;
            this.HiddenCharacter = false;
            this.Checked = false;
            this.StatusHidden = false;
            this.StatusLabelHidden = false;
            this.CanEvolutionType = EvolutionType.UNKNOWN;
            this.Enabled = true;
            this.mLeftIcon_mc.Reset();
            this.mRightIcon_mc.Reset();
            // Called with no id, this clears the drawn character and stops any pending load. The
            // new coroutine ends at once because the id is empty.
            this.SetThumbnail();
            this.RemoveHole();
            this.RemoveDisableReason();
            this.RemoveSpecialInfo();
            if (this.mButton != null) { this.mButton.Reset(); }
            this.Scale(this, 1f);
            this.alpha = 1f;
            this.colorTransform = Color.white;
            if (this.parent != null) {
                this.parent.removeChild(this);
            }

            if (this.mCached) {
                Cache(this);
            }

            // The base teardown runs after the instance is queued, so the pooled instance is
            // whatever state the base Destroy leaves.
            base.Destroy();
        }

        public void ShowFront()
        {
            this.mContainer_mc.visible = true;
            this.RemoveBack();
        }

        /// <summary>
        /// Needs Card to be set, because the back is chosen by the card's rarity. An existing back
        /// is replaced only when the rarity differs, so repeated calls for the same card keep the
        /// same clip.
        /// </summary>
        public void ShowBack()
        {
            this.mContainer_mc.visible = false;
            if (this.mPieceBack_mc == null || this.mPieceBack_mc.RarityType != this.Card.RarityType) {
                this.RemoveBack();
                this.mPieceBack_mc = PieceBack.Create(Card.RarityType);
                this.mAsset_mc.addChild(this.mPieceBack_mc);
            }
        }

        public void UpdatePieceColor(bool toWhite)
        {
            // Frame 2 of the base clip is the white piece and frame 1 the other colour.
            this.mBase_mc.gotoAndStop((toWhite ? 2 : 1));
        }

        /// <summary>
        /// Replaces the shown card and sort order, then redraws everything through Reload.
        /// </summary>
        public virtual void Update(ImmutableCardModel card, CardSort sort = CardSort.GETTIME)
        {
            this.Card = card;
            this.mSortOrder = sort;
            this.Reload();
        }

        /// <summary>
        /// A null card, or one without an id, counts as invalid. It then shows no rarity, no tribe,
        /// no image and no flag, and the right icon is reset.
        /// </summary>
        public void Reload()
        {
            this.UpdateRarity(this.InvalidCard ? RarityType.UNKNOWN : this.Card.RarityType);
            this.UpdateTribe(this.InvalidCard ? Tribe.UNKNOWN : this.Card.Tribe);
            this.SetThumbnail(this.InvalidCard ? null : this.Card.Id);
            this.UpdateStatusLabel();
            this.UpdateFlag();
            this.mLeftIcon_mc.Update();
            this.UpdateRightTopIcon();
        }

        /// <summary>
        /// Draws only the image and tribe for a bare card id and hides the status area. Card is
        /// left unchanged.
        /// </summary>
        public void Update(string cardId, Tribe tribe)
        {
            this.StatusHidden = true;
            this.SetThumbnail(cardId);
            this.UpdateTribe(tribe);
        }

        public virtual void UpdateSpecialInfo(CardSpecialInfo info)
        {
            // An existing overlay is cleared with null when info is missing or has no special. In
            // every other case the overlay is created on demand and given info.
            bool isInvalid = (info == null || info.HasSpecial == false);
            if (isInvalid && this.mSpecialInfo_mc != null) {
                this.mSpecialInfo_mc.Update(null);
            } else {
                this.AddSpecialInfo();
                this.mSpecialInfo_mc.Update(info);
            }
        }

        protected virtual void AddChildren()
        {
            // A non-null asset means the tree was built on an earlier Create, so reuse skips the
            // rebuild.
            if (this.mAsset_mc != null) { return; }

            this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "Piece"));
            this.mContainer_mc = AppDisplayObjectContainer.AsMovieClip(this.mAsset_mc, "container_mc");
            this.mStatuses_mc = AppDisplayObjectContainer.AsMovieClip(this.mContainer_mc, "statuses_mc");
            this.mPiece_mc = AppDisplayObjectContainer.AsMovieClip(this.mContainer_mc, "piece_mc");
            this.mTribe_mc = AppDisplayObjectContainer.AsMovieClip(this.mPiece_mc, "tribe_mc");
            // The tribe and base clips are stopped so they show a fixed frame, chosen later by
            // gotoAndStop.
            this.mTribe_mc.stop();
            this.mBase_mc = AppDisplayObjectContainer.AsMovieClip(this.mPiece_mc, "bw_mc");
            this.mBase_mc.stop();

            this.mLeftIcon_mc = new CardThumbnailBlinkIcon();
            this.mStatuses_mc.addChild(this.mLeftIcon_mc);

            this.mRightIcon_mc = new CardThumbnailRightTopIcon();
            // The right icon goes on the thumbnail itself, not in the container. ShowBack hiding
            // the container and the Darkness tint therefore do not affect it.
            this.addChild(this.mRightIcon_mc);

            this.mChara_mc = new MovieClip();
            this.mChara_mc.x = -60;
            this.mChara_mc.y = -64;
            Scale(this.mChara_mc, 1.12f);
            // The character clip takes no touches, so taps land on the button wrapped around the
            // asset clip.
            this.mChara_mc.mouseChildrenEnabled = false;
            this.mChara_mc.mouseEnabled = false;
            this.mPiece_mc.addChild(this.mChara_mc);

            MovieClip statusLabel_mc = AppDisplayObjectContainer.AsMovieClip(this.mStatuses_mc, "statusLabel_mc");
            this.mStatusLabel_mc = new CardThumbnailStatusLabel(statusLabel_mc);
            this.mStatuses_mc.addChild(this.mStatusLabel_mc);
            this.mFlag_mc = new CardThumbnailFlag();
            // The flag is inserted at child index 0 of the statuses clip, so the other status
            // children draw above it.
            this.mStatuses_mc.addChildAt(this.mFlag_mc, 0);

            MovieClip rarityBadge_mc = AppDisplayObjectContainer.AsMovieClip(this.mStatuses_mc, "rarityBadge_mc");
            this.mRarityBadge_mc = new CardRarityBadge(rarityBadge_mc);
            this.mStatuses_mc.addChild(this.mRarityBadge_mc);
        }

        /// <summary>
        /// Both tints apply only to the container, so overlays added to the asset clip, such as the
        /// disable reason and the special info, keep their own colours.
        /// </summary>
        protected virtual void Darkness()
        {
            this.mContainer_mc.colorTransform = DARKNESS_COLOR;
        }

        protected virtual void Normal()
        {
            this.mContainer_mc.colorTransform = NORMAL_COLOR;
        }

        protected virtual void SetThumbnail(string cardId = null)
        {
            this.mChara_mc.graphics.clear();
            // Stopping the previous load first keeps a slow earlier request from drawing another
            // card's image after this one.
            UnityUtils.StopCoroutine(this.mLoadPieceTask);
            this.mLoadPieceTask = UnityUtils.StartCoroutine(this.LoadPieceTextureAndDraw(cardId, this.mChara_mc));
        }

        IEnumerator LoadPieceTextureAndDraw(string cardId, pumpkin.display.Sprite sprite) {
            // A null or empty id leaves the character clip blank, since SetThumbnail has already
            // cleared it.
            if(string.IsNullOrEmpty(cardId)) { yield break; }

            var request = AssetBundleUtils.LoadCharaMaterial(cardId, "Piece");
            var material = request.GetMaterial();
            // If the material is already available it is drawn without waiting. Otherwise the
            // coroutine waits for the request, and on error it ends with nothing drawn.
            if(material == null) {
                yield return request;
                if(request.error != null) { yield break; }
                material = request.GetMaterial();
            }

            UniSWFUtils.DrawMaterial(material, sprite);
        }

        /// <summary>
        /// Creates the disable-reason overlay once and keeps it. Later changes only update its
        /// Reason.
        /// </summary>
        private void AddDisableReason()
        {
            if (this.mDisableReason_mc == null) {
                this.mDisableReason_mc = new CardThumbnailDisableReason();
                this.mAsset_mc.addChild(this.mDisableReason_mc);
                mDisableReason_mc.x = 85;
                mDisableReason_mc.y = 85;
            }
        }

        /// <summary>
        /// The overlay is not removed here. Setting the reason back to OK clears its clip and
        /// re-enables the thumbnail through the DisableReason setter.
        /// </summary>
        private void RemoveDisableReason()
        {
            if (this.DisableReason != CardDisableReason.OK) {
                this.DisableReason = CardDisableReason.OK;
            }
        }

        private void AddSpecialInfo()
        {
            if (this.mSpecialInfo_mc == null) {
                this.mSpecialInfo_mc = new CardThumbnailSpecialInfo();
                this.mAsset_mc.addChild(this.mSpecialInfo_mc);
                mSpecialInfo_mc.x = 85;
                mSpecialInfo_mc.y = 85;
            }
        }

        /// <summary>
        /// Unlike the disable reason, the special-info overlay is destroyed and detached, and
        /// AddSpecialInfo builds a fresh one next time.
        /// </summary>
        private void RemoveSpecialInfo()
        {
            if (this.mSpecialInfo_mc != null) {
                this.mSpecialInfo_mc.Destroy();
                this.mAsset_mc.removeChild(this.mSpecialInfo_mc);
                this.mSpecialInfo_mc = null;
            }
        }

        private void UpdateStatusLabel()
        {
            if (this.Card == null) {
                // With no card, the label is given a reference number of 0.
                this.mStatusLabel_mc.Update(this.Card, this.mSortOrder, 0);
            } else {
                this.mStatusLabel_mc.Update(this.Card, this.mSortOrder, this.Card.ReferenceNo);
            }
        }

        private void UpdateTribe(Tribe tribe)
        {
            // The tribe's enum value is used directly as the frame number. UNKNOWN hides the clip
            // instead.
            this.mTribe_mc.visible = tribe != Tribe.UNKNOWN;
            if (this.mTribe_mc.visible) {
                this.mTribe_mc.gotoAndStop((int)tribe);
            }
        }

        /// <summary>
        /// For example, with sort TYPE the badge stays hidden for any rarity. With sort GETTIME and
        /// rarity UNKNOWN it is hidden, and with a known rarity it is updated and shown.
        /// </summary>
        private void UpdateRarity(RarityType rarityType)
        {
            // スキル効果進化のときとタイプ進化のときはレアリティを表示しない
            if (this.mSortOrder == CardSort.SKILL_AND_COMBO
                || this.mSortOrder == CardSort.TYPE) {
                this.mRarityBadge_mc.visible = false;
            } else {
                this.mRarityBadge_mc.visible = rarityType != RarityType.UNKNOWN;
            }

            if (this.mRarityBadge_mc.visible) {
                this.mRarityBadge_mc.Update(rarityType);

                // After the badge update, visibility is set again from the sort order alone.
                this.mRarityBadge_mc.visible = this.mSortOrder != CardSort.SKILL_AND_COMBO
                    && this.mSortOrder != CardSort.TYPE;
            }
        }

        private void UpdateFlag()
        {
            if (this.InvalidCard || !this.mEnabledFlag) {
                this.mFlag_mc.visible = false;
            } else {
                this.mFlag_mc.visible = true;
                this.mFlag_mc.Update(this.Card.Flag);
            }
        }

        private void UpdateRightTopIcon()
        {
            if (InvalidCard) {
                this.mRightIcon_mc.Reset();
            } else {
                // The new mark appears only when flags were enabled at Create and the card is new.
                this.mRightIcon_mc.IsNew = mEnabledFlag && this.Card.IsNew;
            }
        }

        private void RemoveBack()
        {
            if (this.mPieceBack_mc != null) {
                this.mPieceBack_mc.Destroy();
                this.mAsset_mc.removeChild(this.mPieceBack_mc);
                this.mPieceBack_mc = null;
            }
        }

        private void DestroyButton()
        {
            if (this.mButton != null) {
                this.mButton.Enabled = true;
                this.mButton.Destroy();
                this.mButton = null;
            }
        }

        private void Dump() {
            if (this.Card != null ) {
                UnityEngine.Debug.LogError("選択した駒: " + this.Card.Id + "\n");
            }
        }

        private bool InvalidCard {
            get { return (this.Card == null || this.Card.HasId == false); }
        }
    }
}
