/*
 * Rotates a plain list of strings in one message line. Update replaces the list and then calls the
 * base Update. Each GetCurrentMessage call returns the entry at the rotation index and then
 * advances it, wrapping back to the start. The campaign balloon factory builds a 900 px view with
 * an offset message position and HTML text turned on.
 */
using System.Collections.Generic;

using pumpkin.display;
using pumpkin.swf;

using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
    /// <summary>
    /// テキストをローテーションして表示するView.
    /// </summary>
    public class RotationMessageListView : AbstractRotationMessageView
    {
        private List<string> mMessageList;

        public RotationMessageListView (
            MovieClip asset = null,
            float maxMessageWidth = 966.0f) : 
                base(asset, maxMessageWidth)
        {
            AddChildren();
        }
	
        public static RotationMessageListView CreateCampaignBalloon()
        {
            MovieClip asset = LinkageSWF.CreateMovieClip(LinkageSWF.VS_TOP, "CampaignBalloon");
            
            RotationMessageListView view = new RotationMessageListView(asset, 900.0f);

            // The message sits at x 45 and y 23 inside the balloon asset.
            view.SetMessagePosition(45.0f, 23.0f);

            view.UseHtmlText = true;
            
            return view;
        }

        /// <summary>
        /// Update the specified messageList.
        /// </summary>
        /// <param name="messageList">Message list.</param>
        public void Update (List<string> messageList)
        {
            // The list is kept by reference, so later changes made by the caller show up on the
            // next rotation.
            mMessageList = messageList;

            Update();
        }

        /// <summary>
        /// Gets the current message.
        /// </summary>
        /// <returns>The current message.</returns>
        protected override string GetCurrentMessage ()
        {
            if (mMessageList == null || mMessageList.Count == 0)
            {
                // A null or empty list gives an empty message and leaves the index unchanged.
                return string.Empty;
            }

            // The wrap happens before indexing; with 3 messages the index runs 0, 1, 2, then 3
            // resets to 0. This also covers a list that shrank between calls.
            mCurrentMessageIndex = 
                (mMessageList.Count <= mCurrentMessageIndex ? 0 : mCurrentMessageIndex);
            
            string message = mMessageList[mCurrentMessageIndex];
			
            mCurrentMessageIndex++;
            
            return message;
        }
        
        protected override bool ExistMultiMessages ()
        {
            if (mMessageList == null)
            {
                return false;
            }
            // A single message gives no rotation.
            return (mMessageList.Count > 1);
        }
    }
}
