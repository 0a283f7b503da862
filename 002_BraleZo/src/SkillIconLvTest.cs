/*
 * Lays out skill icons in a grid on the "board" object, each with a level from 1 to 9. Start runs
 * the shared setup, loads the skill icon SWF and builds one icon per cell. The OnGUI buttons
 * change the grid shape or scale and call Arrange, which moves the same icons using the spacing
 * derived from RowCount, ColCount and IconScale.
 */
using UnityEngine;
using pumpkin.display;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Dev;
using BraleZo.ReversiD.Views;

public class SkillIconLvTest : TestSceneBase
{
	float IconScale = 1.5f;
	int RowCount = 6;
	int ColCount = 8;
	float RowSpacing { get { return 1.4f * IconScale; } }
	float ColSpacing { get { return 0.8f * IconScale; } }
	/// <summary>
	/// RowRef and ColRef are half the grid span, which centres the grid on the origin. With
	/// RowCount 6 and scale 1.5, RowSpacing is 2.1 and RowRef is 2.1 * 2.5 = 5.25, so x runs from
	/// -5.25 to 5.25.
	/// </summary>
	float RowRef { get { return RowSpacing * (RowCount * 0.5f - 0.5f); } }
	float ColRef { get { return ColSpacing * (ColCount * 0.5f - 0.5f); } }

	IEnumerator Start ()
	{
		yield return Setup();

		yield return LinkageSWF.LoadSwf( LinkageSWF.COMMON_SKILL_ICON );

		yield return Build();
	}

	List<GameObject> icons = new List<GameObject>();

	IEnumerator Build()
	{
		var board = GameObject.Find("board");
		// There are 48 ids, one for each cell of either the 6x8 or the 4x12 layout. They are
		// indexed in fill order.
		List<string> ids = new List<string>{
			"AV_S1", "AV_S2", "AV_S3", "AV_S4", "BF_A1", "BF_S1", "BF_SC38", "BSL_S1",
			"CC_SC1", "CC_T1", "CT_S1", "CTR_S1", "CTR_S2", "CTR_S3", "CTR_T1", "CTR_T2", "CTR_T3", "DBF_A1",
			"DBF_S1", "DMG_C1", "DMG_SC51", "DR_SC1", "EH_A1", "EH_A2", "EH_C1", "EH_C2", "EH_S1", "EH_S3", "EH_S8", "HL_A1",
			"HL_C1", "HL_SC21", "IHP_SC1", "PEN_SC1", "PEN_SC12", "PR_A1", "PR_S1", "PR_S2", "PR_S3", "PR_S13", "PR_S14", "PR_S15",
			"PS_A1", "PS_S1",
			"SLU_C1", "SMN_SC1", "SMN_SC12", "UND_S1"
		};

		int no = 0;
		int lv = 1;
		float sy = ColRef;
		// Rows fill from y = ColRef downward and cells fill from x = -RowRef rightward. Arrange
		// walks the same order, so icons[no] keeps its place in the sequence.
		for ( float y = sy ; y >= -ColRef ; y -= ColSpacing )
		{
			float sx = -RowRef;
			for ( float x = sx ; x <= RowRef ; x += RowSpacing )
			{
				GameObject guide = new GameObject( no.ToString() );
				guide.transform.parent = board.transform;
				guide.transform.localPosition = new Vector3( x, 0, y );
				guide.transform.localRotation = Quaternion.identity;
				var icon = SkillIconLv.Create( guide, ids[no], lv );
				icon.Activate();
				icons.Add( guide );
				DisplayObject con = icon.getChildAt( 0 );
				con.scaleX = IconScale;
				con.scaleY = IconScale;
				no++;
				lv++;
				// Levels cycle from 1 to 9 over consecutive cells, so the cell with no 9 gets
				// level 1 again.
				if ( lv > 9 ) lv = 1;
			}
		}
		yield return SkillIconLv.ShowAll();
	}

	void Arrange()
	{
		int no = 0;
		float sy = ColRef;
		for ( float y = sy ; y >= -ColRef ; y -= ColSpacing )
		{
			float sx = -RowRef;
			for ( float x = sx ; x <= RowRef ; x += RowSpacing )
			{
				GameObject guide = icons[no];
				guide.transform.localPosition = new Vector3( x, 0, y );
				var syncer = guide.GetComponent<BraleZo.ReversiD.Presentations.SyncLocation2D>();
				DisplayObject con = syncer.Display;
				DisplayObject icon = con.getChildAt( 0 );
				icon.scaleX = IconScale;
				icon.scaleY = IconScale;
				no++;
			}
		}
	}

	void OnGUI()
	{
		var BUTTON_SIZE = MockGUI.GetButtonStyle( 15 );
		float w = Screen.width / 2f;
		int h = Screen.height;
		const float space = 10;
		float button_h = Screen.width / space;
		float bx = button_h;
		float by = h - bx;
		if ( GUI.Button( new Rect(0,by-bx, w, bx), "6x8", BUTTON_SIZE ))
		{
			RowCount = 6;
			ColCount = 8;
			Arrange();
		}
		if ( GUI.Button( new Rect(w, by-bx, w, bx), "4x12", BUTTON_SIZE ))
		{
			RowCount = 4;
			ColCount = 12;
			Arrange();
		}
		if ( GUI.Button( new Rect(0,by, w, bx), "1X", BUTTON_SIZE ))
		{
			IconScale = 1f;
			Arrange();
		}
		if ( GUI.Button( new Rect(w, by, w, bx), "1.5X", BUTTON_SIZE ))
		{
			IconScale = 1.5f;
			Arrange();
		}
		by -= bx;
		

		GUI.Label( new Rect(0,0,w,29), RowCount + "x" + ColCount + ", " + IconScale + "X" );
	}
}
