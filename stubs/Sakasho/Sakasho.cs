// Stand-in for the Sakasho SDK: the platform service that keeps the game's players (their device login and
// the token that links them to the game server), their birthday for the age limits on purchases, and the
// store. It can't be had here, so this keeps the device's player in PlayerPrefs, as the SDK keeps its login
// data on the device, and answers at once through the callbacks.
// The store sells nothing (unless a test puts products up) and takes no payment: a purchase fails as
// "can't make payments".
using System;
using System.Globalization;
using SimpleJSON;
using UnityEngine;

public class SakashoError
{
	public SakashoError(string errorCode, int responseCode)
	{
		ErrorCode = errorCode;
		ResponseCode = responseCode;
	}

	public string ErrorCode { get; private set; }

	public int ResponseCode { get; private set; }

	// The server's details of the error; none here.
	public string ErrorDetailJSON { get; private set; }
}

public static class SakashoSystemCallback
{
	public delegate void OnSuccess(string data);

	public delegate void OnError(SakashoError error);
}

public static class SakashoUserToken
{
	internal const string PlayerIdKey = "Sakasho.PlayerId";
	const string LastPlayerIdKey = "Sakasho.LastPlayerId";

	internal static string PlayerId
	{
		get { return PlayerPrefs.GetString(PlayerIdKey, null); }
		set { PlayerPrefs.SetString(PlayerIdKey, value); PlayerPrefs.Save(); }
	}

	internal static string PlayerJSON(string playerId)
	{
		var json = new JSONClass();
		json["player_id"] = playerId;
		return json.ToString();
	}

	public static void ClearDeviceLoginData()
	{
		PlayerPrefs.DeleteKey(PlayerIdKey);
		PlayerPrefs.DeleteKey(SakashoGameServerLinkage.TokenKey);
		PlayerPrefs.Save();
	}

	// Makes a new player for this device. Players are numbered from 1, as the service hands out ids; the last
	// id given stays when the device's login is cleared.
	public static void CreatePlayer(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		int id = PlayerPrefs.GetInt(LastPlayerIdKey, 0) + 1;
		PlayerPrefs.SetInt(LastPlayerIdKey, id);
		PlayerId = id.ToString(CultureInfo.InvariantCulture);
		onSuccess(PlayerJSON(PlayerId));
	}

	public static void GetPlayerStatus(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		if (string.IsNullOrEmpty(PlayerId))
		{
			onError(new SakashoError("PLAYER_NOT_FOUND", 404));
			return;
		}
		onSuccess(PlayerJSON(PlayerId));
	}

	// Moves the player that the game server names onto this device (a change of device).
	public static void CreatePlayerFromPassphraseWithPlayerId(int playerId, string passphrase, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		if (string.IsNullOrEmpty(passphrase))
		{
			onError(new SakashoError("INVALID_PASSPHRASE", 400));
			return;
		}
		PlayerId = playerId.ToString(CultureInfo.InvariantCulture);
		onSuccess(PlayerJSON(PlayerId));
	}
}

public static class SakashoGameServerLinkage
{
	internal const string TokenKey = "Sakasho.LinkageToken";

	// A token that the game server takes as proof of this device's player.
	public static void GetLinkagePlayerToken(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		if (string.IsNullOrEmpty(SakashoUserToken.PlayerId))
		{
			onError(new SakashoError("PLAYER_NOT_FOUND", 404));
			return;
		}
		var token = Guid.NewGuid().ToString("N");
		PlayerPrefs.SetString(TokenKey, token);
		PlayerPrefs.Save();
		var json = new JSONClass();
		json["sakasho_player_game_linkage_token"] = token;
		onSuccess(json.ToString());
	}
}

public static class SakashoBirthday
{
	const string BirthdayKey = "Sakasho.Birthday";

	public static void SetBirthday(int year, int month, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		if (month < 1 || month > 12 || year < 1900 || new DateTime(year, month, 1) > DateTime.Now)
		{
			onError(new SakashoError("INVALID_BIRTHDAY", 400));
			return;
		}
		PlayerPrefs.SetString(BirthdayKey, string.Format(CultureInfo.InvariantCulture, "{0:D4}-{1:D2}", year, month));
		PlayerPrefs.Save();
		onSuccess("{}");
	}

	// The player's age group: 0 for 15 and under, 16 for 16 to 19, 20 for 20 and over.
	public static void GetAgeZone(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		var birthday = PlayerPrefs.GetString(BirthdayKey, null);
		if (string.IsNullOrEmpty(birthday))
		{
			onError(new SakashoError("BIRTHDAY_NOT_REGISTERED", 400));
			return;
		}
		var born = DateTime.ParseExact(birthday, "yyyy-MM", CultureInfo.InvariantCulture);
		var now = DateTime.Now;
		int age = now.Year - born.Year - (now.Month < born.Month ? 1 : 0);
		var json = new JSONClass();
		json["age_ge"].AsInt = age >= 20 ? 20 : age >= 16 ? 16 : 0;
		onSuccess(json.ToString());
	}
}

public class SakashoProductCriteria
{
	public SakashoProductCriteria(int platform)
	{
	}

	public int Label { get; set; }

	public int ProductType { get; set; }
}

public static class SakashoPayment
{
	// The products on sale (a JSON array of the store's product objects): none, unless a test's own call
	// puts some up. Their purchase still fails.
	public static string Products = "[]";

	public static void GetProducts(SakashoProductCriteria criteria, int page, int perPage, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		var json = new JSONClass();
		json["products"] = JSON.Parse(Products);
		json["next_page"].AsInt = 0;
		onSuccess(json.ToString());
	}

	// No payment is ever taken.
	public static void Purchase(int productId, int quantity, int platform, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		onError(new SakashoError("CANNOT_MAKE_PAYMENTS", 400));
	}

	public static void GetPurchasingStatus(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		var json = new JSONClass();
		json["aborted_transaction_exists"].AsBool = false;
		onSuccess(json.ToString());
	}

	// Nothing was ever paid for, so there is nothing to recover.
	public static void Recover(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		var json = new JSONClass();
		json["success"] = new JSONArray();
		json["error"] = new JSONArray();
		onSuccess(json.ToString());
	}
}
