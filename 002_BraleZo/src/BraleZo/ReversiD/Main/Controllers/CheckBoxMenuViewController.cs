/*
 * Menu controller that accepts only check-box rows: Validate runs the base radio check, then
 * throws if any row's IsCheckBox is not true. The list setter calls Validate, so a bad list fails
 * when the constructor assigns it.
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
	/// 全ての行が選択可能な（ラジオボタンではなく）チェックボックスのみのメニューのために使用するコントローラ
	/// </summary>
	public class CheckBoxMenuViewController : SelectMenuViewController
	{
		public CheckBoxMenuViewController(DisplayObjectContainer container, string title, List<ISelectMenuInfo> selectMenuInfoList) : base(container, title, selectMenuInfoList)
		{
		}

		protected override void Validate()
		{
			base.Validate();

			var invalidInfo = SelectMenuInfoList.FirstOrDefault(info => info.IsCheckBox != true);
			if(invalidInfo != null)
			{
				throw new Exception("Exist invalid info." + invalidInfo);
			}
		}
	}
}
