/*
 * Names parse states numbered 1 to 10; a ReadingStatus field left at its default is 0, which
 * matches no member.
 */
using System.Xml.Serialization;
using UniLinq;
using System.ComponentModel.Design;

using UnityEngine;

namespace TJson
{
	public enum ReadingStatus {
		readingLabel = 1,
		endLabel = 2,
		readingValue = 3,
		endValue = 4,
		outline = 5,
		catchedColon = 6,
		makeNewHash = 7,
		endHash = 8,
		makeNewArray = 9,
		endArray = 10
	}
}
