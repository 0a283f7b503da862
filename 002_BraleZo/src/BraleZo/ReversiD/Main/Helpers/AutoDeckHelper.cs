/*
 * Builds the remaining slots of a 16-card deck from box cards that are not already in the target
 * deck, aiming at a cost budget and, when a deck master is set, at tribe counts. Rest filters the
 * box through GetUsableCards, which caps copies per root card id, and calls CreateRestDeckCards
 * only when at least 16 candidates remain. That method fills the open slots, swaps single cards to
 * move the total cost toward the budget, then repairs tribe counts with CheckType and paired
 * swaps. The candidate list is shared and changed throughout: picked cards leave it and some
 * swapped-out cards return to it. Each outcome is an AutoDeckHelperInfo with a success flag, an
 * alert message and the chosen cards.
 */
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// Every method is static and keeps no state of its own, so separate calls share only the lists
    /// the caller passes in.
    /// </summary>
    public static class AutoDeckHelper
    {
        /// <summary>
        /// 現在持っているカードにおいて最適なデッキを自動編成する
        /// </summary>
        /// <param name="deckAssist">デッキアシストモデル</param>
        /// <param name="targetDeck"></param>
        /// <param name="cardBox"></param>
        /// <returns></returns>
        public static AutoDeckHelperInfo Rest(IDeckAssist deckAssist, ICardDeck targetDeck, ICardBox cardBox)
        {
            // Candidates leave out cards already in targetDeck and copies beyond each root card's
            // limit. The check asks for 16 candidates even when fewer slots are open.
            UsableCardData usableCards = GetUsableCards(targetDeck, cardBox);
            if (usableCards.usableCard.Count >= 16)
            {
                return CreateRestDeckCards(deckAssist, targetDeck, usableCards);
            }
            else
            {
                // With too few candidates no selection is tried, and the info carries an empty
                // list and a shortage message rather than the cost-over message.
                return new AutoDeckHelperInfo(false, AlertDefinition.Message.AUTO_DECK_FAILURE_HAVE_CARDS, new List<ImmutableCardModel>());
            }
        }

        /// <summary>
        /// 渡されたモデルの戦闘力を戻す
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public static float GetStrength(ImmutableCardModel card)
        {
            // HP is weighted by 1.2 and ATK is added unweighted: HP 100 and ATK 50 give 100 * 1.2
            // + 50 = 170.
            var atkRate = 1.2f;
            return card.HP * atkRate + card.ATK;
        }

        /// <summary>
        /// 渡されたモデルのコスト換算戦闘力を戻す
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public static float GetStrengthPerCost(ImmutableCardModel card)
        {
            // This divides strength by cost. A cost-2 card with strength 170 rates 85, so for the
            // same strength cheaper cards rank higher.
            return AutoDeckHelper.GetStrength(card) / card.Cost;
        }

        /// <summary>
        /// Logs a built deck for debugging: each card's name, tribe and cost, the summed cost, and
        /// tribe counts from a TribeCounter built from the deck and the already selected cards.
        /// </summary>
        private static void Print(List<ImmutableCardModel> deck, List<ImmutableCardModel> selectedDeck)
        {
            Debug.Log("元々選択しているコマ数:" + selectedDeck.Count + "  自動選択したコマ数：" + deck.Count);

            var total = 0;
            for (var i = 0; i < deck.Count; i++)
            {
                Debug.Log(i + ":" + deck[i].Name_JP + ", " + deck[i].Tribe + ", " + deck[i].Cost);
                total += deck[i].Cost;
            }
            Debug.Log("自動選択した総コスト " + total);

            var counter = new TribeCounter(deck, selectedDeck);
            Debug.Log("神" + counter.count[Tribe.GOD] + ", 魔" + counter.count[Tribe.DEMON] + ", 竜" + counter.count[Tribe.DRAGON]);
        }

        /// <summary>
        /// Builds the candidate list and the statistics that CreateRestDeckCards relies on. Box
        /// cards are matched against the deck by UqId and sorted. They are then admitted in that
        /// sorted order while a tally for each RootCardId stays below the card's DeckLimitCount.
        /// Tribe counts and the min and max cost cover admitted cards only.
        /// </summary>
        private static UsableCardData GetUsableCards(ICardDeck targetDeck, ICardBox cardBox)
        {
            var usableCardData = new UsableCardData();

            usableCardData.usableCard = new List<ImmutableCardModel>();
            var usableBox = new List<ImmutableCardModel>();

            // CardBoxから、targetDeckに含まれるカードを含まないもののみを取り出す
            foreach (ImmutableCardModel card in cardBox.Cards)
            {
                if (!targetDeck.Contains(card.UqId))
                {
                    usableBox.Add(card);
                }
            }

            // 戦闘力でSort
            usableBox.Sort(new StrengthDownComparer());

            // 採用数が上限に到達したカードを取り除く

            // すでに含まれているカード
            Dictionary<string, int> checkList = new Dictionary<string, int>();
            // The tally starts from the copies already in the deck, so those count against the
            // limit. Example: the deck holds 2 copies of a root with limit 3 and the box has 3
            // more. Only the first of those 3 in sorted order is admitted.
            foreach (ImmutableCardModel card in targetDeck)
            {
                var rootCardId = card.RootCardId;
                if (!checkList.ContainsKey(rootCardId))
                {
                    checkList[rootCardId] = 0;
                }
                checkList[rootCardId]++;
            }


            foreach (ImmutableCardModel card in usableBox)
            {
                var rootCardId = card.RootCardId;
                if (!checkList.ContainsKey(rootCardId))
                {
                    checkList[rootCardId] = 0;
                }

                // Because usableBox was sorted first, the copies kept for a root are the ones the
                // comparer puts earliest.
                var nowCount = checkList[rootCardId];
                if (nowCount < card.DeckLimitCount)
                {
                    checkList[rootCardId]++;

                    // テストの為の属性集計
                    if (card.Tribe == Tribe.GOD) { usableCardData.godCount++; }
                    else if (card.Tribe == Tribe.DEMON) { usableCardData.evilCount++; }
                    else if (card.Tribe == Tribe.DRAGON) { usableCardData.dragonCount++; }

                    // テストの為のコストチェック
                    if (usableCardData.minCost > card.Cost) { usableCardData.minCost = card.Cost; }
                    // minCost and maxCost bound the later cost swaps: a deck card already at
                    // maxCost is never traded up, and one at minCost is never traded down.
                    if (usableCardData.maxCost < card.Cost) { usableCardData.maxCost = card.Cost; }

                    usableCardData.usableCard.Add(card);
                }
            }

            return usableCardData;
        }

        /// <summary>
        /// Works in stages that each depend on the one before. It checks the budget and the tribes
        /// first, fills deckCount slots, then makes up to 1000 rounds of single-card cost swaps,
        /// then repairs tribes. costAssist is the budget left after the cards already chosen. The
        /// chosen cards themselves are never swapped, only counted. Example: AssistCost 60 with 6
        /// selected cards costing 20 gives costAssist 40 and deckCount 10.
        /// </summary>
        private static AutoDeckHelperInfo CreateRestDeckCards(IDeckAssist deckAssist, ICardDeck targetDeck, UsableCardData usableCardData)
        {
            AutoDeckHelperInfo info = null;

            var costAssist = deckAssist.AssistCost - targetDeck.GetCostTotal();
            // The same 16 that Rest requires of the candidates; with 6 cards already chosen, 10
            // slots remain.
            var deckCount = 16 - targetDeck.Count;

            // 既に選択中のカード
            var selectedDeck = targetDeck.ToList();

            var totalCost = 0;
            var resultDeck = new List<ImmutableCardModel>();

            // 残りのデッキ枚数が0以下、またはコスト調整値が0以下の場合はエラーを返す
            if (deckCount <= 0 || costAssist <= 0)
            {
                // A full deck and a spent budget both return this cost-over message with an empty
                // list.
                info = new AutoDeckHelperInfo(false, AlertDefinition.Message.AUTO_DECK_FAILURE_COST_OVER, resultDeck);
                return info;
            }

            // 候補の戦闘力順に並び替える
            usableCardData.usableCard.Sort(new StePerCostDownComparer());

            // 選択されていない、候補の骸子を集計
            var targetCounter = new TribeCounter(selectedDeck, usableCardData.usableCard);
            // targetCounter is built from the selected cards and every candidate, so its check
            // below covers all cards that could end up in the deck; selectedCounter sees the
            // selected cards alone.
            var selectedCounter = new TribeCounter(selectedDeck, null);

            // Selected cards can never be swapped out, so they are checked first. The build fails
            // at once when more than 6 of them fall outside the master's tribe (GOD for
            // COMBINATION, DEMON for CONTROL, DRAGON for BEATDOWN), or when DECK has more than 8
            // of any one tribe. && binds tighter than ||, so each master's condition stands on its
            // own.
            if (deckAssist.AssistDecKMaster != DeckMaster.NONE)
            {
                // もともと入っているカードで対象外の種族の枚数が多すぎる場合、
                // NGを出す
                if (deckAssist.AssistDecKMaster == DeckMaster.COMBINATION &&
                    selectedCounter.count[Tribe.DEMON] + selectedCounter.count[Tribe.DRAGON] > 6 ||
                    deckAssist.AssistDecKMaster == DeckMaster.CONTROL &&
                    selectedCounter.count[Tribe.GOD] + selectedCounter.count[Tribe.DRAGON] > 6 ||
                    deckAssist.AssistDecKMaster == DeckMaster.BEATDOWN &&
                    selectedCounter.count[Tribe.GOD] + selectedCounter.count[Tribe.DEMON] > 6 ||
                    deckAssist.AssistDecKMaster == DeckMaster.DECK &&
                    (selectedCounter.count[Tribe.GOD] > 8 ||
                   selectedCounter.count[Tribe.DEMON] > 8 || selectedCounter.count[Tribe.DRAGON] > 8))
                {
                    info = new AutoDeckHelperInfo(false, AlertDefinition.Message.AUTO_DECK_FAILURE_FOR_ALREADY_SELETED, resultDeck);
                    return info;
                }

                // 選択中のデッキがデッキマスターに対して不足していたら、NGを返す
                if (!targetCounter.IsDeckMasterEnough(deckAssist.AssistDecKMaster))
                {
                    // Each failure message names the tribe that GetNeedTribeByDeckMaster assigns
                    // to that master; DECK gets a general message.
                    if (deckAssist.AssistDecKMaster == DeckMaster.COMBINATION)
                    {
                        info = new AutoDeckHelperInfo(false, AlertDefinition.Message.AUTO_DECK_FAILURE_GOD_NOT_ENOUGH, resultDeck);
                    }
                    else if (deckAssist.AssistDecKMaster == DeckMaster.CONTROL)
                    {
                        info = new AutoDeckHelperInfo(false, AlertDefinition.Message.AUTO_DECK_FAILURE_EVIL_NOT_ENOUGH, resultDeck);
                    }
                    else if (deckAssist.AssistDecKMaster == DeckMaster.BEATDOWN)
                    {
                        info = new AutoDeckHelperInfo(false, AlertDefinition.Message.AUTO_DECK_FAILURE_DRAGON_NOT_ENOUGH, resultDeck);
                    }
                    else if (deckAssist.AssistDecKMaster == DeckMaster.DECK)
                    {
                        info = new AutoDeckHelperInfo(false, AlertDefinition.Message.AUTO_DECK_FAILURE_DECK_NOT_ENOUGH, resultDeck);
                    }

                    return info;
                }
            }

            // 最初のイテレーションでは、4強のカードが選ばれないようにする
            var isFourAllowed = false;
            // isFourAllowed is passed as SelectTribeCard's ignoreTribe argument. On the first pass
            // over the candidates only cards of the needed tribe are taken. Every later pass
            // ignores tribe, so any candidate below the default 10000 cost limit can fill the
            // rest. For DECK the needed tribe follows resultDeck.Count, cycling GOD, DEMON, DRAGON
            // as slots fill.
            while (resultDeck.Count != deckCount)
            {
                for (var i = 0; i < usableCardData.usableCard.Count; i++)
                {
                    if (resultDeck.Count < deckCount)
                    {
                        ImmutableCardModel checkTargetCard = null;
                        // With no master the tribe is ignored from the first pass onward.
                        if (deckAssist.AssistDecKMaster != DeckMaster.NONE)
                        {
                            checkTargetCard = SelectTribeCard(
                                    GetNeedTribeByDeckMaster(deckAssist.AssistDecKMaster, resultDeck.Count)
                                    , usableCardData.usableCard[i], isFourAllowed);
                        }
                        else
                        {
                            checkTargetCard = SelectTribeCard(
                                    GetNeedTribeByDeckMaster(deckAssist.AssistDecKMaster)
                                    , usableCardData.usableCard[i], true);
                        }
                        if (checkTargetCard != null)
                        {
                            resultDeck.Add(checkTargetCard);
                            // Removing the pick keeps it from being chosen twice, and i-- keeps
                            // the loop on the card that shifted into index i.
                            usableCardData.usableCard.RemoveRange(i, 1);
                            i--;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                isFourAllowed = true;
            }

            // In the cost stage, index counts back from the end of resultDeck after each sort,
            // starting at the last card, and wraps to 1 once it passes the front.
            // infiniteCheckCount caps the stage at 1000 rounds. It ends sooner when the total
            // equals costAssist or a branch breaks out.
            totalCost = GetTotalCost(resultDeck);
            var index = 1; // 反復するリストインデックス
            var infiniteCheckCount = 0; // 1000回ループして終わらないデッキを強制終了する

            while (infiniteCheckCount < 1000)
            {
                if (totalCost != costAssist)
                {
                    // 選択したカードの総コストが、コスト調整値より小さい場合
                    // コストの高いカードに入れ替える
                    if (totalCost < costAssist)
                    {
                        // Under budget: the card at resultDeck.Count - index in this sorted order
                        // is traded for a costlier candidate, so the deck size stays the same.
                        resultDeck.Sort(new StePerCostDownComparer());
                        // 効率の低いカードを外す
                        ImmutableCardModel changeTargetCard = resultDeck[resultDeck.Count - index];

                        // このカードが使用できるカードの中で最大のカードであれば次を検査する
                        if (changeTargetCard.Cost < usableCardData.maxCost)
                        {
                            // The trade only runs when the card costs less than maxCost, since no
                            // candidate can cost more than maxCost.
                            resultDeck.RemoveAt(resultDeck.Count - index);

                            // Candidates are searched in strength order here, not per-cost order.
                            // isCompareMax false makes SelectTribeCard demand a cost strictly
                            // above the removed card's, so removing a cost-3 card admits only
                            // cards costing 4 or more. The first pass requires the needed tribe
                            // and the second ignores it.
                            usableCardData.usableCard.Sort(new StrengthDownComparer());

                            // 最初のイテレーションでは、4強のカードが選ばれないようにする
                            isFourAllowed = false;
                            var isContinue = false;
                            while (!isContinue)
                            {
                                for (var i = 0; i < usableCardData.usableCard.Count; i++)
                                {
                                    ImmutableCardModel checkTargetCard = null;
                                    if (deckAssist.AssistDecKMaster != DeckMaster.NONE)
                                    {
                                        checkTargetCard = SelectTribeCard(
                                                GetNeedTribeByDeckMaster(deckAssist.AssistDecKMaster, resultDeck.Count),
                                                usableCardData.usableCard[i], isFourAllowed, changeTargetCard.Cost, false);
                                    }
                                    else
                                    {
                                        checkTargetCard = SelectTribeCard(
                                                GetNeedTribeByDeckMaster(deckAssist.AssistDecKMaster),
                                                usableCardData.usableCard[i], true, changeTargetCard.Cost, false);
                                    }
                                    if (checkTargetCard != null)
                                    {
                                        resultDeck.Add(checkTargetCard);
                                        usableCardData.usableCard.RemoveRange(i, 1);

                                        totalCost = GetTotalCost(resultDeck);
                                        i--;

                                        isContinue = true;
                                        break;
                                    }
                                }

                                // 4枚を許可していて、外から入れることができなかったらデッキから戻して終了する
                                if (isFourAllowed && !isContinue)
                                {
                                    // When nothing costlier exists even with tribe ignored, the
                                    // removed card goes back to the end of resultDeck and the deck
                                    // holds the same cards as before.
                                    resultDeck.Add(changeTargetCard);
                                    break;
                                }

                                isFourAllowed = true;
                            }

                            // コスト調整値を超えたら、入れたカードを戻して終了
                            totalCost = GetTotalCost(resultDeck);
                            // A trade that overshoots is undone: Add put the replacement last, so
                            // RemoveAt takes it out. The break then leaves the whole cost loop, so
                            // in this direction the result stays under budget rather than meeting
                            // it exactly.
                            if (totalCost > costAssist)
                            {
                                resultDeck.RemoveAt(resultDeck.Count - 1);
                                resultDeck.Add(changeTargetCard);
                                break;
                            }
                        }

                        // After a trade the deck is re-sorted next round, so index refers to the
                        // new order.
                        index++;
                        if (index > resultDeck.Count)
                        {
                            index = 1;
                        }
                    }
                    else
                    {
                        // Over budget: the card at resultDeck.Count - index is traded for a
                        // cheaper candidate, and index resets to 1 after each successful trade.
                        resultDeck.Sort(new StePerCostDownComparer());
                        // ベストエフォートなカードを外す
                        ImmutableCardModel changeTargetCard = resultDeck[resultDeck.Count - index];

                        // このカードが使用できるカードの中で最小のカードであれば次を検査する
                        if (changeTargetCard.Cost > usableCardData.minCost)
                        {
                            resultDeck.RemoveAt(resultDeck.Count - index);
                            // 削除する前のBEのカードを登録する
                            usableCardData.usableCard.Add(changeTargetCard);

                            // The removed card returns to the candidates before the search. It
                            // cannot win its own slot back, because the default isCompareMax needs
                            // a cost strictly below its own.
                            usableCardData.usableCard.Sort(new StePerCostDownComparer());
                            // 最初のイテレーションでは、4強のカードが選ばれないようにする
                            isFourAllowed = false;
                            bool isContinue = false;
                            while (!isContinue)
                            {
                                for (var i = 0; i < usableCardData.usableCard.Count; i++)
                                {
                                    ImmutableCardModel checkTargetCard = null;
                                    if (deckAssist.AssistDecKMaster != DeckMaster.NONE)
                                    {
                                        // For DECK the first pass keeps the removed card's tribe,
                                        // so tribe balance is not disturbed. Other masters use
                                        // their single fixed tribe.
                                        if (deckAssist.AssistDecKMaster == DeckMaster.DECK)
                                        {
                                            // デッキ推奨の場合は外すターゲットをもとにチェックする
                                            checkTargetCard = SelectTribeCard(
                                                changeTargetCard.Tribe,
                                                usableCardData.usableCard[i], isFourAllowed, changeTargetCard.Cost);
                                        }
                                        else
                                        {
                                            checkTargetCard = SelectTribeCard(
                                                    GetNeedTribeByDeckMaster(deckAssist.AssistDecKMaster, resultDeck.Count),
                                                    usableCardData.usableCard[i], isFourAllowed, changeTargetCard.Cost);
                                        }
                                    }
                                    else
                                    {
                                        checkTargetCard = SelectTribeCard(
                                                GetNeedTribeByDeckMaster(deckAssist.AssistDecKMaster),
                                                usableCardData.usableCard[i], true, changeTargetCard.Cost);
                                    }
                                    if (checkTargetCard != null)
                                    {
                                        resultDeck.Add(checkTargetCard);
                                        usableCardData.usableCard.RemoveRange(i, 1);
                                        i--;

                                        index = 1;
                                        isContinue = true;

                                        break;
                                    }
                                }

                                // 4枚を許可していて、外から入れることができなかったらデッキから戻して終了する
                                if (isFourAllowed && !isContinue)
                                {
                                    // With no cheaper card at all, the removed card moves from the
                                    // candidates back into the deck, and index moves on to the
                                    // next card from the end.
                                    resultDeck.Add(changeTargetCard);
                                    usableCardData.usableCard.Remove(changeTargetCard);
                                    index++;
                                    break;
                                }

                                isFourAllowed = true;
                            }

                            totalCost = GetTotalCost(resultDeck);
                            // Dropping below the budget ends the cost stage, so under-budget is
                            // accepted here. Example: budget 40 and total 45; trading a cost-5
                            // card for a cost-1 card gives 41 and the loop goes on. A later trade
                            // down to 38 stops it.
                            if (totalCost < costAssist)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // A card already at minCost has no cheaper substitute, so only index
                            // moves.
                            index++;
                        }

                        if (index > resultDeck.Count)
                        {
                            index = 1;
                        }
                    }
                }
                else
                {
                    // The total equals the budget exactly.
                    break;
                }

                infiniteCheckCount++;
            }

            // The tribe stage judges the target by counts over resultDeck together with the
            // selected cards.
            var targetCounterResult = new TribeCounter(resultDeck, selectedDeck);

            // 選択した候補から、足りない分を補った時点で骸子が足りていれば、そのまま終了させる
            if (deckAssist.AssistDecKMaster != DeckMaster.NONE)
            {
                // 骸子が足りてない場合、
                // 足りてないタイプのカードに入れ替える
                if (!targetCounterResult.IsDeckMasterEnough(deckAssist.AssistDecKMaster))
                {
                    if (deckAssist.AssistDecKMaster == DeckMaster.COMBINATION)
                    {
                        // CheckType swaps cards of the two other tribes for candidates of the
                        // master's tribe until the count is enough or the deck has been walked.
                        CheckType(resultDeck, deckAssist.AssistDecKMaster, GetNeedTribeByDeckMaster(deckAssist.AssistDecKMaster), new List<Tribe> { Tribe.DEMON, Tribe.DRAGON }, usableCardData, selectedDeck);
                    }
                    else if (deckAssist.AssistDecKMaster == DeckMaster.CONTROL)
                    {
                        CheckType(resultDeck, deckAssist.AssistDecKMaster, GetNeedTribeByDeckMaster(deckAssist.AssistDecKMaster), new List<Tribe> { Tribe.GOD, Tribe.DRAGON }, usableCardData, selectedDeck);
                    }
                    else if (deckAssist.AssistDecKMaster == DeckMaster.BEATDOWN)
                    {
                        CheckType(resultDeck, deckAssist.AssistDecKMaster, GetNeedTribeByDeckMaster(deckAssist.AssistDecKMaster), new List<Tribe> { Tribe.GOD, Tribe.DEMON }, usableCardData, selectedDeck);
                    }
                    else if (deckAssist.AssistDecKMaster == DeckMaster.DECK)
                    {
                        // For DECK, each round fixes the first tribe below 4 by swapping one card
                        // out of the currently most common tribe. The counts are rebuilt after
                        // every round, with 30 rounds at most.
                        var innerCount = 0;
                        while ((targetCounterResult.count[Tribe.GOD] < 4 ||
                               targetCounterResult.count[Tribe.DEMON] < 4 ||
                               targetCounterResult.count[Tribe.DRAGON] < 4) && innerCount < 30)
                        {
                            if (targetCounterResult.count[Tribe.GOD] < 4)
                            {
                                CheckType(resultDeck, DeckMaster.DECK, Tribe.GOD, new List<Tribe> { targetCounterResult.theMost }, usableCardData, selectedDeck);
                            }
                            else if (targetCounterResult.count[Tribe.DEMON] < 4)
                            {
                                CheckType(resultDeck, DeckMaster.DECK, Tribe.DEMON, new List<Tribe> { targetCounterResult.theMost }, usableCardData, selectedDeck);
                            }
                            else if (targetCounterResult.count[Tribe.DRAGON] < 4)
                            {
                                CheckType(resultDeck, DeckMaster.DECK, Tribe.DRAGON, new List<Tribe> { targetCounterResult.theMost }, usableCardData, selectedDeck);
                            }
                            targetCounterResult = new TribeCounter(resultDeck, selectedDeck);
                            innerCount++;
                        }
                    }
                }

                // その上で補充枚数が2枚以上あったかつ、まだデッキマスターに該当していない場合、
                // ペア単位の入れ替えを行って全体の骸子調整を取る
                if (!targetCounterResult.IsDeckMasterEnough(deckAssist.AssistDecKMaster) && deckCount >= 2)
                {
                    Debug.Log(deckAssist.AssistDecKMaster + "に属性調整 2");

                    // 補充枚数が2枚以上あったのに、骸子が足りてない場合
                    // 強さのポイントを犠牲に、デッキのペアを
                    // 属性が多く含まれる使用可能カードのペアと入れ替える

                    List<PairData> changeToPairs = null; // 使用可能カード間の組み合わせリスト
                    List<PairData> changeFromPairs = null; // デッキカード間の組み合わせリスト
                    var target = Tribe.GOD;
                    var isContinue = true;
                    var innerCount = 0;

                    while (isContinue)
                    {
                        if (deckAssist.AssistDecKMaster == DeckMaster.DECK)
                        {
                            // For DECK the target is whichever tribe is currently least counted,
                            // and the loop may repeat. Other masters run one round for their fixed
                            // tribe.
                            target = targetCounterResult.theLeast;
                        }
                        else
                        {
                            isContinue = false;
                            target = GetNeedTribeByDeckMaster(deckAssist.AssistDecKMaster);
                        }

                        changeToPairs = SelectABCPairFromUsableCard(usableCardData.usableCard, target);

                        changeFromPairs = new List<PairData>();
                        var idList = new List<string>();
                        // Each from-pair joins a deck card of Rarity C or above with a different
                        // deck card below C. The id built from both UqIds in list-index order lets
                        // each pair enter only once.
                        for (var i = 0; i < resultDeck.Count; i++)
                        {
                            if (resultDeck[i].Rarity >= Rarity.C)
                            {
                                for (var j = 0; j < resultDeck.Count; j++)
                                {
                                    if (resultDeck[j].Rarity < Rarity.C && i != j)
                                    {
                                        string id = (i >= j) ?
                                            resultDeck[j].UqId + "_" + resultDeck[i].UqId :
                                            resultDeck[i].UqId + "_" + resultDeck[j].UqId;
                                        if (idList.IndexOf(id) == -1)
                                        {
                                            var pd = new PairData(resultDeck[i], resultDeck[j]);
                                            idList.Add(id);
                                            changeFromPairs.Add(pd);
                                        }
                                    }
                                }
                            }
                        }

                        // The tribe-count sort runs last and sets the final order of each list;
                        // the false argument goes only to the from-pair comparers.
                        changeToPairs.Sort(new PairStrengthComparer());
                        changeToPairs.Sort(new PairTribeCountComparer(target));
                        changeFromPairs.Sort(new PairStrengthComparer(false));
                        changeFromPairs.Sort(new PairTribeCountComparer(target, false));

                        // For each from-pair only the first 100 to-pairs in sorted order are
                        // tried, and max is recomputed whenever the list shrinks.
                        var max = 100 <= changeToPairs.Count ? 100 : changeToPairs.Count;
                        var isChangeComplete = false;
                        var isRotateTribe = false;

                        for (var i = 0; i < changeFromPairs.Count; i++)
                        {
                            for (var j = 0; j < max; j++)
                            {
                                // The Contains checks skip from-pairs whose cards an earlier swap
                                // already took out. A swap needs a strictly higher target-tribe
                                // count in the to-pair and a to-pair totalCost no higher than the
                                // from-pair's. Example: a from-pair with totalCost 7 and count 0
                                // can give way to one with totalCost 6 and count 1.
                                if (resultDeck.Contains(changeFromPairs[i].card1) &&
                                    resultDeck.Contains(changeFromPairs[i].card2) &&
                                    changeFromPairs[i].count[target] < changeToPairs[j].count[target] &&
                                    changeFromPairs[i].totalCost >= changeToPairs[j].totalCost)
                                {
                                    // The deck cards taken out here are not returned to the
                                    // candidate list.
                                    resultDeck.Remove(changeFromPairs[i].card1);
                                    resultDeck.Remove(changeFromPairs[i].card2);
                                    resultDeck.Add(changeToPairs[j].card1);
                                    resultDeck.Add(changeToPairs[j].card2);

                                    // 入れ替えたカードを同じデッキに入れない
                                    RemoveFromChangeToPairs(changeToPairs, changeToPairs[j].card1, changeToPairs[j].card2);
                                    max = 100 <= changeToPairs.Count ? 100 : changeToPairs.Count;

                                    targetCounterResult = new TribeCounter(resultDeck, selectedDeck);
                                    isChangeComplete = targetCounterResult.IsDeckMasterEnough(deckAssist.AssistDecKMaster);
                                    // 目標数に到達した場合は抜ける
                                    if (isChangeComplete)
                                    {
                                        isContinue = false;
                                        break;
                                    }
                                    else
                                    {
                                        // デッキの場合、最も属性カウントが少ない骸子が
                                        // 新しくなった場合は、新しい骸子を対象に再スタートする
                                        if (deckAssist.AssistDecKMaster == DeckMaster.DECK && targetCounterResult.theLeast != target)
                                        {
                                            // For DECK, when another tribe becomes the least
                                            // counted, the round ends and the while loop restarts
                                            // with that tribe as the target.
                                            isRotateTribe = true;
                                            isContinue = true;
                                        }
                                    }
                                    // After one swap the j loop ends and the i loop moves on to
                                    // the next from-pair, unless completion or rotation breaks it
                                    // as well.
                                    break;
                                }
                            }

                            if (isChangeComplete || isRotateTribe)
                            {
                                break;
                            }
                        }
                        // 上記比較で行う限りループする回数を縛る
                        if (!isRotateTribe) { break; }
                        // Rounds repeat only after a tribe rotation, and innerCount ends the loop
                        // after its eleventh round.
                        innerCount++;
                        if (innerCount > 10) { isContinue = false; }
                    }
                }


                // Success here is judged on tribe counts only; cost and card count are not checked
                // again on this path.
                resultDeck.Sort(new StrengthDownComparer());
                targetCounterResult = new TribeCounter(resultDeck, selectedDeck);

                // デッキマスターに該当した場合はInfoを作る
                if (targetCounterResult.IsDeckMasterEnough(deckAssist.AssistDecKMaster))
                {
                    info = new AutoDeckHelperInfo(true, AlertDefinition.Message.NO_ERROR, resultDeck);
                }
                else
                {
                    info = new AutoDeckHelperInfo(false, AlertDefinition.Message.AUTO_DECK_FAILURE_BEST_EFFORT_BUT_ERROR, resultDeck);
                }
            }
            else
            {
                // With no master, success needs every open slot filled and a total within the
                // budget; a total below costAssist still counts as success.
                if (deckCount != resultDeck.Count || costAssist < GetTotalCost(resultDeck))
                {
                    // 枚数が足りないか、コスト調整値を超えている場合
                    info = new AutoDeckHelperInfo(false, AlertDefinition.Message.AUTO_DECK_FAILURE_COST_OVER, resultDeck);
                }
                else
                {
                    // デッキマスターにも該当した場合
                    info = new AutoDeckHelperInfo(true, AlertDefinition.Message.NO_ERROR, resultDeck);
                }
            }

            return info;
        }


        /// <summary>
        /// 与えられたpairsの中からcard1かcard2を含むpairを消去する
        /// </summary>
        /// <param name="pairs"></param>
        /// <param name="card1"></param>
        /// <param name="card2"></param>
        private static void RemoveFromChangeToPairs(List<PairData> pairs, ImmutableCardModel card1, ImmutableCardModel card2)
        {
            // After each removal, i-- makes sure the pair shifted into index i is checked too.
            // This runs after a pair swap, so no later swap can bring in a card that was just
            // added.
            for (var i = 0; i < pairs.Count; i++)
            {
                if (pairs[i].card1 == card1 || pairs[i].card2 == card1 || pairs[i].card1 == card2 || pairs[i].card2 == card2)
                {
                    pairs.RemoveAt(i);
                    i--;
                }
            }
        }

        
        /// <summary>
        /// targetDeckの中にあるカードをdeckType単位で切り替えて、
        /// 足りないdeckTypeのタイプに切り替えていく。戦績力オーダーで切り替えていく
        /// 特殊ケースのみ使用
        /// </summary>
        /// <param name="deck"></param>
        /// <param name="deckType"></param>
        /// <param name="changeToTribe"></param>
        /// <param name="changeFromTargetTribe"></param>
        /// <param name="usableCardData"></param>
        /// <param name="deckInCards"></param>
        private static void CheckType(List<ImmutableCardModel> deck, DeckMaster deckType, Tribe changeToTribe, 
            List<Tribe> changeFromTargetTribe, UsableCardData usableCardData, List<ImmutableCardModel> deckInCards)
        {
            // Walks the deck in order. For each card whose tribe is in changeFromTargetTribe, it
            // takes the first candidate in per-cost order that has tribe changeToTribe and costs
            // at most that card's cost. The two cards trade places, so the deck card lands in the
            // candidate list at the same index. Example: a cost-4 deck card gives a limit of 5,
            // and the strict test admits only candidates costing 4 or less. Counts over deck and
            // deckInCards are rebuilt after each position, and the walk stops once the master is
            // satisfied; for DECK it stops after the first swap.
            usableCardData.usableCard.Sort(new StePerCostDownComparer());

            // 選択されているカードの中で入れ替え対象のtribeのカードを、
            // changeToTribeのカードと入れ替える
            var isComplete = false;
            for (var i = 0; i < deck.Count; i++)
            {
                if (changeFromTargetTribe.IndexOf(deck[i].Tribe) > -1)
                {
                    for (var j = 0; j < usableCardData.usableCard.Count; j++)
                    {
                        var checkTargetCard = SelectTribeCard(changeToTribe, usableCardData.usableCard[j], false, deck[i].Cost + 1);
                        if (checkTargetCard != null)
                        {
                            var tmp = usableCardData.usableCard[j];
                            usableCardData.usableCard[j] = deck[i];
                            deck[i] = tmp;

                            // デッキの場合は1枚入れ替えたら終了する
                            if (deckType == DeckMaster.DECK) { isComplete = true; }
                            break;
                        }
                    }
                }

                if (isComplete) { break; }

                var counter = new TribeCounter(deck, deckInCards);
                if (counter.IsDeckMasterEnough(deckType)) { break; }
            }
        }

        /// <summary>
        /// Sums Cost over the list; an empty list gives 0.
        /// </summary>
        private static int GetTotalCost(List<ImmutableCardModel> deck)
        {
            var result = 0;
            foreach (var card in deck)
            {
                result += card.Cost;
            }
            return result;
        }

        // デッキマスターから、足りない骸子を返す
        private static Tribe GetNeedTribeByDeckMaster(DeckMaster deckMaster, int index = 0)
        {
            // COMBINATION, CONTROL and BEATDOWN each map to one fixed tribe. DECK rotates with
            // index modulo 3: index 4 gives 4 % 3 = 1, which is DEMON. Any other value, NONE
            // included, falls through to GOD. Callers pass ignoreTribe true for NONE, so that GOD
            // never filters anything.
            if (deckMaster == DeckMaster.COMBINATION)
            {
                return Tribe.GOD;
            }
            else if (deckMaster == DeckMaster.CONTROL)
            {
                return Tribe.DEMON;
            }
            else if (deckMaster == DeckMaster.BEATDOWN)
            {
                return Tribe.DRAGON;
            }
            else if (deckMaster == DeckMaster.DECK)
            {
                if (index % 3 == 0)
                {
                    return Tribe.GOD;
                }
                else if (index % 3 == 1)
                {
                    return Tribe.DEMON;
                }
                else
                {
                    return Tribe.DRAGON;
                }
            }

            return Tribe.GOD;
        }

        /// <summary>
        /// ターゲットのコマであるかどうかを確認
        /// </summary>
        /// <param name="checkTargetCard"></param>
        /// <returns></returns>
        private static ImmutableCardModel SelectTribeCard(Tribe targetTribe, ImmutableCardModel checkTargetCard, bool ignoreTribe, int costLimit = 10000, bool isCompareMax = true)
        {
            // Returns the card itself when it passes, otherwise null. isCompareMax true requires
            // Cost strictly below costLimit, and false requires it strictly above, so equality
            // never passes. ignoreTribe skips the tribe test. Otherwise GOD, DEMON or DRAGON must
            // match the card's Tribe, and any other targetTribe tests cost only.
            if (ignoreTribe)
            {
                if (isCompareMax)
                {
                    if (checkTargetCard.Cost < costLimit)
                    {
                        return checkTargetCard;
                    }
                }
                else
                {
                    if (checkTargetCard.Cost > costLimit)
                    {
                        return checkTargetCard;
                    }
                }

                return null;
            }

            if (targetTribe == Tribe.GOD)
            {
                if (isCompareMax)
                {
                    if (checkTargetCard.Tribe == Tribe.GOD && checkTargetCard.Cost < costLimit)
                    {
                        return checkTargetCard;
                    }
                }
                else
                {
                    if (checkTargetCard.Tribe == Tribe.GOD && checkTargetCard.Cost > costLimit)
                    {
                        return checkTargetCard;
                    }
                }
            }
            else if (targetTribe == Tribe.DEMON)
            {
                if (isCompareMax)
                {
                    if (checkTargetCard.Tribe == Tribe.DEMON && checkTargetCard.Cost < costLimit)
                    {
                        return checkTargetCard;
                    }
                }
                else
                {
                    if (checkTargetCard.Tribe == Tribe.DEMON && checkTargetCard.Cost > costLimit)
                    {
                        return checkTargetCard;
                    }
                }
            }
            else if (targetTribe == Tribe.DRAGON)
            {
                if (isCompareMax)
                {
                    if (checkTargetCard.Tribe == Tribe.DRAGON && checkTargetCard.Cost < costLimit)
                    {
                        return checkTargetCard;
                    }
                }
                else
                {
                    if (checkTargetCard.Tribe == Tribe.DRAGON && checkTargetCard.Cost > costLimit)
                    {
                        return checkTargetCard;
                    }
                }
            }
            else
            {
                if (isCompareMax)
                {
                    if (checkTargetCard.Cost < costLimit)
                    {
                        return checkTargetCard;
                    }
                }
                else
                {
                    if (checkTargetCard.Cost > costLimit)
                    {
                        return checkTargetCard;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// ターゲットのタイプを持つペアを検索
        /// </summary>
        /// <param name="usableCard"></param>
        /// <param name="targetTribe"></param>
        /// <returns></returns>
        private static List<PairData> SelectABCPairFromUsableCard(List<ImmutableCardModel> usableCard, Tribe targetTribe)
        {
            // Builds unordered pairs of different candidates, both with Rarity below B and at
            // least one of targetTribe. The id is built in list-index order, so visiting (i, j)
            // and (j, i) gives the same id and each pair enters once. Generation stops as soon as
            // the count exceeds 3000, so at most 3001 pairs come back, drawn from the earliest
            // candidates in list order.
            var resultCards = new List<PairData>();

            var idList = new List<string>();
            var isOverMax = false; // 3000を超えた場合trueにする
            for (var i = 0; i < usableCard.Count; i++)
            {
                if (usableCard[i].Rarity < Rarity.B)
                {
                    for (var j = 0; j < usableCard.Count; j++)
                    {
                        if (usableCard[j].Rarity < Rarity.B && i != j)
                        {
                            string id = (i >= j) ?
                                usableCard[j].UqId + "_" + usableCard[i].UqId :
                                usableCard[i].UqId + "_" + usableCard[j].UqId;
                            if (idList.IndexOf(id) == -1)
                            {
                                if (usableCard[i].Tribe == targetTribe || usableCard[j].Tribe == targetTribe)
                                {
                                    var pd = new PairData(usableCard[i], usableCard[j]);
                                    idList.Add(id);
                                    resultCards.Add(pd);

                                    if (resultCards.Count > 3000)
                                    {
                                        isOverMax = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                if (isOverMax) { break; }
            }

            return resultCards;
        }
    }
}
