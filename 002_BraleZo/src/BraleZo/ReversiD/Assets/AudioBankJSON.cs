/*
 * Serializable data describing an audio bank in JSON form: a bank name with lists of event entries
 * and resource entries. Each event entry carries a resourceName string alongside channel, volume,
 * fade, loop and maxCount fields.
 */
using System.Collections.Generic;

namespace BraleZo.ReversiD.Assets
{
	[System.Serializable]
	public class AudioBankJSON
	{
		public string name;
		public List<AudioEventJSON> audioEvents;
		public List<AudioResourceJSON> audioResources;
	}

	[System.Serializable]
	public class AudioEventJSON
	{
		public string name;
		public string channel;
		public string resourceName;
		public double startVolume;
		public double fadeTime;
		public string ducking;
		public string limitGroup;
		public bool loop;
		public int maxCount;
	}

	[System.Serializable]
	public class AudioResourceJSON
	{
		public string name;
		public string type;
		public string format;
		public int channelCount;
	}

}
