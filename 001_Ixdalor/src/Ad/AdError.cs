using System;
using Ixdalor.Core.Base.Net;

namespace Ixdalor.Ad
{
    /// <summary>
    /// The class that manages the error.
    /// </summary>
    public class AdError : EventArgs
    {
        /// <summary>
        /// Maps HttpError codes as follows. 0 gives INTERNAL_ERROR. -9000 gives NETWORK_ERROR with
        /// the code reset to 0. A positive code such as 500 gives SERVER_ERROR and is kept. Any
        /// other negative code stays NETWORK_ERROR with its own value.
        /// </summary>
        internal static AdError CreateAdError(HttpError error)
        {
            AdError adError = new AdError
            {
                Code = error.Code,
                ErrorType = ErrorType.NETWORK_ERROR,
                Description = error.Description
            };
            if (error.Code == 0)
            {
                adError.ErrorType = ErrorType.INTERNAL_ERROR;
            }
            else if (error.Code == -9000)
            {
                adError.ErrorType = ErrorType.NETWORK_ERROR;
                adError.Code = 0;
            }
            else if (error.Code > 0)
            {
                adError.ErrorType = ErrorType.SERVER_ERROR;
            }
            return adError;
        }

        /// <summary>
        /// Always code 0 and INTERNAL_ERROR; only the description varies.
        /// </summary>
        internal static AdError CreateInternalSDKError(string description)
        {
            AdError adError = new AdError
            {
                Code = 0,
                ErrorType = ErrorType.INTERNAL_ERROR,
                Description = description
            };
            return adError;
        }

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// Gets or sets the type of error.
        /// </summary>
        public ErrorType ErrorType { get; set; }

        /// <summary>
        /// Gets or sets the error description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Returns a string representation of the object.
        /// </summary>
        /// <returns>A string representation of the object</returns>
        public override string ToString()
        {
            return "Type=" + this.ErrorType + ",Code=" + this.Code + ",Description=" + this.Description;
        }
    }
}
