/*
 * Creates select-menu icons as movie clips from the common select-menu SWF. Each public method
 * names a linkage, and Create builds the clip and sizes it to a 66-by-66 square. Some methods also
 * choose a frame from an enum or integer value. The sort-key and deck-type lookups log unknown
 * values and return null. DeckAt prefers a leader-card icon from IconFactory and falls back to a
 * deck-type icon.
 */
using BraleZo.ReversiD.Common;

public static class SelectMenuIconFactory
{
	public static pumpkin.display.DisplayObject Skill(){
		return Create(
		"Icon_Skill"
		);
	}

	public static pumpkin.display.DisplayObject ComboSkill(){
		return Create(
		"Icon_Combo"
		);
	}

	public static pumpkin.display.DisplayObject Fairy(){

		return Create(
		"Icon_Fairy"
		);
	}
	public static pumpkin.display.DisplayObject SkillFairy(){

		return Create(
		"Icon_SkillFairy"
		);
	}

	public static pumpkin.display.DisplayObject Tribe(){
		return Create(
		"Icon_Tribe"
		);
	}

	/// <summary>
	/// The frame is the tribe's integer enum value.
	/// </summary>
	public static pumpkin.display.DisplayObject TribeAt(BraleZo.ReversiD.Common.Tribe tribe){
		var mc = Create("Icon_Tribes");
		mc.gotoAndStop((int)tribe);
		return mc;
	}

	public static pumpkin.display.DisplayObject StampHowToGet(){
		var mc = Create("Icon_Stamp_HowToGet");
		return mc;
	}
	public static pumpkin.display.DisplayObject StampInUse(){
		var mc = Create("Icon_Stamp_InUse");
		return mc;
	}

	/// <summary>
	/// Type 0 selects the basic stamp icon; any other value selects the other category icon.
	/// </summary>
	public static pumpkin.display.DisplayObject StampCategory(int type){
		var mc = Create(type == 0 ? "Icon_Stamp_Basic" : "Icon_Stamp_Colabo");
		return mc;
	}

	public static pumpkin.display.DisplayObject CardType(){
		return Create(
			"Icon_CardType"
		);
	}

	/// <summary>
	/// The frame number is the type value, used as given.
	/// </summary>
	public static pumpkin.display.DisplayObject CardTypeAt(int type){
		var mc = Create("Icon_CardTypes");
		mc.gotoAndStop(type);
		return mc;
	}

	/// <summary>
	/// Several sort keys share icons with other methods: ELEMENT uses the Tribe icon, SKILL1 the
	/// Skill icon and SKILL2 the Combo icon.
	/// </summary>
	public static pumpkin.display.DisplayObject CardSortAt(CardSort value)
	{

		string linkageName = null;

		switch(value)
		{
		case CardSort.GETTIME:
			linkageName = "Icon_GetTime";
			break;
		case CardSort.RARITY:
			linkageName = "Icon_Rarity";
			break;
		case CardSort.ELEMENT:
			linkageName = "Icon_Tribe";
			break;
		case CardSort.TYPE:
			linkageName = "Icon_CardType";
			break;
		case CardSort.LEVEL:
			linkageName = "Icon_Level";
			break;
		case CardSort.HP:
			linkageName = "Icon_HP";
			break;
		case CardSort.ATTACK:
			linkageName = "Icon_Attack";
			break;
		case CardSort.COST:
			linkageName = "Icon_Cost";
			break;
		case CardSort.SKILL1:
			linkageName = "Icon_Skill";
			break;
		case CardSort.SKILL2:
			linkageName = "Icon_Combo";
			break;
		case CardSort.PURCHASE_FROM_TIME:
			linkageName = "Icon_FromTime";
			break;
		case CardSort.PURCHASE_TO_TIME:
			linkageName = "Icon_ToTime";
			break;
		case CardSort.PURCHASE_REVERSE_COIN_PRICE:
			linkageName = "Icon_NeedReverseCoin";
			break;
		case CardSort.FAVORITE:
			linkageName = "Icon_Favorite";
			break;
		case CardSort.ROOT_CARD_ID:
			linkageName = "Icon_SameChara";
			break;
		case CardSort.PLUS:
			linkageName = "Icon_PlusCard";
			break;
		default:
			// For an unlisted value, linkageName stays null, so the method logs and returns null.
			UnityEngine.Debug.LogError("Invalid value >> " + value);
			break;
		}

		if(linkageName == null)
		{
			return null;
		}

		return Create(
			linkageName
		);
	}

