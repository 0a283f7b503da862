// Stand-in for uniSWF (pumpkin.display.MovieClipOverlayCameraBehaviour): the behaviour on a camera
// that holds a stage and draws it over the scene. Here it only gives the stage: nothing is drawn
// and no input is read.
using UnityEngine;

namespace pumpkin.display
{
	public class MovieClipOverlayCameraBehaviour : MonoBehaviour
	{
		/// <summary>The behaviour that woke last.</summary>
		public static MovieClipOverlayCameraBehaviour instance;

		public bool enableMouse = true;
		public bool enableTouch = true;

		Stage mStage;

		public Stage stage
		{
			get {
				if (mStage == null) {
					mStage = new Stage();
				}
				return mStage;
			}
		}

		void Awake()
		{
			instance = this;
		}
	}
}
