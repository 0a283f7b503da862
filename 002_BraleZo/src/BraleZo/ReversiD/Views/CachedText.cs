/*
 * Base for labels whose text field is borrowed from TTFCache by key and handed back on Destroy. A
 * subclass sets mKey, checks Empty to decide whether to build a format, then calls AddText. Text
 * and mouseEnabled fall back to defaults when no field is held.
 */
using pumpkin.text;
using BraleZo.ReversiD.Caches;

namespace BraleZo.ReversiD.Views
{
    public abstract class CachedText : AppDisplayObjectContainer
    {
        protected TTFCacheKey mKey;
        protected pumpkin.swf.UnityTTFBitmapTextField m_txt;

        public CachedText()
        {

        }
        /// <summary>
        /// The field goes back to the cache before the reference is cleared, so later Text or
        /// mouseEnabled calls on this object do nothing.
        /// </summary>
        public override void Destroy()
        {
            TTFCache.Cache(m_txt);
            m_txt = null;
            base.Destroy();
        }

        public string Text
        {
            get { return m_txt != null ? m_txt.text : string.Empty; }
            set
            {
                if (m_txt == null) return;
                // Skips the assignment when the text is unchanged; null is stored as an empty
                // string.
                if (m_txt.text == value) return;
                if (value == null) m_txt.text = string.Empty;
                else m_txt.text = value;
            }
        }

        public bool Empty
        {
            get { return TTFCache.Empty(mKey); }
        }

        public bool mouseEnabled
        {
            get { return m_txt != null ? m_txt.mouseEnabled : false; }
            set
            {
                if (m_txt != null)
                {
                    m_txt.mouseEnabled = value;
                }
            }
        }

        protected void AddText(TextFormat format = null)
        {
            // Empty and this call both depend on mKey, so subclasses must set it before either is
            // used.
            m_txt = TTFCache.Get(mKey, format);
            addChild(m_txt);
        }
    }
}
