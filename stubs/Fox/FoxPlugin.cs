// Stand-in for the F.O.X ad measurement SDK (FoxPlugin): an ad service, not rebuilt. Nothing is sent.
public static class FoxPlugin
{
	public static void sendConversion(string url, string buid)
	{
	}

	public static void addParameter(string name, string value)
	{
	}

	public static void sendLtv(int ltvId)
	{
	}

	public static void sendLtv(int ltvId, string buid)
	{
	}

	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency)
	{
	}

	public static void sendStartSession()
	{
	}
}
