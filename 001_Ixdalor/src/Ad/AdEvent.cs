/*
 * Abstract serializable base for ad events; the public constructor strips newlines from the event
 * ID.
 */
using System;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Net;

namespace Ixdalor.Ad
{
    [Serializable]
    public abstract class AdEvent {
        public AdEvent(string eventId) {
            this.EventId = StringUtil.RemoveNewline(eventId);
        }

        /// <summary>
        /// Leaves EventId null until internal code sets it.
        /// </summary>
        internal AdEvent() {
        }
        
        /// <summary>
        /// Event ID
        /// </summary>
        /// <value>The event identifier.</value>
        public string EventId { get; internal set; }
    }
}
