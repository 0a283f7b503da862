/*
 * Describes a result message: type, title, text, extra JSON data and a list of button link infos.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
	interface IMessage
	{
		ResultMessageType Type { get; }
		string Title { get; }
		string Text { get; }
		JSONNode Extra { get; }
		List<ButtonLinkInfo> ButtonInfoList { get; }
	}
}
