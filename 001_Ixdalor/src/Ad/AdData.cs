using Ixdalor.Core.Base.Util;
using System.Collections.Generic;
using System.Collections;

namespace Ixdalor.Ad
{
    /// <summary>
    /// The class that manages the advertisement.
    /// </summary>
    public class AdData
    {
        /// <summary>
        /// A structure that manages Size.
        /// </summary>
        public struct Size
        {
            /// <summary>
            /// Advertising view width
            /// </summary>
            public int width;
            /// <summary>
            /// Height advertising view
            /// </summary>
            public int height;
        }

        internal SerializableHashtable responseData;

        /// <summary>
        /// Keeps a copy of the raw entry in responseData. Fields default to empty strings, index 0
        /// and a 48 by 48 icon.
        /// </summary>
        internal AdData(IDictionary data)
        {
            this.responseData = new SerializableHashtable(data);
            Title = DicUtil.GetStr(this.responseData, "title", string.Empty);
            Description = DicUtil.GetStr(this.responseData, "description", string.Empty);
            Index = DicUtil.GetInt(this.responseData, "index", 0);
			IconUrl = DicUtil.GetStr (this.responseData, "iconUrl", string.Empty);
			// Enum.Parse throws when frameId is missing or is neither a FrameId name nor its
			// number, so the whole constructor fails.
			FrameId =(FrameId) System.Enum.Parse(typeof(FrameId), DicUtil.GetStr(this.responseData, "frameId", string.Empty));
            IDictionary iconSize = DicUtil.GetDic(this.responseData, "iconSize");
			// Width and height default separately. An iconSize holding only width 96 gives a 96*48
			// icon.
			IconSize = new Size
			{
				width = DicUtil.GetInt(iconSize, "width", 48),
				height = DicUtil.GetInt(iconSize, "height", 48)
			};
        }

        /// <summary>
        /// Gets or sets the advertisement title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets Explanation of the advertisement.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the URL of the icon's advertisement.
        /// </summary>
        public string IconUrl { get; set; }

        /// <summary>
        /// Gets or sets the size of the ad icon.
        /// </summary>
        public Size IconSize { get; set; }

        /// <summary>
        /// Gets or sets the advertising index.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the frame ID.
        /// </summary>
        public FrameId FrameId { get; set; }

        /// <summary>
        /// Returns a string representation of the object.
        /// </summary>
        /// <returns>A string representation of the object</returns>
        public override string ToString()
        {
            return string.Format("iconURL={0}, iconSize={1}*{2}, title={3}, description={4} index={5} frameID={6}", IconUrl, IconSize.width, IconSize.height, Title, Description, Index, FrameId.ToString());
        }
    }

}
