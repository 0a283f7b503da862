/*
 * Turns a JSON array of objects into a list of device-model and OS-version entries; the JSON
 * constructor fills the list, and each entry is made by the two-string constructor.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class SystemInfoModel
{
	public SystemInfoModel(SimpleJSON.JSONNode json)
	{
		SystemInfoModelList = new List<SystemInfoModel>();
		// Null input leaves the list empty instead of null.
		if (json == null)
		{
			return;
		}
		this.Parse(json);
	}

	/// <summary>
	/// Entries made here leave SystemInfoModelList null.
	/// </summary>
	public SystemInfoModel(string deviceModel, string oSVersion)
	{
		DeviceModel = deviceModel;
		OSVersion = oSVersion;
	}

	public List<SystemInfoModel> SystemInfoModelList{ get; private set; }
	public string DeviceModel{ get; private set; }
	public string OSVersion{ get; private set; }

	private void Parse(SimpleJSON.JSONNode json)
	{
		var array = json.AsArray;
		for (int i = 0; i < array.Count; i++)
		{
			SystemInfoModel systemInfoModel = new SystemInfoModel(array[i]["device_model"].Value, array[i]["os_version"].Value);
			this.SystemInfoModelList.Add(systemInfoModel);
		}
	}

	override public string ToString()
	{
		return string.Format("[SystemInfoModel: SystemInfoModelList={0}, DeviceModel={1}, OSVersion={2}]", SystemInfoModelList, DeviceModel, OSVersion);
	}


}
