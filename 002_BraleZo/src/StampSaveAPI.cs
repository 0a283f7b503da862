/*
 * Saves the stamp layout by turning a stamp set and optional new positions into a grid of stamp
 * ids, sending it, and applying the positions locally only after success. The stamp set and
 * positions are kept in fields between Send and the OnSucceed override.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class StampSaveAPI : AppAPI
{
	private Action<AppAPI, StampSetModel> mSucceedCallback;
	private StampSetModel mStampSet = null;
	/// <summary>
	/// Maps a stamp to its new [set, slot] position; it may be null, and stamps that are missing
	/// from it keep their own SetIndex.
	/// </summary>
	private Dictionary<StampModel, int[]> mOrderedIndexes = null;

	public StampSaveAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/stamp/save";
	}

	public void RegisterCallback(Action<AppAPI, StampSetModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(StampSetModel stampset, Dictionary<StampModel, int[]> orderedIndexes)
	{
		mStampSet = stampset;
		mOrderedIndexes = orderedIndexes;

		// 送信情報の作成
		string[,] stampInfo = new string[mStampSet.SetCount[0], mStampSet.SetCount[1]];
		for (int i = 0, imax = mStampSet.StampList.Count; i < imax; ++i)
		{
			StampModel stampModel = mStampSet.StampList[i];
			int[] index = null;
			if (mOrderedIndexes == null || mOrderedIndexes.TryGetValue(stampModel, out index) == false)
			{
				index = stampModel.SetIndex;
			}
			// A stamp with no position in either source is left out of the request.
			if (index != null)
			{
				stampInfo[index[0], index[1]] = stampModel.Id;
			}
		}

		// 送信データを作り直す
		JSONArray jsonSetArray = new JSONArray();
		for (int i = 0; i < mStampSet.SetCount[0]; ++i)
		{
			JSONClass jsonSet = new JSONClass();
			// Set numbers sent are 1-based, so row 1 goes out as set_no 2.
			jsonSet["set_no"].AsInt = i + 1;
			JSONArray jsonStampIdArray = new JSONArray();
			for (int j = 0; j < mStampSet.SetCount[1]; ++j)
			{
				// Empty slots are sent as empty strings, so every set carries exactly SetCount[1]
				// ids.
				string id = stampInfo[i, j] ?? string.Empty;
				jsonStampIdArray.Add(id);
			}
			jsonSet["stamp_id"] = jsonStampIdArray;
			jsonSetArray.Add(jsonSet);
		}

		mRequestData["stamp_set"] = jsonSetArray;

		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		// The new positions are written into the model only here, so a failed save leaves the
		// local layout as it was.
		mStampSet.UpdateStampSetIndexes(mOrderedIndexes);

		if (mSucceedCallback != null)
		{
			mSucceedCallback(this, mStampSet);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
