/*
 * Data holders and orderings for card selection: containers for candidate cards and for a deck
 * result, per-tribe counts over a card list or a pair of cards, and comparers that sort cards or
 * pairs by cost, strength, strength per cost or tribe count. Strength values come from
 * AutoDeckHelper.GetStrength and GetStrengthPerCost, so the card and strength comparers order by
 * whatever those return. Only the GOD, DEMON and DRAGON tribes are counted; cards of other tribes
 * are skipped. TribeCounter also checks a counted list against the tribe minimum tied to a
 * DeckMaster.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;


namespace BraleZo.ReversiD.Main.Helpers
{
  public class UsableCardData
  {
    public List<ImmutableCardModel> usableCard;
    public int minCost = 1000;
    public int godCount;
    public int evilCount;
    public int dragonCount;
    public int maxCost;
  }

  /// <summary>
  /// Holds the outcome of a deck build: a success flag, the alert message and the card list.
  /// </summary>
  public class AutoDeckHelperInfo
  {
    public bool isSuccess;
    public AlertDefinition.Message errorCode;
    public List<ImmutableCardModel> deck;

    public AutoDeckHelperInfo(bool isSuccess, AlertDefinition.Message errorCode, List<ImmutableCardModel> deck)
    {
      this.isSuccess = isSuccess;
      this.errorCode = errorCode;
      this.deck = deck;
    }
  }

  public class TribeCounter
  {
    public Dictionary<Tribe, int> count;

    // 種族TribeのCountの多い種族
    public Tribe theMost = Tribe.GOD;
    // 種族TribeのCountの少ない種族
    public Tribe theLeast = Tribe.GOD;

    /// <summary>
    /// Counts over list1 plus the optional list2, merged into a new list so neither argument is
    /// changed. list1 must not be null, because AddRange throws on null.
    /// </summary>
    public TribeCounter(List<ImmutableCardModel> list1, List<ImmutableCardModel> list2 = null)
    {
      List<ImmutableCardModel> list = new List<ImmutableCardModel>();
      list.AddRange(list1);
      if (list2 != null) {
        list.AddRange(list2);
      }

      // All three tribes start at 0, so later lookups never miss a key, even for an empty list.
      count = new Dictionary<Tribe, int>();
      count.Add(Tribe.GOD, 0);
      count.Add(Tribe.DEMON, 0);
      count.Add(Tribe.DRAGON, 0);

      for (int i = 0; i < list.Count; i++) {
        if (list[i].Tribe == Tribe.GOD) {
          count[Tribe.GOD]++;
        } else if (list[i].Tribe == Tribe.DEMON) {
          count[Tribe.DEMON]++;
        } else if (list[i].Tribe == Tribe.DRAGON) {
          count[Tribe.DRAGON]++;
        }
      }

      List<Tdata> temp = new List<Tdata>();
      temp.Add(new Tdata(Tribe.GOD, count[Tribe.GOD]));
      temp.Add(new Tdata(Tribe.DEMON, count[Tribe.DEMON]));
      temp.Add(new Tdata(Tribe.DRAGON, count[Tribe.DRAGON]));

      // Sorting ascending by count puts the least tribe first and the most last. Example: GOD 5,
      // DEMON 2, DRAGON 8 give theLeast DEMON and theMost DRAGON. List.Sort is unstable, so which
      // of several tied tribes is picked is not fixed.
      temp.Sort((a, b) => { return a.cnt - b.cnt; });

      theLeast = temp[0].t;
      theMost = temp[temp.Count - 1].t;
    }

    /// <summary>
    /// The single-tribe masters need at least 10 cards of one tribe (COMBINATION: GOD, CONTROL:
    /// DEMON, BEATDOWN: DRAGON). DECK needs at least 4 of each tribe, NONE always passes, and any
    /// other value fails.
    /// </summary>
    public bool IsDeckMasterEnough(DeckMaster targetDeckMaster)
    {
      if (targetDeckMaster == DeckMaster.COMBINATION) {
        if (count[Tribe.GOD] >= 10) {
          return true;
        }
      } else if (targetDeckMaster == DeckMaster.CONTROL) {
        if (count[Tribe.DEMON] >= 10) {
          return true;
        }
      } else if (targetDeckMaster == DeckMaster.BEATDOWN) {
        if (count[Tribe.DRAGON] >= 10) {
          return true;
        }
      } else if (targetDeckMaster == DeckMaster.DECK) {
        if (count[Tribe.DRAGON] >= 4 && count[Tribe.GOD] >= 4 && count[Tribe.DEMON] >= 4) {
          return true;
        }
      } else if (targetDeckMaster == DeckMaster.NONE) {
        return true;
      }

      return false;
    }

    private class Tdata
    {
      public Tribe t;
      public int cnt;
      public Tdata(Tribe t, int cnt)
      {
        this.t = t;
        this.cnt = cnt;
      }
    }
  }

  public class PairData
  {
    public int totalCost;
    // 種族数
    public Dictionary<Tribe, int> count;

    public ImmutableCardModel card1;
    public ImmutableCardModel card2;

    /// <summary>
    /// The two costs are summed, and each card adds one to its tribe's count, so two cards of one
    /// tribe give 2 there. Example: a GOD of cost 3 and a DRAGON of cost 4 give totalCost 7, GOD 1,
    /// DEMON 0, DRAGON 1.
    /// </summary>
    public PairData(ImmutableCardModel card1, ImmutableCardModel card2)
    {
      this.card1 = card1;
      this.card2 = card2;
      this.totalCost = this.card1.Cost + this.card2.Cost;

      this.count = new Dictionary<Tribe, int>();
      this.count.Add(Tribe.GOD, 0);
      this.count.Add(Tribe.DEMON, 0);
      this.count.Add(Tribe.DRAGON, 0);

      if (this.card1.Tribe == Tribe.GOD) {
        count[Tribe.GOD]++;
      }
      if (this.card2.Tribe == Tribe.GOD) {
        count[Tribe.GOD]++;
      }
      if (this.card1.Tribe == Tribe.DEMON) {
        count[Tribe.DEMON]++;
      }
      if (this.card2.Tribe == Tribe.DEMON) {
        count[Tribe.DEMON]++;
      }
      if (this.card1.Tribe == Tribe.DRAGON) {
        count[Tribe.DRAGON]++;
      }
      if (this.card2.Tribe == Tribe.DRAGON) {
        count[Tribe.DRAGON]++;
      }
    }
  }

  /// <summary>
  /// Orders by ascending cost, and at equal cost the stronger card comes first. Example: two cost-3
  /// cards with strengths 5 and 8 put the 8 first.
  /// </summary>
  public class CostComparer : IComparer<ImmutableCardModel> {
    public int Compare(ImmutableCardModel x, ImmutableCardModel y)
    {
      if (x.Cost < y.Cost) return -1;
      if (x.Cost > y.Cost) return 1;
      else {
        var xStrength = AutoDeckHelper.GetStrength(x);
        var yStrength = AutoDeckHelper.GetStrength(y);

        if (xStrength < yStrength) return 1;
        if (xStrength > yStrength) return -1;
        return 0;
      }
    }
  }

  /// <summary>
  /// Orders by descending GetStrengthPerCost; equal values compare as 0.
  /// </summary>
  public class StePerCostDownComparer : IComparer<ImmutableCardModel> {
    public int Compare(ImmutableCardModel x, ImmutableCardModel y)
    {
      var xStrengthPerCost = AutoDeckHelper.GetStrengthPerCost(x);
      var yStrengthPerCost = AutoDeckHelper.GetStrengthPerCost(y);

      if (xStrengthPerCost < yStrengthPerCost) return 1;
      if (xStrengthPerCost > yStrengthPerCost) return -1;
      return 0;
    }
  }

  /// <summary>
  /// Orders by ascending GetStrength.
  /// </summary>
  public class StrengthUpComparer : IComparer<ImmutableCardModel>
  {
    public int Compare(ImmutableCardModel x, ImmutableCardModel y)
    {
      var xStrength = AutoDeckHelper.GetStrength(x);
      var yStrength = AutoDeckHelper.GetStrength(y);

      if (xStrength < yStrength) return -1;
      if (xStrength > yStrength) return 1;
      return 0;
    }
  }

  /// <summary>
  /// Orders by descending GetStrength.
  /// </summary>
  public class StrengthDownComparer : IComparer<ImmutableCardModel>
  {
    public int Compare(ImmutableCardModel x, ImmutableCardModel y)
    {
      var xStrength = AutoDeckHelper.GetStrength(x);
      var yStrength = AutoDeckHelper.GetStrength(y);

      if (xStrength < yStrength) return 1;
      if (xStrength > yStrength) return -1;
      return 0;
    }
  }

  public class PairStrengthComparer : IComparer<PairData>
  {
    private bool isUp = true;
    public PairStrengthComparer(bool isUp = true)
    {
      this.isUp = isUp;
    }

    public int Compare(PairData x, PairData y)
    {
      // A pair's strength is the sum of both cards' GetStrength values.
      var xStrength = AutoDeckHelper.GetStrength(x.card1) + AutoDeckHelper.GetStrength(x.card2);
      var yStrength = AutoDeckHelper.GetStrength(y.card1) + AutoDeckHelper.GetStrength(y.card2);

      // Returns 0 when the strengths are equal. isUp false reverses the order to descending.
      if (xStrength == yStrength) return 0;
      return ((xStrength - yStrength > 0) ? 1 : -1) * ((this.isUp == false) ? -1 : 1);
    }
  }

  public class PairTribeCountComparer : IComparer<PairData>
  {
    private Tribe targetTribe;
    private bool isUp = true;

    public PairTribeCountComparer(Tribe targetTribe, bool isUp = true)
    {
      this.targetTribe = targetTribe;
      this.isUp = isUp;
    }

    public int Compare(PairData x, PairData y)
    {
      // Subtracts x's count from y's, so with isUp true, pairs with more targetTribe cards sort
      // first; isUp false reverses this. Example: x with 2 and y with 0 give -2, which puts x
      // before y.
      var xNum = y.count[targetTribe] - x.count[targetTribe];
      return xNum * ((this.isUp == false) ? -1 : 1);
    }
  }
}
