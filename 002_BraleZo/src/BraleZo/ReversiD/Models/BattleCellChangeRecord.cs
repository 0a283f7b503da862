/*
 * Turns one cell modification into a record: the cell's column becomes X, its row becomes Y, and
 * To holds a text tag for what the cell became.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
	public class BattleCellChangeRecord
	{
		[JsonProperty("x")]
		public int X;
		
		[JsonProperty("y")]
		public int Y;
		
		[JsonProperty("to")]
		public string To;
		
		public BattleCellChangeRecord(ModificationInfo info, Region skillRegion)
		{
			X = info.cell.Col;
			Y = info.cell.Row;
			
			// An emptied cell gets only the empty tag, with no owner suffix.
			if (info.toEmpty)
			{
				To = "empty";
			}
			else
			{
				// Tribe takes priority over special type. A tribe outside the four cases, or
				// neither being set, leaves To null, and the suffix below then yields just _self
				// or _enemy.
				if (info.tribe != Tribe.NONE)
				{
					switch (info.tribe)
					{
						case Tribe.GOD: To = "god"; break;
						case Tribe.DEMON: To = "demon"; break;
						case Tribe.DRAGON: To = "dragon"; break;
						case Tribe.ALL: To = "charabuff"; break;
					}
				}
				else if (info.special != SpecialCellType.NONE)
				{
					switch (info.special)
					{
						case SpecialCellType.HEAL: To = "heal"; break;
						case SpecialCellType.DMG_A: To = "dmgA"; break;
						case SpecialCellType.DMG_B: To = "dmgB"; break;
						case SpecialCellType.QUESTION: To = "question"; break;
						default: To = String.Empty; break;
					}
				}
				
				// A BOTH owner gets no suffix. Otherwise the suffix is relative to the skill's
				// region, so an owner of WHITE with skillRegion WHITE turns heal into heal_self.
				if (info.owner != Region.BOTH)
				{
					if (skillRegion == info.owner)
	        		{
						To += "_self";
					}
					else
					{
						To += "_enemy";						
					}
				}
			}
		}
	}
}
