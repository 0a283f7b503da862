/*
 * A search panel where the user types a user id and presses a button to look up a friend. The
 * button starts disabled. On every text change it is enabled or disabled according to the input
 * view's Valid check. Pressing it closes the keyboard and passes the input's Id to the search
 * callback. While the input has focus the asset is pinned to y = 0, and losing focus runs Layout
 * again to recentre it.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

namespace BraleZo.ReversiD.Main.Views.Friend
{
    public class FriendSearchView : AppDisplayObjectContainer
    {
        System.Action<string> mSearchCallback;

        UIButton mSearchButton;
        InputUserIdView mInput_mc;

        public FriendSearchView(System.Action<string> searchCallback)
        {
            mSearchCallback = searchCallback;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            // The change handler is removed while tearing down, so text events afterwards do not
            // reach the nulled button.
            mSearchCallback = null;

            mSearchButton.Destroy();
            mSearchButton = null;

            mInput_mc.InputTextChangeEvent -= OnTextChanged;
            mInput_mc.Destroy();
            mInput_mc = null;

            base.Destroy();
        }

        public string FriendId
        {
            get { return mInput_mc.Text; }
            set { mInput_mc.Text = value; }
        }

        protected override void Layout()
        {
            base.Layout();

            LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
        }
        void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "FriendSearchView"));

            // The search button is created before the input field, so it already exists once
            // OnTextChanged is attached.
            InitSearchButton();
            AddInputField();
        }
        void InitSearchButton()
        {
            var search_btn = AsMovieClip(mAsset_mc, "search_btn");

            mSearchButton = new UIShiftDownButton(search_btn, sender =>
            {
                mInput_mc.CloseKeyboard();
                // The callback receives Id, not the Text value that the FriendId property reads
                // and writes.
                mSearchCallback(mInput_mc.Id);
            });
            mSearchButton.EnabledFrame = true;
            mSearchButton.DisabledColor = UnityEngine.Color.white;
            // The button stays disabled until a text change produces a valid id.
            mSearchButton.Enabled = false;
        }

        void AddInputField()
        {
            var text_mc = AsMovieClip(mAsset_mc, "input_mc");

            mInput_mc = new InputUserIdView(text_mc);
            mAsset_mc.addChild(mInput_mc);

            var label_format = mInput_mc.InputField.textFormat;
            label_format.color = ReversidText.COLOR_BROWN_ULTRA_LIGHT;
            mInput_mc.InputField.textFormat = label_format;

            mInput_mc.InputTextChangeEvent += OnTextChanged;
            mInput_mc.InputTextFocusEvent += OnTextFocus;

            // Any click on the panel clears stage focus.
            addEventListener(MouseEvent.CLICK, e => stage.focus = null);
        }

        void OnTextChanged(object sender, InputTextChangeEventArg args)
        {
            mSearchButton.Enabled = mInput_mc.Valid;
        }

        void OnTextFocus(object sender, InputTextFocusEventArg args)
        {
            // While the field is being edited the asset moves to the top; when focus is lost,
            // Layout centres it again.
            if (args.IsFocus)
                mAsset_mc.y = 0;
            else
                Layout();
        }
    }
}
