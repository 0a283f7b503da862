/*
 * Base MonoBehaviour for on-screen test menus built with Unity's immediate-mode GUI. Subclasses
 * register entries in actions through the Add* methods. On every OnGUI pass, CreateGUI walks that
 * list in order, drawing buttons in rows, labels and text fields, and runs an entry's action when
 * its button is pressed. MakeButton and MakeTextField share createdBtnCnt and isHorizontal to open
 * and close horizontal rows, and ClearButtonLine closes any row left open. Messages queued by
 * showMessage become toasts at the end of the pass, followed by a footer with app ID, screen size
 * and a shortened IDFA unless AppId is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.SDK;
using UnityEngine;

namespace Ixdalor.Core.Base.Ui
{
    public abstract class TestUi : MonoBehaviour
    {
        /// <summary>
        /// Separator between queued messages in lastMessage; CreateGUI splits on it so each message
        /// becomes its own toast.
        /// </summary>
        private const char MESSAGE_SEP = '\0';
        private string appId;
        protected const string CLEAR_LINE = "CLEAR_LINE";
        /// <summary>
        /// Position of the next control in the current row, counted from 1; it is reset to 0 when a
        /// row closes.
        /// </summary>
        protected int createdBtnCnt = 0;
        /// <summary>
        /// Controls per row; CreateGUI replaces 0 with 2 before this is used as a divisor.
        /// </summary>
        protected int buttonsOnRow = 3;
        protected static GUIStyle defaultStyle;
        protected int buttonH = 60;
        protected Texture2D labelBackColor;
        protected int layoutW;
        protected int layoutH;
        protected int buttonW;
        protected StringBuilder lastMessage = new StringBuilder();
        /// <summary>
        /// Entries that CreateGUI draws in insertion order on every GUI pass.
        /// </summary>
        protected List<TestCase> actions = new List<TestCase>();
        protected const string LABEL = "LABEL";
        /// <summary>
        /// Text field contents keyed by field id, kept between GUI passes.
        /// </summary>
        protected Hashtable textValues = new Hashtable();
        /// <summary>
        /// True while a GUILayout.BeginHorizontal row is open and still needs its EndHorizontal.
        /// </summary>
        protected bool isHorizontal = false;
        protected int top_mergin = 50;
        protected bool showFotter = true;
        private string idfa;

        /// <summary>
        /// Pairs a label with its action; the label LABEL or CLEAR_LINE marks an entry that draws
        /// itself instead of becoming a button.
        /// </summary>
        protected class TestCase
        {
            public string name;
            public Action action;

            public TestCase(string name, Action action )
            {
                this.name = name;
                this.action = action;
            }
        }

        /// <summary>
        /// Reads platform values once. An empty AppId turns the footer off, and a non-empty IDFA is
        /// cut to its first five characters followed by four dots.
        /// </summary>
        private void Start()
        {
            this.appId = Platform.Instance.AppId;
            if (String.IsNullOrEmpty(this.appId)) {
                showFotter = false;
            }

            this.idfa = Platform.Instance.IDFA;
            if (!String.IsNullOrEmpty(this.idfa)) {
                this.idfa = this.idfa.Substring(0,5) + "....";
            }
        }

        /// <summary>
        /// Unity can call this several times per frame, so the whole menu and footer are rebuilt on
        /// each call.
        /// </summary>
        protected virtual void OnGUI()
        {
            CreateGUI();
            if (this.showFotter) {
                GUILayout.Space(20);
                string fotter = String.Format(" AppID:{0}, Screen:{1}*{2}, IDFA:{3}", this.appId, Screen.width, Screen.height, this.idfa);
                GUILayout.TextArea(fotter, 300);
                GUILayout.Space(10);
            }
        }

        protected virtual void CreateGUI()
        {
            // Guards the division and the modulo checks in MakeButton against a zero row size.
            buttonsOnRow = (buttonsOnRow == 0) ? 2 : buttonsOnRow;
            // Layout uses 90% of the screen. Example: a width of 1000 with 3 per row gives layoutW
            // 900, buttonW (900/3)*0.9 = 270 and buttonH 81; the division is done in integers
            // before scaling.
            layoutW = (int)(Screen.width * 0.9);
            layoutH = (int)(Screen.height * 0.9);
            buttonW = (int)(layoutW / buttonsOnRow * 0.9);
            buttonH = (int)(buttonW * 0.3);

            // The style is static, so it is built only once, and from GUI.skin, which is only
            // usable inside OnGUI.
            if ( defaultStyle == null ) {
                defaultStyle = new GUIStyle( GUI.skin.button );
                defaultStyle.fontSize = 21;
            }

            GUILayout.Space(top_mergin); // Top Mergin

            // Names that mark self-drawing entries. Both map to 0, so those actions run directly
            // on every pass rather than waiting for a press.
            Dictionary<string, int> labels = new Dictionary<string, int>(2) { { LABEL, 0 }, { CLEAR_LINE, 0 } };
            foreach ( TestCase a in actions ) {
                try {
                    int labelValue;
                    string name = a.name;
                    if ( name != null ) {
                        if ( labels.TryGetValue ( name, out labelValue ) ) {
                            if ( labelValue == 0 ) {
                                a.action();
                            }
                        } else {
                            // Any other name, including null, becomes a button whose action runs
                            // only on the pass where it reports a press.
                            if ( MakeButton ( a.name ) ) {
                                a.action ();
                            }
                        }
                    } else {
                        if ( MakeButton ( a.name ) ) {
                            a.action ();
                        }
                    }
                } catch ( Exception ex ) {
                    // An exception in one entry is logged and the rest of the list is still drawn.
                    MLog.e ( ex.ToString () );
                }
            }

            // Make last line
            ClearButtonLine();

            // Queued messages are turned into toasts. The trailing separator leaves an empty last
            // piece, which Toast.Show skips.
            var msg = lastMessage.ToString(); 
            if(!String.IsNullOrEmpty(msg)) {
                var toasts = msg.Split(MESSAGE_SEP);
                foreach (var toast in toasts)
                    Toast.Show(toast);
            }
            // Replaced on every pass, so each queued message is shown once.
            lastMessage = new StringBuilder();
        }

        /// <summary>
        /// Draws a TopMenu button that loads the scene of that name when pressed.
        /// </summary>
        private void BackButton()
        {
            if( MakeButton( "TopMenu" ) ) {
                Application.LoadLevel( "TopMenu" );
            }
        }

        /// <summary>
        /// Draws one button in the current row and returns whether it was pressed this pass.
        /// Example with 3 per row: counts 1, 2 and 3 give BeginHorizontal at 1 and EndHorizontal at
        /// 3, after which the count restarts at 0.
        /// </summary>
        protected bool MakeButton( string label )
        {
            try {
                createdBtnCnt++;

                if ( createdBtnCnt % buttonsOnRow == 1 ) {
	                GUILayout.BeginHorizontal();
	                isHorizontal = true;
                }

                GUILayout.Space(15);
                GUI.depth = 5;
                bool pressed = GUILayout.Button ( label, defaultStyle, GUILayout.MinWidth(buttonW), GUILayout.MaxWidth(buttonW), GUILayout.MaxHeight(buttonH) );
                if( pressed ) {
                    MLog.d ( "Cliecked " + label );
                }

                if ( createdBtnCnt % buttonsOnRow == 0 && isHorizontal ) {
                    GUILayout.EndHorizontal();
                    isHorizontal = false;
                    createdBtnCnt = 0;
                }
                return pressed;
            } catch ( Exception e ) {
                // Failures are logged, and the button is reported as not pressed.
                MLog.ex ( e );
            }
            return false;
        }

        /// <summary>
        /// Lays out like MakeButton but draws an editable text field whose value is read from
        /// textValues under id and written back on each pass.
        /// </summary>
        protected void MakeTextField( string id )
        {
            createdBtnCnt++;

            if ( createdBtnCnt % buttonsOnRow == 1 ) {
                GUILayout.BeginHorizontal();
                isHorizontal = true;
            }

            GUILayout.Space(15);
            GUI.depth = 5;
            string value = Ixdalor.Core.Base.Util.DicUtil.GetStr ( textValues, id, string.Empty );
            // TextField returns the edited text, so it must be stored in order to be read again on
            // the next pass.
            value = GUILayout.TextField ( value, GUILayout.MinWidth(buttonW), GUILayout.MaxWidth(buttonW), GUILayout.MaxHeight(buttonH) );
            Ixdalor.Core.Base.Util.DicUtil.AddStr ( textValues, id, value );
            GUILayout.Space(5);

            if ( createdBtnCnt % buttonsOnRow == 0 && isHorizontal ) {
                GUILayout.EndHorizontal();
                isHorizontal = false;
                createdBtnCnt = 0;
            }
        }

        /// <summary>
        /// Closes any open row first so the label gets its own line, then draws it in a box with a
        /// left-aligned 20-point font over the texture from GetLableColor.
        /// </summary>
        protected void MakeLabel( string label )
        {
            ClearButtonLine();
            GUILayout.Space(20);

            GUIStyle style = new GUIStyle( GUI.skin.box );
            style.fontSize = 20;
            style.alignment = TextAnchor.MiddleLeft;;
            style.normal.background = GetLableColor();

            GUILayout.Box ( " " + label, style );
            GUILayout.Space(5);
        }

        /// <summary>
        /// Resets the row count and ends an open row; CreateGUI calls this last so every
        /// BeginHorizontal is matched.
        /// </summary>
        protected void ClearButtonLine()
        {
            createdBtnCnt = 0;
            if ( isHorizontal ) {
                GUILayout.EndHorizontal();
                isHorizontal = false;
            }
        }

        /// <summary>
        /// Queues the message for toast display at the end of the next CreateGUI and logs it at
        /// info level.
        /// </summary>
        protected void showMessage( string message )
        {
            lastMessage.Append( message + MESSAGE_SEP );
            MLog.i( message );
        }

        protected void showMessage( string message, params object[] args)
        {
            // Formats with String.Format before queuing, and logs the formatted text at debug
            // level.
            lastMessage.Append( String.Format( message, args ) + MESSAGE_SEP );
            MLog.d(String.Format( message, args ));
        }

        protected void AddAction( Action action )
        {
            // Uses the delegate's method name as the button label.
            actions.Add( new TestCase( action.Method.Name, action ) );
        }

        protected void AddAction( string name, Action action )
        {
            actions.Add( new TestCase( name, action ) );
        }

        protected void AddNextScene( string name )
        {
            // Adds a button that loads the scene called name.
            actions.Add( new TestCase( name, ()=>{ Application.LoadLevel( name ); } ) );
        }

        protected void AddLabel( string name )
        {
            // Stored under LABEL so CreateGUI draws the label on each pass instead of a button.
            actions.Add( new TestCase( LABEL, ()=>{ MakeLabel( name ); } ) );
        }

        protected void AddTextField( string id )
        {
            // Also stored under LABEL so the field is drawn directly on each pass; it still takes
            // a slot in the current row like a button.
            actions.Add( new TestCase( LABEL, ()=>{ MakeTextField( id ); } ) );
        }

        protected Texture2D GetLableColor()
        {
            // Builds a 1x1 texture once and reuses it for every label.
            if ( labelBackColor == null ) {
                labelBackColor = new Texture2D(1,1);
                labelBackColor.SetPixel( 1, 1, Color.black );
                labelBackColor.Apply();
            }

            return labelBackColor;
        }
    }
}
