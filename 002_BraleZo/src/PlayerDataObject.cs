/*
 * Player record holding an id, a name and a tribe derived from the first character of the id.
 */
using BraleZo.ReversiD.Common;

class PlayerDataObject {
	public PlayerDataObject(string id, string name) {
        Id = id;
		Name = name;

        // e maps to DEMON, g to GOD, and d or any other character to DRAGON. An empty id makes
        // Substring throw.
        switch (id.Substring(0, 1)) {
            case "e" : Tribe = Tribe.DEMON; break;
            case "g" : Tribe = Tribe.GOD; break;
            case "d" : Tribe = Tribe.DRAGON; break;
            default :  Tribe = Tribe.DRAGON; break;
        }
	}

	public string Id { get; set; }
	public Tribe Tribe { get; set; }
	public string Name { get; private set; }

	public override string ToString()
	{
		return string.Format("[PlayerDataObject: Id={0}, Tribe={1}, Name={2}]", this.Id, this.Tribe, this.Name);
	}
}
