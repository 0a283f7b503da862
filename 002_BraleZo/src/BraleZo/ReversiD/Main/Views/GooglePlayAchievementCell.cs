/*
 * Table cell for one Google Play Games achievement, showing its name, description, XP text and a
 * check mark when it is unlocked. A static constructor measures CELL_RECT from a throwaway
 * instance. CreateAsset and AddChildren are virtual so a subclass can change the asset or the
 * layout. The Add helpers need mAsset_mc to be set before they run.
 */
using pumpkin.display;
using pumpkin.utils;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
	public class GooglePlayAchievementCell : AbstractCell
	{
		public static readonly Rect CELL_RECT;
		
		protected ClassNameText mName_txt;
		protected CellDescriptionText mDscrp_txt;
		protected CellXpText mXp_txt;
		protected MovieClip mCheck_mc;
		
		static GooglePlayAchievementCell()
		{
			var t = new GooglePlayAchievementCell();
			CELL_RECT = new Rect(0, 0, t.width, t.height);
			t.Destroy();
		}
		
		public GooglePlayAchievementCell()
		{
			AddChildren();
			Layout();
		}
		
		public override void Destroy()
		{
			mName_txt.Destroy();
			mDscrp_txt.Destroy();
			mXp_txt.Destroy();
			base.Destroy();
		}
		
		public virtual void Update(GPAchievement achievement)
		{
			mName_txt.Text = achievement.name;
			mDscrp_txt.Text = achievement.description;
			// XP is looked up by achievement id; for example, a value of 10 is shown as "10XP".
			mXp_txt.Text = GooglePlayServiceAchievementIds.Instance.GetXp(achievement.id)+"XP";
			mCheck_mc.visible = achievement.state == GPAchievementState.STATE_UNLOCKED;
		}
		
		protected virtual MovieClip CreateAsset()
		{
			return LinkageSWF.CreateMovieClip(LinkageSWF.MENU, "GooglePlayAchievementCell");
		}

		protected virtual void AddChildren()
		{
			AddAsset(CreateAsset());
			AddName();
			AddDescription();
			AddXp();
			AddCheck();
		}

		protected void AddName()
		{
			// The name width is taken from the cell width, so the asset must already be added when
			// this runs.
			mName_txt = new ClassNameText(this.width);
			mName_txt.x = 116;
			mName_txt.y = 27;
			mAsset_mc.addChild(mName_txt);
		}
		
		protected void AddDescription()
		{
			mDscrp_txt = new CellDescriptionText(820, 80);
			mDscrp_txt.x = 45;
			mDscrp_txt.y = 140;
			mAsset_mc.addChild(mDscrp_txt);
		}
		
		protected void AddXp()
		{
			mXp_txt = new CellXpText(820, 40);
			mXp_txt.x = 45;
			mXp_txt.y = 265;
			mAsset_mc.addChild(mXp_txt);
		}

		protected void AddCheck()
		{
			// The check clip already lives in the asset; here it is positioned and added, and
			// Update sets its visibility for each achievement.
			mCheck_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "check");
			mCheck_mc.x = 824;
			mCheck_mc.y = -22;
			mAsset_mc.addChild(mCheck_mc);
		}
	}
}
