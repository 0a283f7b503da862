/*
 * Sets the frame rate target and vertical sync together from one FPS setting.
 */
using UnityEngine;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;

namespace BraleZo.ReversiD.Presentations {
	public static class FPSManager {
		public static void ChangeFPS(FPS fps)
		{
			// The enum's numeric value is used directly as frames per second.
			Application.targetFrameRate = (int)fps;

			var vsync = 0;

			switch (fps)
			{
				case FPS.HIGH:
					vsync = 1;
					break;

				case FPS.MEDIUM:
					vsync = 0;
					break;
				
				case FPS.LOW:
					vsync = 0;
					break;
			}

			// Only HIGH turns vsync on, and Unity then ignores targetFrameRate.
			QualitySettings.vSyncCount = vsync;
		}
	}
}