	public static pumpkin.display.DisplayObject DeckTypeAt(BraleZo.ReversiD.Common.DeckType value)
	{

		string linkageName = null;

		switch(value)
		{
		case DeckType.NORMAL:
			linkageName = "Icon_DeckNormal";
			break;
		case DeckType.CLASS_MATCH:
			linkageName = "Icon_DeckClassMatch";
			break;
		case DeckType.CUP:
			linkageName = "Icon_DeckCup";
			break;
		case DeckType.TRIAL_DECK:
			linkageName = "Icon_DeckTrial";
			break;
		default:
			// Unlisted deck types are logged and produce null.
			UnityEngine.Debug.LogError("Invalid value >> " + value);
			break;
		}

		if(linkageName == null)
		{
			return null;
		}

		return Create(
			linkageName
		);
	}

	/// <summary>
	/// This reuses the "Icon_Tribes" clip, choosing the frame by the deck master's integer value.
	/// </summary>
	public static pumpkin.display.DisplayObject DeckMasterAt(BraleZo.ReversiD.Common.DeckMaster deckMaster)
	{
		var mc  = Create("Icon_Tribes");
		mc.gotoAndStop((int)deckMaster);
		return mc;

	}

	public static pumpkin.display.DisplayObject DeckMaster(){
		return Create(
			"Icon_DeckRule"
			);
	}

	/// <summary>
	/// A null deck shows the normal deck-type icon. Otherwise the leader card icon at size 72 is
	/// used, falling back to the deck's type icon if that comes back null.
	/// </summary>
	public static pumpkin.display.DisplayObject DeckAt(BraleZo.ReversiD.Main.Models.ICardDeck deck)
	{

		if(deck == null)
		{
			return DeckTypeAt(DeckType.NORMAL);
		}

		var asset = IconFactory.LeaderCard(deck, 72);
		if(asset == null)
		{
			asset = DeckTypeAt(deck.Type);
		}
		return asset;

	}

	public static pumpkin.display.DisplayObject DeckMenuEdit(){
		return Create(
			"Icon_DeckMenu_Edit"
			);
	}
	public static pumpkin.display.DisplayObject DeckMenuClear(){
		return Create(
			"Icon_DeckMenu_Clear"
			);
	}
	public static pumpkin.display.DisplayObject DeckMenuSave(){
		return Create(
			"Icon_DeckMenu_Save"
			);
	}
	public static pumpkin.display.DisplayObject DeckMenuRestore(){
		return Create(
			"Icon_DeckMenu_Restore"
			);
	}

	/// <summary>
	/// The cost is appended to the linkage name, so a cost of 3 requests "Icon_Cost3".
	/// </summary>
	public static pumpkin.display.DisplayObject CostBy(int cost)
	{
		return Create(
		"Icon_Cost" + cost
		);
	}

	public static pumpkin.display.DisplayObject MaxCost()
	{
		return Create(
		"Icon_CostMax"
		);
	}

	public static pumpkin.display.DisplayObject SaveDate()
	{
		return Create(
			"Icon_Date"
			);
	}

	public static pumpkin.display.DisplayObject Season()
	{
		return Create(
			"Icon_Season"
			);
	}

	public static pumpkin.display.DisplayObject Favorite()
	{
		return Create(
			"Icon_Favorite"
			);
	}

	public static pumpkin.display.DisplayObject Leader()
	{
		return Create(
			"Icon_Leader"
			);
	}

	public static pumpkin.display.DisplayObject SavedGroup()
	{
		return Create(
			"Icon_SavedGroup"
			);
	}

	public static pumpkin.display.DisplayObject Alphabet(){
		return Create("Icon_Alphabet");
	}
	public static pumpkin.display.MovieClip Info(){
		return Create("Icon_DeckInfo");
	}


	/// <summary>
	/// Any type other than COMBAT, including unlisted values, gets the normal evolution icon.
	/// </summary>
	public static pumpkin.display.MovieClip EvolutionTypeAt(BraleZo.ReversiD.Common.EvolutionType type){
		switch(type){
		case EvolutionType.NORMAL:
			return Create("Icon_Evolve_Normal");
		case EvolutionType.COMBAT:
			return Create("Icon_Evolve_Combat");
		default:
			return Create("Icon_Evolve_Normal");
		}
	}

	/// <summary>
	/// A null clip is returned without sizing. Width and height are both set to size, so the icon
	/// is forced square.
	/// </summary>
	private static pumpkin.display.MovieClip Create(string linkageName, float size = 66)
	{

		var mc = BraleZo.ReversiD.Assets.LinkageSWF.CreateMovieClip(BraleZo.ReversiD.Assets.LinkageSWF.COMMON_SELECT_MENU, linkageName);
		if(mc != null)
		{
			mc.width = size;
			mc.height = size;
		}
		return mc;
	}
}
