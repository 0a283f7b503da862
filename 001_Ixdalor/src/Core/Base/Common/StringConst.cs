/*
 * Shared string constants: JSON keys for results and errors, the labels "OK" and "Cancel", and
 * keys prefixed billing_.
 */
using UnityEngine;

namespace Ixdalor.Core.Base.Common{
  internal class StringConst {
    // Common
    public const string errorCode = "errorCode";
    /// <summary>
    /// errorCode, description and failingUrl are the keys WebViewObj.HandleOnReceivedError reads
    /// from the native error JSON.
    /// </summary>
    public const string description = "description";
    public const string failingUrl = "failingUrl";
    public const string message = "message";
    public const string error = "error";
    public const string success = "success";
    public const string url = "url";
    public const string result = "result";

    // Alert
    public const string ok = "OK";
    /// <summary>
    /// Unlike the keys here, ok and cancel hold capitalised display text, not the field name.
    /// </summary>
    public const string cancel = "Cancel";

    // CommonParams
    public const string billing_method = "billing_method";
    public const string billing_transaction_id = "billing_transaction_id";
    public const string billing_quantity = "billing_quantity";
    public const string billing_product_id = "billing_product_id";
    public const string billing_price = "billing_price";
    public const string billing_price_locale = "billing_price_locale";
    public const string billing_formatted_price = "billing_formatted_price";
  }
}
