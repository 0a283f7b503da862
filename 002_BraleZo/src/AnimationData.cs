/*
 * Holds one animation timing entry, keyed by its at string, with a long time, an optional short
 * time and a comment, and writes it back to JSON.
 */
using UnityEngine;
using SimpleJSON;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Bridge;

public class AnimationData
{

    public string At
    {
        get;
        set;
    }

    public float Time_long
    {
        get;
        set;
    }

    public float Time_short
    {
        get;
        set;
    }

    public string Comment
    {
        get;
        set;
    }

    public bool HasShort
    {
        get;
        set;
    }

    public JSONClass ToJSON()
    {
        var json = new JSONClass();
        json[("at")] = At;
        json[("long")].AsFloat = Time_long;
        // The short key is written only when HasShort is set, the same rule used when entries are
        // read.
        if (HasShort)
        {
            json[("short")].AsFloat = Time_short;
        }
        json[("comment")] = Comment;

        return json;
    }
}
