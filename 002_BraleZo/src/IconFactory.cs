/*
 * Builds icon display objects, mostly by creating a named clip from the COMMON_ICON library. Some
 * icons are sized by width with scaleY copied from scaleX so their proportions hold. Others are
 * forced to a square through width and height, and multi-frame icons are stopped on the frame
 * whose number is the int value of the given enum. Reward and CreateDeckMaster choose among these
 * builders by a type value, and LeaderCard builds a card thumbnail instead of a library clip.
 */
using pumpkin.display;
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Views;

/// <summary>
/// アセットで作られるアイコン生成
/// </summary>
public static class IconFactory {
	/// <summary>
	/// Setting width and then copying scaleX to scaleY keeps the proportions: a clip 108 wide set
	/// to 54 ends at half size both ways.
	/// </summary>
	public static MovieClip UpdateBadge ( float width = 54 ) {

		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Icon_Update" );

		mc.width  = width;
		mc.scaleY = mc.scaleX;

		return ( mc );
	}

	public static MovieClip Official () {

		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Icon_Official" );
		return ( mc );
	}

	public static MovieClip Frined () {

		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Icon_Friend" );
		return ( mc );
	}

	public static MovieClip Gold () {

		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Icon_Gold" );
		return ( mc );
	}

	public static MovieClip StarPiece () {

		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Icon_StarPiece" );
		return ( mc );
	}

