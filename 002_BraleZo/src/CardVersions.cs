using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

/// <summary>
/// While InitWithJSON has not run, every card counts as contained.
/// </summary>
public static class CardVersions {
    static Dictionary<string,CardVersion> mVersions;

    public static bool Contains (string cardId) {
        if (mVersions == null) {
            return true;
        }
        return mVersions.ContainsKey (cardId);
    }

    public static void InitWithJSON (IEnumerable<JSONNode> cards) {
        mVersions = new Dictionary<string,CardVersion> ();
        foreach (var json in cards) {
            var version = new CardVersion ();
            version.Id = json["card_id"].Value;
            version.Voice = json["voice"].AsInt;

            // A duplicate card_id keeps the last entry.
            mVersions[version.Id] = version;
        }
    }

    /// <summary>
    /// The version of the card's voice bundle; 1 when the card is not listed.
    /// </summary>
    public static int VoiceAt (string cardId) {
        CardVersion version;
        if (mVersions == null || !mVersions.TryGetValue (cardId, out version)) {
            return 1;
        }
        return version.Voice;
    }

    /// <summary>
    /// Returns the id at the given position in dictionary order. An index out of range falls back
    /// to index 0. An empty map returns null, and the method throws if InitWithJSON has not
    /// run.
    /// </summary>
    public static string CardIdAt (int index) {
        int count = 0;
        string getId = null;
        mVersions.Values.ToList ().Find (version => {
            if (count == index) {
                getId = version.Id;
                return true;
            }
            count++;
            return false;
        });
        if (getId != null || mVersions.Count == 0) {
            return getId;
        }
        return CardIdAt (0);
    }
}

public class CardVersion {
    public string Id;
    public int Voice;

    public override string ToString () {
        return String.Format ("[CardVersion {0}]", Id);
    }
}
