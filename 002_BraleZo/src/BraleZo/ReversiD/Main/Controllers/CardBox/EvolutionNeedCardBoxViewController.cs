/*
 * Lets the player pick material cards for one evolution requirement from a card box. Picks go into
 * a working list, mMaterials, seeded from the requirement's SelectedCards. Every check, uncheck or
 * clear re-evaluates each visible thumbnail and the counter against that list. Only the view's
 * first callback writes the list back into the requirement and pops the screen, so leaving any
 * other way discards the picks. ValidateSelectable decides per card whether it can be picked, and
 * its ordered tests also choose the alert shown when a disabled card is tapped.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
    public class EvolutionNeedCardBoxViewController : CardBoxViewController
    {
        /// <summary>
        /// Used for deck checks and deck names; it starts as the instance passed in and is replaced
        /// whenever OnDeckListRetrieved runs.
        /// </summary>
        private DeckValidator mDeckValidator;

        private ImmutableCardModel mBaseCard;
        /// <summary>
        /// The requirement being edited; it is written only in the confirm callback built in
        /// CreateCardBoxView.
        /// </summary>
        private MutableEvolutionNeedItemModel mTargetNeedItem;
        private int mTargetNeedItemIndex;
        /// <summary>
        /// Cards already picked for the other requirements of the same evolution; they are never
        /// edited here but are counted in the deck check.
        /// </summary>
        private List<ImmutableCardModel> mUsingOtherMaterials;

        /// <summary>
        /// Working selection, a separate list holding the requirement's current picks, so additions
        /// and removals leave the requirement unchanged until confirmed.
        /// </summary>
        private List<ImmutableCardModel> mMaterials;

        private EvolutionNeedItemCardBoxView mMaterialsView_mc;

        public EvolutionNeedCardBoxViewController(pumpkin.display.DisplayObjectContainer container,
            DeckValidator deckValidator, MutableCardDeckListModel deckList, ImmutableCardModel baseCard,
            MutableEvolutionNeedItemModel needItem, List<ImmutableCardModel> usingOtherMaterials) : base(container, deckList)
        {
            Content = global::Content.CARD_BOX_EVOLUTION_NEED_CARD;
            Title = "素材駒 選択";

            mBaseCard = baseCard;

            mTargetNeedItem = needItem;
            mUsingOtherMaterials = usingOtherMaterials;

            mMaterials = new List<ImmutableCardModel>(mTargetNeedItem.SelectedCards);

            mDeckValidator = deckValidator;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN,
            INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// A long touch always opens details, even on a disabled card. Otherwise a checked card is
        /// unchecked without validation, which matters because a checked card can carry
        /// MAX_SELECTED once the count is full.
        /// </summary>
        protected override void DelegateSelectCard(CardBoxView sender, int index, CardThumbnail thumb)
        {
            if (thumb.IsLongTouch)
            {
                PresentCardDetail(thumb);
                return;
            }

            if (thumb.Checked)
            {
                Uncheck(thumb.Card);
            }
            else
            {
                ConfirmThenCheck(thumb);
            }
        }

        protected override void DelegateAppearCards(CardBoxView sender, int index, CardThumbnail thumb)
        {
            UpdateThumbnail(thumb);
        }

        protected override CardBoxView CreateCardBoxView()
        {
            // The first callback clears the requirement and copies mMaterials into it in order
            // before popping; the second only clears the working picks. The view must be assigned
            // before UpdateStatusView, which reads mMaterialsView_mc.
            mMaterialsView_mc = new EvolutionNeedItemCardBoxView(mDeckList.DeckCount, delegate
            {
                mTargetNeedItem.RemoveAllSelectedCards();

                mMaterials.ForEach(delegate(ImmutableCardModel card)
                {
                    mTargetNeedItem.AddSelectedCard(card);
                });

                NavigationController.PopViewController();
            } , delegate
            {
                ClearAll();
            });

            UpdateStatusView();

            return mMaterialsView_mc;
        }

        protected override void OnDeckListRetrieved(MutableCardDeckTypeListModel deckTypeList)
        {
            // Rebuilding the validator from the retrieved deck type list keeps the deck and leader
            // checks in line with that data.
            mDeckValidator = new DeckValidator(deckTypeList);
        }

        /// <summary>
        /// Only the working list is cleared; the requirement keeps its picks unless the confirm
        /// callback runs afterwards.
        /// </summary>
        private void ClearAll()
        {
            mMaterials.Clear();

            UpdateVisibleThumbnails();
            UpdateStatusView();
        }

        private void UpdateStatusView()
        {
            // The counter shows needed against picked, for example 3 needed and 2 picked. The
            // empty state is set when the card box of the deck list given to this screen has no
            // cards.
            mMaterialsView_mc.UpdateCounter(mTargetNeedItem.NeedCount, mMaterials.Count);
            mMaterialsView_mc.UpdateEmpty(mDeckList.CardBox.Count == 0);
        }

        private void PresentCardDetail(CardThumbnail thumb)
        {
            // 長押し詳細表示
            PresentModalCardDetailView(thumb.Card as MutableCardModel, null, true, mDeckValidator, delegate
            {
                // A card that became protected in the detail view while picked is dropped from the
                // picks, since ValidateSelectable would now refuse it.
                if (thumb.Card.IsProtect && thumb.Checked)
                {
                    thumb.Checked = false;

                    Uncheck(thumb.Card);
                    UpdateStatusView();
                }

                // The touched thumbnail is reloaded and then every visible thumbnail is
                // re-validated, because removing a pick can lift MAX_SELECTED from the others.
                mMaterialsView_mc.ReloadVisibleThumbnailAtIndex(thumb.Index);
                UpdateVisibleThumbnails();
            });
        }

        private void ConfirmThenCheck(CardThumbnail thumb)
        {
            var card = thumb.Card;
            // 素材に必要ではない
            if (thumb.DisableReason != CardDisableReason.OK)
            {
                // A disabled card only gets the alert that matches its reason; nothing is picked.
                ShowDisableReasonAlert(thumb.DisableReason, card);
                return;
            }

            // 募集中/PVP中
            if (card.IsBusy)
            {
                // A busy card is picked only after the player confirms the alert naming the deck
                // that uses it; a negative answer changes nothing.
                var deckName = mDeckValidator.GetUsingDeckName(card);

                AlertsFactory.CreateConfirmEvolutionUsingDeck(CameraHelper.AlertLayer, deckName,
                    delegate(IAlert a, int i) {
                        if (a.IsSelectPositive)
                        {
                            Check(card);
                        }
                    });
            }
            else
            {
                // 選択
                Check(card);
            }
        }

        private void Check(ImmutableCardModel newMaterial)
        {
            // Add does not check for duplicates. Within this class Check is reached only from
            // unchecked thumbnails, and ValidateSelectable refuses further picks once NeedCount is
            // reached.
            mMaterials.Add(newMaterial);

            UpdateVisibleThumbnails();
            UpdateStatusView();
        }

        private void Uncheck(ImmutableCardModel card)
        {
            // Removes the first matching entry only. All visible thumbnails are re-evaluated
            // because freeing a slot can re-enable cards.
            mMaterials.Remove(card);

            UpdateVisibleThumbnails();
            UpdateStatusView();
        }

        // 可視駒のサムネイルを更新
        private void UpdateVisibleThumbnails()
        {
            // Only thumbnails currently shown are updated here; the others get the same treatment
            // through DelegateAppearCards when they appear.
            var thumbs = mMaterialsView_mc.GetVisibleThumbnails();
            for (int i = 0, size = thumbs.Length; i < size; i++)
            {
                UpdateThumbnail(thumbs[i]);
            }
        }

        // サムネイル個別更新
        private void UpdateThumbnail(CardThumbnail thumb)
        {
            // The disable reason is recomputed even for checked cards, so a checked card reports
            // MAX_SELECTED once the count is full; Checked is what still lets it be unchecked.
            thumb.DisableReason = ValidateSelectable(thumb.Card);
            thumb.Checked = mMaterials.Contains(thumb.Card);
        }

        // 選択可能不可判定
        private CardDisableReason ValidateSelectable(ImmutableCardModel materialCard)
        {
            // ベース駒自身かどうか
            if (mBaseCard == materialCard)
            {
                // The tests run in a fixed order and the first failure wins, so the base card
                // always reports EVOLUTION_TARGET, even when the count is full.
                return CardDisableReason.EVOLUTION_TARGET;
            }

            // 既に素材数が規定に達している場合
            if (mTargetNeedItem.NeedCount <= mMaterials.Count)
            {
                // With NeedCount 3 and 2 picks, 3 <= 2 is false and the checks continue; at 3
                // picks every further card stops here.
                return CardDisableReason.MAX_SELECTED;
            }

            // 指定アイテムと一致しているか
            if (!mTargetNeedItem.ValidateMaterialCard(materialCard))
            {
                // Whether the card fits the requirement is decided by the requirement model.
                return CardDisableReason.MISMATCH_ITEM;
            }

            // 保護設定済みかどうか
            if (materialCard.IsProtect)
            {
                // Protection is tested after matching, so a protected card of the wrong kind
                // reports MISMATCH_ITEM.
                return CardDisableReason.PROTECTED;
            }

            // 既に選択されているカード + 選択対象のカードで
            // デッキ作成チェックして成立するかどうか
            var checkMaterials = new List<ImmutableCardModel>(mMaterials);
            // The trial set is the current picks plus the candidate plus the other requirements'
            // picks, so the deck check sees every card this evolution would consume, not just this
            // requirement's share.
            checkMaterials.Add(materialCard);
            checkMaterials.AddRange(mUsingOtherMaterials);

            if (!mDeckValidator.IsCreatableNormalDeck(checkMaterials))
            {
                return CardDisableReason.DECK;
            }

            // リーダー中かどうか
            if (mDeckValidator.IsUsingLeaderCard(materialCard))
            {
                // The leader test runs last, so a leader card that also fails the deck check
                // reports DECK rather than LEADER.
                return CardDisableReason.LEADER;
            }

            return CardDisableReason.OK;
        }

        private void ShowDisableReasonAlert(CardDisableReason reason, ImmutableCardModel card)
        {
            var layer = CameraHelper.AlertLayer;
            // Each reason maps to its own alert; only LEADER needs a deck name, which comes from
            // the leader-specific lookup.
            switch (reason)
            {
                case CardDisableReason.EVOLUTION_TARGET:
                    AlertsFactory.CreateCantEvolutionForTarget(layer);
                    break;

                case CardDisableReason.MAX_SELECTED:
                    // The alert receives the required count, for example 3.
                    AlertsFactory.CreateCantEvolutionForTooManyItem(layer, mTargetNeedItem.NeedCount);
                    break;

                case CardDisableReason.MISMATCH_ITEM:
                    AlertsFactory.CreateCantEvolutionForMismatchItem(layer);
                    break;

                case CardDisableReason.LEADER:
                {
                    var deckName = mDeckValidator.GetUsingDeckNameAsLeader(card);
                    AlertsFactory.CreateCantEvolutionForUsingLeaderCard(layer, deckName);
                    break;
                }

                case CardDisableReason.DECK:
                    AlertsFactory.CreateCantEvolutionForCreateDeck(layer);
                    break;

                case CardDisableReason.PROTECTED:
                    AlertsFactory.CreateCantEvolutionForProtect(layer);
                    break;

                default:
                    // OK or any unlisted reason lands here. ConfirmThenCheck calls this method
                    // only when the reason is not OK, so on that path reaching this case only
                    // logs.
                    UnityEngine.Debug.LogError("Invalid disable reason? Check your logic.\n" + reason);
                    break;
            }
        }
    }
}
