/*
 * Turns JSON entries for one asset category into AssetVersion records and indexes each record by
 * its Bundle key. The category decides which JSON keys hold the name and version and which file
 * prefix joins the path. Remove splits named entries off into a second instance, which is how a
 * category is divided into a full group and a subset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class AssetsVersionInfo : IEnumerable, IEnumerable<AssetVersion>
{
	private readonly List<AssetVersion> assetVersions = new List<AssetVersion>();

	public Dictionary<string, AssetVersion> BidToVersion { get; private set; }

	public AssetType Type { get; private set; }

	public int Count
	{
		get
		{
			return this.assetVersions.Count;
		}
	}

	public AssetsVersionInfo(IEnumerable<JSONNode> source, string path, AssetType type)
	{
		this.assetVersions = new List<AssetVersion>();
		// On null source or empty path the list stays empty and BidToVersion stays null, so
		// GetBundleVersion throws for this instance.
		if (source == null)
		{
			Debug.LogError("source is null");
			return;
		}
		if (string.IsNullOrEmpty(path))
		{
			Debug.LogError("path is null or empty");
			return;
		}
		this.Type = type;
		string nameKey;
		string dir;
		string versionKey;
		// Card types read card_id and their own version key and add a prefix, so path "piece/X"
		// with card_id "a1" gives Bundle "piece/X/piece_a1"; other types read Name and Version
		// with no prefix.
		switch (type)
		{
		case AssetType.PIECE:
			nameKey = "card_id";
			dir = "piece_";
			versionKey = "thumbnail";
			break;
		case AssetType.CHARA:
			nameKey = "card_id";
			dir = "chara_";
			versionKey = "wholebody";
			break;
		case AssetType.CHARA_1024:
			nameKey = "card_id";
			dir = "chara1024_";
			versionKey = "wholebody";
			break;
		case AssetType.BOSS:
			nameKey = "card_id";
			dir = "boss_";
			versionKey = "boss";
			break;
		default:
			nameKey = "Name";
			dir = string.Empty;
			versionKey = "Version";
			break;
		}
		this.assetVersions = (from json in source
		select new AssetVersion(json[nameKey].Value, string.Format("{0}/{1}", path, dir), json[versionKey].AsInt, json["Embed"].AsBool)).ToList<AssetVersion>();
		// ToDictionary throws if two entries produce the same Bundle key.
		this.BidToVersion = this.assetVersions.ToDictionary((AssetVersion av) => av.Bundle, (AssetVersion av) => av);
	}

	public AssetsVersionInfo(List<AssetVersion> dic, AssetType type)
	{
		this.Type = type;
		this.assetVersions = dic;
		this.BidToVersion = this.assetVersions.ToDictionary((AssetVersion av) => av.Bundle, (AssetVersion av) => av);
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.assetVersions.GetEnumerator();
	}

	public bool Contains(AssetVersion version)
	{
		return this.assetVersions.Contains(version);
	}

	public IEnumerator<AssetVersion> GetEnumerator()
	{
		return this.assetVersions.GetEnumerator();
	}

	public AssetsVersionInfo Remove(params string[] names)
	{
		// Moves every entry whose Name exactly equals one of names into a new instance.
		// BidToVersion here is not rebuilt, so keyed lookups on this instance still find the moved
		// entries while enumeration and Count no longer include them.
		List<AssetVersion> dic = (from version in this.assetVersions
		where names.Any(new Func<string, bool>(version.Name.Equals))
		select version).ToList<AssetVersion>();
		dic.ForEach(delegate(AssetVersion version)
		{
			this.assetVersions.Remove(version);
		});
		return new AssetsVersionInfo(dic, this.Type);
	}
}
