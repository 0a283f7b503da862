/*
 * Radio-only variant: Validate first runs the base check, which keeps only the first checked radio
 * row checked, then throws naming the title of any row whose IsRadio is not true. The
 * container-only constructor sets no list, so subclasses assign SelectMenuInfoList themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
	/// <summary>
	/// 全ての行が選択可能な（チェックボックスではなく）ラジオボタンのみのメニューのために使用するコントローラ
	/// </summary>
	public class RadioButtonMenuViewController : SelectMenuViewController
	{
		public RadioButtonMenuViewController(DisplayObjectContainer container) : base(container)
		{
		}

		public RadioButtonMenuViewController(DisplayObjectContainer container, string title, List<ISelectMenuInfo> selectMenuInfoList) : base(container, title, selectMenuInfoList)
		{
		}

		protected override void Validate()
		{
			base.Validate();

			var invalidInfo = SelectMenuInfoList.FirstOrDefault(info => info.IsRadio != true);
			if(invalidInfo != null)
			{
				throw new Exception("Exist invalid info." + invalidInfo.Title);
			}
		}
	}  	
}
