/*
 * A number display that bobs in place by driving a Floating2D component on its own new GameObject,
 * with a wave height of 10 and a starting location of zero.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Battles.Views;

namespace BraleZo.ReversiD.Views
{
	public class FloatingNumberDisplay : NumberDisplay, IObject2D
	{
		private readonly Floating2D behaviour;
		internal FloatingNumberDisplay(NumberStyle style, Align align = Align.LEFT, float letterSpace = 1f)
			: base(style, align, letterSpace)
		{
			behaviour = new GameObject("_floatingNum2D_").AddComponent<Floating2D>();
			behaviour.owner = this;
			behaviour.WaveHeight = 10f;
			behaviour.Location = Vector2.zero;
		}
		public static FloatingNumberDisplay Create(NumberStyle style, Align align = Align.LEFT, float letterSpace = 1f)
		{
			// The constructor is internal; Create also adds the display to the content layer,
			// which on-screen use needs.
			var obj = new FloatingNumberDisplay(style, align, letterSpace);
			UniSWFUtils.AddToDisplayList(obj, layer: Layer.CONTENT);
			return obj;
		}
		public Vector2 Location
		{
			// Reads .Value from the behaviour's Location, which the constructor sets to zero so it
			// holds a value from the start.
			get { return behaviour.Location.Value; }
			set { behaviour.Location = value; }
		}

		public override void Destroy()
		{
			// The base cleanup runs first, then the Floating2D component is destroyed.
			base.Destroy();
			UnityEngine.Object.Destroy(behaviour);
		}
	}
}