	public static MovieClip ReverseCoin_Square() {
		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "ReverseCoin_Square" );
		return mc;
	}

	public static MovieClip BattleCoin_Square() {
		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "BattleCoin_Square" );
		return mc;
	}

	public static MovieClip CupPoint_Square() {
		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "CupPoint_Square" );
		return mc;
	}

	public static MovieClip CupPoint_Circle( float size = 62f ) {
		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "CupPoint_Circle" );
		mc.width = size;
		mc.scaleY = mc.scaleX;
		return mc;
	}

	public static MovieClip ReverseCoin_S( float size ) {
		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "ReverseCoin_S" );
		mc.width = size;
		mc.scaleY = mc.scaleX;
		return mc;
	}

	public static MovieClip BattleCoin_Circle() {
		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "BattleCoin_Circle" );
		return mc;
	}

	public static MovieClip Gold_S( float size ) {
		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Gold_S" );
		mc.width = size;
		mc.scaleY = mc.scaleX;
		return mc;
	}

	public static MovieClip Tribe( Tribe tribe, float size = 80f ) {

		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Icon_Tribe" );
		// This builder and CardType return null when the clip can't be created; the others use the
		// result directly.
		if ( mc == null ) {
			return ( null );
		}

		// 種族ごとにコマ切れで作ってあるセルを再生する
		mc.gotoAndStop( ( int )tribe );

		// Width and height are both set, so the icon is square whatever its source proportions.
		mc.width  = size;
		mc.height = size;

		return ( mc );
	}

	public static MovieClip EvoItem( EvolutionItemType type, float size = 80f ) {

		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Icon_EvoItem" );

		// The frame is the enum's int value, as in Tribe.
		mc.gotoAndStop( ( int )type );

		mc.width  = size;
		mc.height = size;

		return ( mc );
	}

	public static MovieClip Class( ClassMatchId id = ClassMatchId.UNKNOWN ) {

		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Icon_Class" );
		// With no argument, the frame for ClassMatchId.UNKNOWN is shown.
		mc.gotoAndStop( ( int )id );

		return ( mc );
	}

	public static MovieClip Star( RarityStarStyle style ) {
		string linkageID = string.Empty;
		// Only PLAIN and EMBOSS map to a linkage name; any other style logs an error.
		switch ( style ) {
		case RarityStarStyle.PLAIN:
			linkageID = "Icon_Star_1"; break;
		case RarityStarStyle.EMBOSS:
			linkageID = "Icon_Star_2"; break;
		default:
			UnityEngine.Debug.LogError( "RarityStarType is invalid." ); break;
		}
		return ( LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, linkageID ) );
	}

	public static MovieClip Reward( ImmutableRewardModel reward ) {
		MovieClip mc = null;
		// Card and evolution item rewards get 80-unit square icons; the other listed types come
		// back at the clip's own size.
		switch ( reward.Type ) {
		case RewardType.CARD:
		    mc = IconFactory.Tribe( reward.Card.Tribe, 80f );
		    break;

		case RewardType.EVOITEM:
		    mc = IconFactory.EvoItem( reward.EvoItem.Type, 80f );
		    break;

		case RewardType.GOLD:
		    mc = IconFactory.Gold();
		    break;

		case RewardType.VC:
		    mc = IconFactory.StarPiece();
		    break;

		case RewardType.REVERSE_COIN:
			mc = IconFactory.ReverseCoin_Square();
			break;

		case RewardType.CUP_POINT:
			mc = IconFactory.CupPoint_Square();
			break;

		case RewardType.BATTLE_COIN:
			mc = IconFactory.BattleCoin_Square();
			break;

		default:
		    UnityEngine.Debug.LogError( "Invalid RewardType." );
		    // An unknown type logs an error and returns an empty MovieClip, so callers still get a
		    // non-null object.
		    mc = new MovieClip();
		    break;
		}
		return ( mc );
	}

	public static MovieClip Lilia( float size = 72 ) {

		var mc   = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Icon_Lilia" );
		// Pointer input is turned off on this icon.
		mc.mouseEnabled = false;
		mc.width = size;
		mc.scaleY = mc.scaleX;

		return ( mc );
	}

	public static MovieClip LiliaNavButton() {

		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Icon_LiliaNav" );
		return ( mc );
	}

	public static MovieClip CardType( int type ) {

		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Icon_CardType" );
		if ( mc == null ) {
			return ( null );
		}

		// The int goes straight to gotoAndStop as the frame number.
		mc.gotoAndStop( type );
		return mc;
	}

	public static MovieClip CupTitleId( CupTitleId id ) {

		var mc   = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "CupTitleId" );
		mc.gotoAndStop( ( int )id );

		return mc;
	}

	public static MovieClip CupRanking() {

		var mc   = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "CupRanking" );

		return mc;
	}

	public static MovieClip CupStreak() {

		var mc   = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "CupStreak" );

		return mc;
	}

	public static DisplayObject LeaderCard( ICardDeck deck, float size = 66f ) {
		// Returns null when there is no deck or the deck has no leader card.
		if ( deck == null ) {
			return ( null );
		}
		var leaderCard = deck.GetLeaderCard();
		if ( leaderCard == null ) {
			return ( null );
		}

		// Builds a card thumbnail with its status hidden, scales it to the given width with its
		// proportions kept, and fills it with the leader card using the GETTIME sort.
		var mc = CardThumbnail.Create( null, false, false );
		mc.StatusHidden = true;
		mc.width        = size;
		mc.scaleY       = mc.scaleX;

		mc.Update( leaderCard, CardSort.GETTIME );

		return ( mc );

	}

	/// <summary>
	/// デッキの決まり手を示すイコンを作る
	/// </summary>
	public static MovieClip CreateDeckMaster( DeckMaster deckMaster, float size = 56f ) {

		// Three values map to tribe icons looked up by name with Enum.Parse, which throws
		// ArgumentException if the name is missing from Tribe. DECK uses a mix clip, and every
		// other value falls back to a normal deck clip.
		MovieClip result = null;
		switch ( deckMaster ) {
		case DeckMaster.COMBINATION:
			result = IconFactory.Tribe( ( Tribe )Enum.Parse( typeof( Tribe ), "GOD" ), 80f );
			break;
		case DeckMaster.CONTROL:
			result = IconFactory.Tribe( ( Tribe )Enum.Parse( typeof( Tribe ), "DEMON" ), 80f );
			break;
		case DeckMaster.BEATDOWN:
			result = IconFactory.Tribe( ( Tribe )Enum.Parse( typeof( Tribe ), "DRAGON" ), 80f );
			break;
		case DeckMaster.DECK:
			result = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Deck_Mix" );
			break;
		default:
			result = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Deck_Normal" );
			break;
		}

		// These overwrite the 80 passed for tribe icons, so with the default size every result is
		// 56 by 56.
		result.width  = size;
		result.height = size;

		return result;
	}

	public static MovieClip CreateEvolutionTypeIcon( EvolutionType type, float width = 86.0f ) {
		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Icon_EvolutionState" );
		// Stops on the frame for the type, then sets the width and scales the height by the same
		// factor, 86 wide by default.
		mc.gotoAndStop( ( int )type );
		mc.width  = width;
		mc.scaleY = mc.scaleX;

		return ( mc );
	}

	public static MovieClip CreateWinTotal() {
		var mc = LinkageSWF.CreateMovieClip( LinkageSWF.COMMON_ICON, "Icon_WinTotal" );
		return ( mc );
	}
}
