// Stand-in for uniSWF (pumpkin.display.MovieClip): a clip with a timeline. The art of a symbol
// isn't here: a clip made from "swf/...:symbol" is an empty clip of that name, its frames are those
// the code sends it to (so a frame set by number or label reads back), and the children the code
// looks up by name are blank ones of the asked type; such a blank clip stands one unit tall and no
// width at its origin (see AddBounds). A playing clip moves one frame each frame of
// the Unity stand-in's loop and loops at the end.
using System.Collections.Generic;
using pumpkin.events;

namespace pumpkin.display
{
	public class MovieClip : Sprite
	{
		int mCurrentFrame = 1;
		int mTotalFrames = 1;
		bool mPlaying;
		readonly Dictionary<string, int> mLabels = new Dictionary<string, int>();

		/// <summary>The swf path and symbol name this clip was made from.</summary>
		public string swfURI;
		public string symbolName;
		public bool looping = true;
		/// <summary>The clip's nine-slice grid, in stage coordinates (the swf sets it; none here).</summary>
		public UnityEngine.Rect scale9Grid;

		public MovieClip()
		{
		}

		/// <summary>"path/file.swf:symbol"; the part after the last ':' is the symbol.</summary>
		public MovieClip(string linkage)
		{
			int i = linkage == null ? -1 : linkage.LastIndexOf(':');
			Init(i < 0 ? linkage : linkage.Substring(0, i), i < 0 ? linkage : linkage.Substring(i + 1));
		}

		public MovieClip(string swf, string symbol)
		{
			Init(swf, symbol);
		}

		void Init(string swf, string symbol)
		{
			swfURI = swf;
			symbolName = symbol;
			name = symbol;
			mFromArt = true;
		}

		/// <summary>
		/// The symbol's art isn't here: a clip made from one stands one unit tall at its origin, as art
		/// has some height, so layout that divides by a piece's height (a frame stitched from pieces)
		/// ends; it has no width, so layout that scales art to a width leaves it at its own scale.
		/// </summary>
		internal override void AddBounds(Affine m, ref Box box)
		{
			if (mFromArt) {
				box.Add(m, 0, 0, 0, 1);
			}
			base.AddBounds(m, ref box);
		}

		public int currentFrame
		{
			get { return mCurrentFrame; }
		}

		public int totalFrames
		{
			get { return mTotalFrames; }
		}

		public bool isPlaying
		{
			get { return mPlaying; }
		}

		public void play()
		{
			SetPlaying(true);
		}

		public void stop()
		{
			SetPlaying(false);
		}

		/// <summary>Stops this clip and every clip under it.</summary>
		public void stopAll()
		{
			stop();
			foreach (var c in mChildren) {
				var mc = c as MovieClip;
				if (mc != null) {
					mc.stopAll();
				}
			}
		}

		public void gotoAndStop(int frame)
		{
			GoTo(frame);
			SetPlaying(false);
		}

		public void gotoAndStop(string label)
		{
			GoTo(Frame(label));
			SetPlaying(false);
		}

		/// <summary>A frame given as a label (string) or a number (int, an enum value).</summary>
		public void gotoAndStop(object frame)
		{
			if (frame is string) {
				gotoAndStop((string)frame);
			} else {
				gotoAndStop(System.Convert.ToInt32(frame));
			}
		}

		public void gotoAndPlay(int frame)
		{
			GoTo(frame);
			SetPlaying(true);
		}

		public void gotoAndPlay(string label)
		{
			GoTo(Frame(label));
			SetPlaying(true);
		}

		/// <summary>Called once a frame; moves a playing clip on by one frame.</summary>
		public virtual void updateFrame(CEvent e)
		{
			if (!mPlaying) {
				return;
			}
			if (mCurrentFrame < mTotalFrames) {
				mCurrentFrame++;
			} else if (looping) {
				mCurrentFrame = 1;
			} else {
				SetPlaying(false);
			}
		}

		/// <summary>The art isn't here: a label not seen before gets the next new frame.</summary>
		int Frame(string label)
		{
			int frame;
			if (label == null) {
				return mCurrentFrame;
			}
			if (!mLabels.TryGetValue(label, out frame)) {
				frame = mTotalFrames + 1;
				mLabels[label] = frame;
			}
			return frame;
		}

		void GoTo(int frame)
		{
			if (frame < 1) {
				frame = 1;
			}
			// A step on from a blank clip's labelled last frame goes round to frame 1, as its timeline
			// ends there (BossAction steps its guide clip from a label until it is back at frame 1).
			if (frame == mTotalFrames + 1 && mCurrentFrame == mTotalFrames && mLabels.ContainsValue(mTotalFrames)) {
				frame = 1;
			}
			if (frame > mTotalFrames) {
				mTotalFrames = frame;
			}
			mCurrentFrame = frame;
		}

		void SetPlaying(bool playing)
		{
			mPlaying = playing;
			if (playing) {
				FrameDriver.Playing(this);
			}
		}
	}
}
