/*
 * Declares the concrete analytics events and the billing product record. Launch, resume and
 * billing events mark themselves platform-sourced, so their src_type is "PC"; click and custom
 * events keep the base "GC". BillingEvent adds billing fields to the base dictionary and looks up
 * a stored BillingProduct by product id to add price details. The IAB and IAP variants only fix
 * the method name, and IAB also fixes the quantity at 1. The internal parameterless constructors
 * leave every property at its default.
 */
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixdalor.Ad
{
	[System.Serializable]
	public class BillingEvent : AnalyticsEvent
	{
		[System.Xml.Serialization.XmlElementAttribute("Method")]
		public string Method { get; internal set;}
		[System.Xml.Serialization.XmlElementAttribute("TransactionId")]
		public string TransactionId { get; internal set;}
		[System.Xml.Serialization.XmlElementAttribute("ProductId")]
		public string ProductId { get; internal set;}
		[System.Xml.Serialization.XmlElementAttribute("Quantity")]
		public int Quantity { get; internal set;}

		internal BillingEvent() {
		}

		/// <summary>
		/// Every billing event reports under the "_BILLING" event id; the method string tells the
		/// variants apart.
		/// </summary>
		public BillingEvent(string method, string transactionId, string productId, int quantity) : base("_BILLING")
		{
			this.Method = method;
			this.TransactionId = transactionId;
			this.ProductId = productId;
			this.Quantity = quantity;
		}

		public override string ToString ()
		{
			return base.ToString () + "\n"
				+ string.Format ("Method={0}, TransactionId={1}, ProductId={2}, Quantity={3}"
				                 , Method, TransactionId, ProductId, Quantity);
		}

		protected override bool isPlatformSourced() {
			return true;
		}


		internal override IDictionary<string, object> ToDictionary ()
		{
			// base.ToDictionary() resolves to AnalyticsEvent's version, which is
			// ToDictionary(false). That returns a SortedDictionary, which also implements
			// IDictionary, so the cast succeeds and the billing keys join the same map.
			IDictionary dict = base.ToDictionary () as IDictionary;
			if (dict != null) {
				DicUtil.AddObj (dict, "billing_method", Method);
				DicUtil.AddObj (dict, "billing_product_id", ProductId);
				DicUtil.AddObj (dict, "billing_transaction_id", TransactionId);
				DicUtil.AddObj (dict, "billing_quantity", Quantity);

				BillingProduct product = null;
				// Storage failures are only logged, and the event is still reported without stored
				// price data.
				try {
					ObjectStorage storage = ObjectStorage.GetInstance("AdBillingProduct");
					product = storage.Load<BillingProduct>(ProductId);
				} catch (Exception e) {
					MLog.e(e);
				}
				// With no stored product, an empty BillingProduct is used, so billing_price is 0
				// and the locale and formatted price come from null properties.
				if (product == null) {
					product = new BillingProduct();
				}

				DicUtil.AddObj (dict, "billing_price", product.Price);
				DicUtil.AddObj (dict, "billing_price_locale", product.PriceLocale);
				DicUtil.AddStr (dict, "billing_formatted_price", product.FormattedPrice);
			}
			return dict as IDictionary<string, object>;
		}

		private Type GetBillingProductType() {
			if (this.GetType() == typeof(IABBillingEvent)) {
				return typeof(IABBillingProduct);
			} 
			if (this.GetType() == typeof(IAPBillingEvent)) {
				return typeof(IAPBillingProduct);
			}
			return typeof(BillingProduct);
		}
	}

	[System.Serializable]
	public class BillingProduct {
		/// <summary>
		/// Same storage name that BillingEvent.ToDictionary passes to ObjectStorage.GetInstance.
		/// </summary>
		internal const string BILLING_PRODUCT_PREF_NAME = "AdBillingProduct";
		[System.Xml.Serialization.XmlElementAttribute("ProductId")]
		public string ProductId { get; internal set;}
		[System.Xml.Serialization.XmlElementAttribute("Price")]
		public decimal Price { get; internal set;}
		[System.Xml.Serialization.XmlElementAttribute("PriceLocale")]
		public string PriceLocale { get; internal set;}
		[System.Xml.Serialization.XmlElementAttribute("FormattedPrice")]
		public string FormattedPrice { get; internal set;}

		public BillingProduct(string productId, decimal price, string priceLocale, string formattedPrice) {
			this.ProductId = productId;
			this.Price = price;
			this.PriceLocale = priceLocale;
			this.FormattedPrice = formattedPrice;
		}
		
		internal BillingProduct() {
		}

		public override string ToString() {
			return string.Format ("ProductId={0}, Price={1}, PriceLocale={2}, FormattedPrice={3}"
			                      , ProductId, Price, PriceLocale, FormattedPrice);
		}
	}

	[System.Serializable]
	public class ClickEvent : AnalyticsEvent
	{
		[XmlElement ("ResponseData")]
		public SerializableHashtable ResponseData { get; internal set;}
		internal ClickEvent() {
		}

		public ClickEvent (AdData data) : base("_CLICK")
		{
			// Keeps the ad's response data so GetValue can read fields from it later.
			this.ResponseData = data.responseData;
		}

		internal string GetValue (string key)
		{
			// A missing key yields string.Empty, the fallback passed to DicUtil.GetStr.
			return DicUtil.GetStr (this.ResponseData, key, string.Empty);
		}
	}

	[System.Serializable]
	public class CustomEvent : AnalyticsEvent
	{
		internal CustomEvent() {
		}

		public CustomEvent (string eventId) : base(eventId)
		{
		}
	}

	[System.Serializable]
	public class IABBillingEvent : BillingEvent
	{
		internal IABBillingEvent() {
		}

		/// <summary>
		/// The order id fills TransactionId, the method is "IAB" and the quantity is always 1.
		/// </summary>
		public IABBillingEvent(string orderId, string productId) : base("IAB", orderId, productId, 1) {
		}
	}

	[System.Serializable]
	public class IABBillingProduct : BillingProduct {
		internal IABBillingProduct() {
		}

		public IABBillingProduct(string productId, decimal price, string priceLocale, string formattedPrice) 
		    : base(productId, price, priceLocale, formattedPrice) {
		}
	}

	[System.Serializable]
	public class IAPBillingEvent : BillingEvent
	{
		internal IAPBillingEvent() {
		}

		/// <summary>
		/// Method "IAP" with the caller's transaction id and quantity.
		/// </summary>
		public IAPBillingEvent(string transactionId, string productId, int quantity) : base("IAP", transactionId, productId, quantity) {
		}
	}

	[System.Serializable]
	public class IAPBillingProduct : BillingProduct {
		internal IAPBillingProduct() {
		}

		public IAPBillingProduct(string productId, decimal price, string priceLocale, string formattedPrice) 
		: base(productId, price, priceLocale, formattedPrice) {
		}
	}

	[System.Serializable]
	public class LaunchEvent : AnalyticsEvent
	{
		public LaunchEvent () : base("_LAUNCH")
		{
		}

		/// <summary>
		/// Marks launch reports as platform-sourced, giving src_type "PC".
		/// </summary>
		protected override bool isPlatformSourced() {
			return true;
		}
	}

	[System.Serializable]
	public class ResumeEvent : AnalyticsEvent
	{
		public ResumeEvent () : base("_RESUME")
		{
		}

		protected override bool isPlatformSourced() {
			return true;
		}
	}
}
