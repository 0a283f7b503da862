/*
 * Immutable record of one asset bundle: name, folder path, version number and embed flag, with
 * Bundle joining Path and Name into the lookup key and an empty Name marking a not-found result.
 */
using System;
using System.Linq;

public struct AssetVersion
{
	public string Name { get; private set; }

	public string Path { get; private set; }

	public string Bundle
	{
		get
		{
			return this.Path + this.Name;
		}
	}

	public string ShortName { get; private set; }

	public int Version { get; private set; }

	public bool IsEmbed { get; private set; }

	public bool HasValue
	{
		get
		{
			return !string.IsNullOrEmpty(this.Name);
		}
	}

	public AssetVersion(string name, string path, int version, bool embed)
	{
		this.Name = name;
		this.Path = path;
		this.Version = version;
		this.IsEmbed = embed;
		this.ShortName = name.Split(new char[]
		{
			'@'
		}).Last<string>();
	}

	public override string ToString()
	{
		return string.Format("{0} version:{1} embed:{2}", this.Bundle, this.Version, this.IsEmbed);
	}
}
