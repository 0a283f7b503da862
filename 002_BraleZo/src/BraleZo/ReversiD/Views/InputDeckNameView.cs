/*
 * Deck name input capped at ten characters. It is valid with one to ten characters that include a
 * non-whitespace one, and its text passes to the base filters unchanged.
 */
using pumpkin.display;

namespace BraleZo.ReversiD.Views
{
	public class InputDeckNameView : InputTextView
	{
		public const int VALID_MAX_COUNT = 10;

		public const int VALID_MIN_COUNT = 1;

		public InputDeckNameView(MovieClip asset) : base(asset, false, 57, VALID_MAX_COUNT)
		{
			this.mInput_txt.y = 33;
		}
		
		public string DeckName
		{
			get { return this.mInput_txt.text; }
		}

		protected override bool Validate()
		{
			return this.DeckName.Length <= VALID_MAX_COUNT && this.DeckName.Length >= VALID_MIN_COUNT && base.Validate();
		}

		protected override void SetTextField(string text)
		{
			base.SetTextField(text);
		}
	}
}
