/*
 * Carries state shared across one pass driven by a TurnStateMachine: a ModelVisitor, begin and end
 * labels, and many skill lists and flags that processing steps set to record fired skills, flipped
 * cells, protections and counters. Board, deck and region accessors forward to the ModelVisitor on
 * each read. The Add methods merge skill lists without repeating existing entries, and the Remove
 * methods mark the collected failures dead. SortAsInvokedOrder orders any skill list by position
 * in Invoked_AllSkills, so that list has to be filled as skills fire.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;

public class RoutingVisitor
{
	/// <summary>
	/// Only Invoked_AllSkills, Invoked_Combos, EntriedAura, Flipped and Invoked_4E get lists here.
	/// Every other list property stays null until assigned, so readers must check for null.
	/// </summary>
	public RoutingVisitor (ModelVisitor mVisitor, TurnStateMachine machine, string begin, string end, bool byAI)
	{
		this.MVisitor = mVisitor;
		this.StateMachine = machine;
		// A null begin or end falls back to "START" or "END".
		this.Begin = begin ?? "START";
		this.End = end ?? "END";
		this.ByAI = byAI;

		Invoked_AllSkills = new List<ISkill> ();
		Invoked_Combos = new List<ISkill> ();

		EntriedAura = new List<ISkill> ();
		Flipped = new List<ICell> ();

		Invoked_4E = new List<ISkill> ();
	}

	public ModelVisitor MVisitor { get; private set; }
	/// <summary>
	/// These read MVisitor on every access, so they reflect its current state; if the constructor
	/// was given a null mVisitor, they throw NullReferenceException.
	/// </summary>
	public IDeck Deck_Self { get { return MVisitor.Deck_self; } }
	public IDeck Deck_Opponent { get { return MVisitor.Deck_opponent; } }
	public IFlipLines Flines { get { return MVisitor.FLines; } }
	public IBoard Board { get { return MVisitor.Board; } }
	public Region PlayersRegion { get { return MVisitor.PlayersRegion; } }
	public Region TurnOwnerRegion { get { return MVisitor.TurnRegion; } }
	public bool IsPlayersTurn { get { return MVisitor.IsPlayersTurn; } }
	
	/// <summary>
	/// The order of this list is the key that SortAsInvokedOrder sorts by.
	/// </summary>
	public List<ISkill> Invoked_AllSkills { get; private set; }

	public List<ISkill> Invoked_Combos { get; private set; }

	public List<ISkill> Invoked_2C { get; set; }

	public List<ISkill> Invoked_2D { get; set; }
	public List<ISkill> Invoked_2D_Clockbomb { get; set; }

	public List<ISkill> Invoked_2E { get; set; }

	public List<ISkill> Invoked_2F { get; set; }

	public List<ISkill> Invoked_2G { get; set; }

	public List<ISkill> Invoked_2H { get; set; }

	public List<ISkill> Invoked_2L { get; set; }

	public List<ISkill> Invoked_2M { get; set; }

	public Reason Invoke_3H_Reason { get; set; }

	public List<ISkill> Invoked_3E { get; set; }

	public List<ISkill> Invoked_3F { get; set; }

	public ISkill Invoked_3G { get; set; }

	public ISkill Invoked_4C { get; set; }

	public List<ISkill> Invoked_4D { get; set; }

	public List<ISkill> Invoked_4E { get; set; }

	public List<ISkill> Invoked_4F { get; set; }

	public List<ISkill> Invoked_4J { get; set; }

	public List<ISkill> Invoked_5B { get; set; }

	public ISkill Invoked_5C_PieceProtection { get; set; }

	public List<ISkill> Invoked_5D_PieceCounters { get; set; }

	public List<ISkill> Invoked_5D_PieceCounterTraps { get; set; }

	public List<ISkill> Invoked_5D_Protections { get; set; }

	public List<ISkill> Invoked_5D_CounterTraps { get; set; }

	public List<ISkill> Invoked_5E { get; set; }

	public List<ISkill> Invoked_5F { get; set; }

	public List<ISkill> Invoked_5H { get; set; }

	public List<ISkill> Invoked_5I { get; set; }

	public List<ISkill> Invoked_6A { get; set; }

	public List<ISkill> Invoked_7A { get; set; }

	public List<ISkill> Invoked_7D_PieceProtections { get; set; }

	public List<ISkill> Invoked_7D_Protections { get; set; }

	public List<ISkill> Invoked_7D_PieceCounters { get; set; }

	public List<ISkill> Invoked_7D_PieceCounterTraps { get; set; }

	public List<ISkill> Invoked_7D_CounterTraps { get; set; }

	public List<ISkill> Invoked_8F { get; set; }

	public List<ISkill> Invoked_9A { get; set; }

	public List<ISkill> Invoked_9B { get; set; }

	public List<ISkill> Invoked_9C { get; set; }

	public List<ISkill> Invoked_10A { get; set; }

	public List<ISkill> Invoked_10B { get; set; }

	public bool CanInvokePlacedSkill { get; set; }

	public List<ISkill> PieceProtections { get; set; }

	public List<ISkill> FailedPieceProtections { get; set; }

	public List<ISkill> PieceCounters { get; set; }

	public List<ISkill> FailedPieceCounters { get; set; }

	public List<ICell> Flipped { get; private set; }

	public TurnStateMachine StateMachine { get; private set; }

	/// <summary>
	/// Only SetParentStateMachine sets this; otherwise it stays null.
	/// </summary>
	public TurnStateMachine StateMachine_Parent { get; private set; }

	public string Begin { get; private set; }

	public string End { get; private set; }

	public List<ISkill> EntriedAura { get; set; }

	public List<ISkill> DeadAura { get; set; }
	
	public bool InvokedPlacedSkill { get; set; }
	
	public bool IsPlacedSkillTrap { get; set; }
	
	public bool HasPlayerHeal { get; set; }
	
	public bool HasOpponentHeal { get; set; }
	
	public bool HasMazochisticDMG { get; set; }
	
	public bool QuitTraverse { get; set; }
	
	public bool PlacedTrapInOpponentTurn { get; set; }
	
	public bool ByAI { get; private set; }
	
	public bool UnPreventedPoison { get; set; }

	public bool ShootEnd { get; set; }

	public List<ICard> NewEntry_self { get; set; }
	public List<ICard> NewEntry_opponent { get; set; }

	public bool Pass4C { get; set; }
	
	public void AddPieceProtection( List<ISkill> protections )
	{
		// The first call stores the passed list itself, not a copy. Later calls build a new list
		// that appends only skills not already present according to Contains; for example, [A,B]
		// plus [B,C] gives [A,B,C]. Duplicates inside one passed list are kept. Once a list
		// exists, a null argument throws ArgumentNullException.
		PieceProtections = PieceProtections != null
			? PieceProtections.Concat( protections.Where( skill => ! PieceProtections.Contains( skill ) ) ).ToList()
			: protections;
	}

	public void AddFailedPieceProtection( List<ISkill> protections )
	{
		// This uses the same merge as AddPieceProtection, applied to FailedPieceProtections.
		FailedPieceProtections = FailedPieceProtections != null
			? FailedPieceProtections.Concat( protections.Where( skill => ! FailedPieceProtections.Contains( skill ) ) ).ToList()
			: protections;
	}

	public void RemoveFailedPieceProtections()
	{
		// Each skill is marked dead but the list is not cleared, so a second call marks the same
		// skills again.
		if( FailedPieceProtections != null) FailedPieceProtections.ForEach( skill => skill.IsDead = true );
	}

	public void AddPieceCounter( List<ISkill> counters )
	{
		// This uses the same merge as AddPieceProtection: the first list is stored by reference,
		// and later calls append only skills not yet present.
		PieceCounters = PieceCounters != null
			? PieceCounters.Concat( counters.Where( skill => ! PieceCounters.Contains( skill ) ) ).ToList()
			: counters;
	}

	public void AddFailedPieceCounter( List<ISkill> counters )
	{
		// This uses the same merge as AddPieceProtection, applied to FailedPieceCounters.
		FailedPieceCounters = FailedPieceCounters != null
			? FailedPieceCounters.Concat( counters.Where( skill => ! FailedPieceCounters.Contains( skill ) ) ).ToList()
			: counters;
	}

	public void RemoveFailedPieceCounters()
	{
		// As with the protections, the list keeps its entries after they are marked dead.
		if( FailedPieceCounters != null) FailedPieceCounters.ForEach( skill => skill.IsDead = true );
	}

	public void SetParentStateMachine( TurnStateMachine parentTsm )
	{
		this.StateMachine_Parent = parentTsm;
	}
	
	internal void SortAsInvokedOrder( List<ISkill> skills )
	{
		// IndexOf returns -1 for skills absent from Invoked_AllSkills, so they sort before every
		// invoked one. With Invoked_AllSkills [S1,S2,S3], sorting [S3,X,S1] gives [X,S1,S3].
		// List.Sort is not stable, so skills with equal positions, such as two absent ones, may
		// swap.
		skills.Sort( ( ISkill a, ISkill b ) =>
		            {
			            var x = Invoked_AllSkills.IndexOf( a );
			            var y = Invoked_AllSkills.IndexOf( b );
			            return x == y ? 0 : ( x <= y ? -1 : 1 );
		            } );
	}
}
