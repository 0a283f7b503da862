/*
 * Start sets a 60 fps target, initialises UniSWF on the object named 2D Camera, and loads asset
 * bundles, the first-play SWF and the how-to-battle bundles. OnGUI lays out a fixed grid of
 * buttons, each starting a FirstPlayUIPresentation coroutine to show or remove one tutorial
 * element. Show and hide pairs share a row, show on the left and hide on the right.
 */
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Tutorial.Presentations;
using BraleZo.ReversiD.Tutorial.Views;
using BraleZo.ReversiD.Utils;

public class FirstPlayUI : MonoBehaviour 
{
	/// <summary>
	/// Button size and spacing in pixels; the grid does not scale with screen size.
	/// </summary>
	private const float height = 40.0f;
	private const float width = 130.0f;
	private const float margin = 5.0f;

	private void Start()
	{
		Application.targetFrameRate = 60;
		UniSWFUtils.Initialize ("2D Camera");
		this.StartCoroutine (Routine2.Serial (new IEnumerator[] {
			AssetBundleUtils.Initialize (),
			AssetBundleUtils.InitializaSWF(new string[] { "battle@firstPlay_mov.swf" }),
			BattleWarmup.InitializeSwfBundles_HowToBattle(),
		}));
	}

	private void Update()
	{

	}

	private void OnGUI()
	{
		// Row n, counted from 0, sits at y = margin*(n+1) + height*n, and the right column at x =
		// 2*margin + width; for the message row n is 2, giving y = 15 + 80 = 95, with its hide
		// button at x = 140.
		if (GUI.Button (new Rect (margin, margin, width, height), "show hand"))
			this.StartCoroutine (FirstPlayUIPresentation.ShowHandCursor (new Vector2(200f, 40f), true, 0f));
		if (GUI.Button (new Rect (margin * 2f + width, margin, width, height), "destroy hand"))
			this.StartCoroutine (FirstPlayUIPresentation.RemoveHandCursor ());

		if (GUI.Button (new Rect (margin, margin*2 + height, width, height), "show title"))
			this.StartCoroutine (FirstPlayUIPresentation.ShowHowToBattleTitle (2));
		if (GUI.Button (new Rect (margin * 2f + width, margin * 2 + height, width, height), "hide title"))
			this.StartCoroutine (FirstPlayUIPresentation.RemoveHowToBattleTitle ());
		
		if (GUI.Button (new Rect (margin, margin*3 + height * 2, width, height), "show message"))
			this.StartCoroutine (FirstPlayUIPresentation.ShowMessage (new Vector2(200f, 40f), "1_1_2k", true));
		if (GUI.Button (new Rect (margin * 2f + width, margin*3 + height * 2, width, height), "hide message"))
			this.StartCoroutine (FirstPlayUIPresentation.RemoveMessage ());

		if (GUI.Button (new Rect (margin, margin*4 + height * 3, width, height), "show ring"))
			this.StartCoroutine (FirstPlayUIPresentation.ShowPointer (new Vector2(200f, 40f), RingPointer.Type.WIDE));
		if (GUI.Button (new Rect (margin * 2f + width, margin*4 + height * 3, width, height), "hide ring"))
			this.StartCoroutine (FirstPlayUIPresentation.RemovePointer ());
	
		if (GUI.Button (new Rect (margin, margin*5 + height * 4, width, height), "show reward"))
			this.StartCoroutine (FirstPlayUIPresentation.ShowReward (RewardDisplay.Type.GOLD));
		if (GUI.Button (new Rect (margin * 2f + width, margin*5 + height * 4, width, height), "hide reward"))
			this.StartCoroutine (FirstPlayUIPresentation.RemoveReward ());

		if (GUI.Button (new Rect (margin, margin*6 + height * 5, width, height), "show black"))
			this.StartCoroutine (FirstPlayUIPresentation.ShowBlackRect(0.4f));
		if (GUI.Button (new Rect (margin * 2f + width, margin*6 + height * 5, width, height), "hide black"))
			this.StartCoroutine (FirstPlayUIPresentation.RemoveBlackRect());
		
		if (GUI.Button (new Rect (margin, margin*7 + height * 6, width, height), "show text"))
			this.StartCoroutine (FirstPlayUIPresentation.ShowPreparationText(1));
		if (GUI.Button (new Rect (margin * 2f + width, margin*7 + height * 6, width, height), "hide text"))
			this.StartCoroutine (FirstPlayUIPresentation.RemovePreparationText());
		
		// From here on each row holds a single button in the left column.
		if (GUI.Button (new Rect (margin, margin*8 + height * 7, width, height), "show hand fullSc"))
			this.StartCoroutine (FirstPlayUIPresentation.ShowHandCursorForFullScreen ());
		
		if (GUI.Button (new Rect (margin, margin*9 + height * 8, width, height), "show balloon"))
			this.StartCoroutine (FirstPlayUIPresentation.ShowRevengeBalloon ());

		if (GUI.Button (new Rect (margin, margin*10 + height * 9, width, height), "op battle end"))
			this.StartCoroutine (FirstPlayUIPresentation.OpeningBattleEnd ());

		if (GUI.Button (new Rect (margin, margin*11 + height * 10, width, height), "show hand playerUI"))
			this.StartCoroutine (FirstPlayUIPresentation.ShowHandCursorForPlayerUI ());

		// Remove all uses row 15, y = 5*16 + 40*15 = 680, leaving four empty rows below the
		// playerUI button at row 10.
		if (GUI.Button (new Rect (margin, margin*16 + height * 15, width, height), "remove all"))
			this.StartCoroutine (FirstPlayUIPresentation.RemoveAllUI ());
	}
}
