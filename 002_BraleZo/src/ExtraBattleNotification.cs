/*
 * Holds an extra-battle notice: banner URL, HTML text and a sound-effect name. It is built from a
 * JSON node and can be serialized with Newtonsoft.Json. Create returns an empty value when the
 * node or either required field is missing, and SetSE returns a copy with a new sound name.
 */
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using Newtonsoft.Json;


/// <summary>
/// 追加バトルのお知らせ: イベントバナーHTMLとか効果音とかのモデル
/// </summary>
public struct ExtraBattleNotification
{
	[Newtonsoft.Json.JsonProperty]
	public string BannerURL{get; private set; }
	[Newtonsoft.Json.JsonProperty]
	public string HTMLText{get; private set; }
	[Newtonsoft.Json.JsonProperty]
	public string SE{get; private set;}

	[Newtonsoft.Json.JsonIgnore]
	public bool HasExtraBattle
	{
		get{
			// Only HTMLText decides. A default value, such as the ones Create returns for bad
			// input, reports false.
			return HTMLText != null;
		}
	}

	public ExtraBattleNotification SetSE( string se )
	{
		// Returns a new value instead of changing this one. A null name falls back to the same
		// default that Create uses.
		return new ExtraBattleNotification()
		{
			BannerURL = this.BannerURL,
			HTMLText = this.HTMLText,
			SE = se ?? "sfx_me005_s",
		};
	}

	public static ExtraBattleNotification Create( JSONNode json )
	{
		if (json == null)
		{
			return new ExtraBattleNotification();
		}
		if (json["banner_url"] == null)
		{
			UnityEngine.Debug.LogError("api returns extra battle node, but there's no banner_url.");
			return new ExtraBattleNotification();
		}
		if (json["text"] == null)
		{
			UnityEngine.Debug.LogError("api returns extra battle node, but there's no text.");
			return new ExtraBattleNotification();
		}

		return new ExtraBattleNotification()
		{
			BannerURL = json["banner_url"].Value,
			HTMLText = json["text"].Value,
			SE = "sfx_me005_s",
		};
	}
}
